/*
 * Holds warning settings: an enabled flag, a lead time and a force-shutdown flag, with constructor
 * defaults equal to the property initializers.
 */
namespace AlriTra.Core.Models.Usage
{
    public class UsageWarnings
    {
        public bool IsEnabled { get; set; } = false;
        public int LeadTime { get; set; } = 5;
        public bool ForceShutdown { get; set; } = false;

        public UsageWarnings(
            bool isEnabled = false,
            int leadTime = 5,
            bool forceShutdown = false)
        {
            IsEnabled = isEnabled;
            LeadTime = leadTime;
            ForceShutdown = forceShutdown;
        }

        /// <summary>
        /// Compares the three settings by value; a null argument throws NullReferenceException when
        /// its properties are read.
        /// </summary>
        public bool IsEqual(UsageWarnings usageWarnings)
        {
            return
                IsEnabled == usageWarnings.IsEnabled &&
                LeadTime == usageWarnings.LeadTime &&
                ForceShutdown == usageWarnings.ForceShutdown;
        }
    }
}
