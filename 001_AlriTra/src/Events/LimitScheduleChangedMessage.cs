/*
 * Message that names which limit type had its schedule changed.
 */
namespace AlriTra.Events
{
    public sealed class LimitScheduleChangedMessage
    {
        public LimitScheduleChangedMessage(string limitType)
        {
            LimitType = limitType;
        }
        public string LimitType { get; }
    }
}
