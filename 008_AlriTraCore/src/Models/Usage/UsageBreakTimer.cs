/*
 * Holds break-timer settings: an on/off flag, interval, lead time and duration, whose constructor
 * defaults match the property initializers.
 */
namespace AlriTra.Core.Models.Usage
{
    public class UsageBreakTimer
    {
        public bool IsEnabled { get; set; } = false;
        public int Interval { get; set; } = 1;
        public int LeadTime { get; set; } = 5;
        public int Duration { get; set; } = 15;

        public UsageBreakTimer(
            bool isEnabled = false,
            int interval = 1,
            int leadTime = 5,
            int duration = 15)
        {
            IsEnabled = isEnabled;
            Interval = interval;
            LeadTime = leadTime;
            Duration = duration;
        }

        /// <summary>
        /// Compares all four settings by value rather than by reference, so two separately built
        /// timers with equal fields count as equal; a null argument throws NullReferenceException.
        /// </summary>
        public bool IsEqual(UsageBreakTimer usageBreakTimer)
        {
            return
                IsEnabled == usageBreakTimer.IsEnabled &&
                Interval == usageBreakTimer.Interval &&
                LeadTime == usageBreakTimer.LeadTime &&
                Duration == usageBreakTimer.Duration;
        }
    }
}
