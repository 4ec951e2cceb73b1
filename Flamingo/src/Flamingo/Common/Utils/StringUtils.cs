using System;

namespace Flamingo.Common.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// Unix time in seconds to local time.
        /// </summary>
        public static DateTime FromUnixTime(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }
    }
}
