/*
 * Splits a millisecond tick count into days, hours, minutes, seconds and milliseconds, and formats
 * those parts for display.
 */
namespace Assets.Scripts.Service.DateTime
{
    public struct FormattedDate
    {
        public long Ticks;
        
        public int Milliseconds;
        public int Seconds;
        public int Minutes;
        public int Hours;
        public int Days;

        /// <summary>
        /// Each unit takes the whole part of what is left: 93,784,005 gives 1 day, 2 hours, 3
        /// minutes, 4 seconds and 5 ms.
        /// </summary>
        public FormattedDate(long ticks)
        {
            Ticks = ticks;

            long remainder = ticks;
            Days = (int)(ticks / TimeConstants.kMillisecondsPerDay);
            remainder -= (long)Days * TimeConstants.kMillisecondsPerDay;

            Hours = (int)(remainder / TimeConstants.kMillisecondsPerHour);
            remainder -= Hours * TimeConstants.kMillisecondsPerHour;

            Minutes = (int)(remainder / TimeConstants.kMillisecondsPerMinute);
            remainder -= Minutes * TimeConstants.kMillisecondsPerMinute;

            Seconds = (int)(remainder / TimeConstants.kMillisecondsPerSecond);
            remainder -= Seconds * TimeConstants.kMillisecondsPerSecond;

            Milliseconds = (int)remainder;
        }

        public DayOfWeek GetDayOfWeek()
        {
            return DayOfWeek.SUNDAY;
        }

        public float GetHourOfDay()
        {
            // Hour within the current day as a fraction; 2 h 30 min gives 2.5.
            return Hours + ((float)Minutes / TimeConstants.kMinutesPerHour) + ((float)Seconds / (3600)) + ((float)Milliseconds / TimeConstants.kMillisecondsPerHour);
        }

        public string GetTimeString()
        {
            // Shows only the largest non-zero unit, truncated: 1 day 5 h gives "1d", and 45
            // seconds gives "0m".
            if (Days > 0)
            {
                return Days + "d";
            }
            else if(Hours > 0)
            {
                return Hours + "h";
            }
            else
            {
                //minutes
                return Minutes + "m";
            }
        }
    }
}
