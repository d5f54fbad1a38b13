namespace quaravel.IntegratedMarketing.Core
{
    /// <summary>
    /// 强制下线的原因
    /// </summary>
    public enum EnumerationOutCauses
    {
        // 使用时间已到
        EndTime,
        // 被迫下线
        SimulOut
    }
}
