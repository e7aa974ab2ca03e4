using System;

namespace SelnoNix.Utility
{
    public static class DateTimeConverter
    {
        /// <summary>
        /// Restituisce la data e ora da un Timestamp Unix
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(this long unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds(unixTimeStamp);
            // Returned as device local time for display.
            return dtDateTime.ToLocalTime();
        }

        /// <summary>
        /// Converte data in secondi unix
        /// </summary>
        public static long DataTimeToUnixTimeStamp(DateTime date)
        {
            // Local dates are converted to UTC first, so the same instant gives the same seconds
            // in any time zone; fractional seconds are truncated.
            return (long)(date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
