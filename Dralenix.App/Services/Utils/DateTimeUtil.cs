using System;

namespace Dralenix.App.Services.Utils
{
    public static class DateTimeUtil
    {
        /// <summary>
        /// How long from "from" (now when null) until "to"; zero when "to" is null.
        /// </summary>
        public static TimeSpan TimeDifference(DateTime? to, DateTime? from = null)
        {
            if (to == null)
            {
                return TimeSpan.Zero;
            }
            return to.Value - (from ?? DateTime.Now);
        }
    }
}
