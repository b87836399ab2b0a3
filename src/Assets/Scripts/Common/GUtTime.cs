using System;

namespace GLib
{
    /// <summary>Unix 시간(초)과 DateTime 변환</summary>
    public static class GUtTime
    {
        private static readonly DateTime s_UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Unix 시간(초) -> UTC DateTime</summary>
        public static DateTime UnixTimeToDateTime(long tUnixTime)
        {
            return s_UnixEpoch.AddSeconds(tUnixTime);
        }

        /// <summary>DateTime -> Unix 시간(초). Kind 가 Utc 가 아니면 지역 시간으로 본다</summary>
        public static long DataTimeToUnixTime(DateTime date)
        {
            return (long)(date.ToUniversalTime() - s_UnixEpoch).TotalSeconds;
        }

        /// <summary>Unix 시간(초) -> 지역 시간 DateTime</summary>
        public static DateTime TimeStampToLocalTime(long tUnixTime)
        {
            return UnixTimeToDateTime(tUnixTime).ToLocalTime();
        }
    }
}
