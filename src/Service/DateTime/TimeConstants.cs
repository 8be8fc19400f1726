/*
 * Unit conversion constants, with game-time ticks in milliseconds. Static fields initialize in
 * textual order, so kMinutesPerMillisecond is computed after kMillisecondsPerMinute is set.
 */
using System;

namespace Assets.Scripts.Service.DateTime
{
    public class TimeConstants
    {
        public static int kMillisecondsPerDay = 86400000;
        public static int kMillisecondsPerHour = 3600000;
        public static int kMillisecondsPerMinute = 60000;
        public const int kMillisecondsPerSecond = 1000;

        public static float kMinutesPerMillisecond = 1f/kMillisecondsPerMinute;

        public const int kSecondsPerMinute = 60;
        public const int kMinutesPerHour = 60;
        public const int kHoursPerDay = 24;
        public const int kDaysPerWeek = 7;
    }
}
