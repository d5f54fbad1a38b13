/*
 * Sets the computer's local date and time through the Win32 SetLocalTime call, copying each
 * DateTime part into a SYSTEMTIME struct.
 */
using System;
using System.Runtime.InteropServices;

namespace quaravel.IntegratedMarketing.Core.Util
{
    public static class ExTime
    {
        /// <summary>
        /// Sequential layout keeps the eight ushort fields in the order SetLocalTime reads them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct SYSTEMTIME
        {
            public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetLocalTime(ref SYSTEMTIME time);

        /// <summary>
        /// 设置本机的日期和时间
        /// </summary>
        public static bool SetDate(DateTime dt)
        {
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, the same numbering
            // SYSTEMTIME uses.
            SYSTEMTIME time = new SYSTEMTIME
            {
                wYear = (ushort)dt.Year,
                wMonth = (ushort)dt.Month,
                wDayOfWeek = (ushort)dt.DayOfWeek,
                wDay = (ushort)dt.Day,
                wHour = (ushort)dt.Hour,
                wMinute = (ushort)dt.Minute,
                wSecond = (ushort)dt.Second,
                wMilliseconds = (ushort)dt.Millisecond
            };
            // False when Windows refuses the change, for example without the right to set the
            // time; since SetLastError is true, Marshal.GetLastWin32Error then gives the reason.
            return SetLocalTime(ref time);
        }
    }
}
