using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Services
{
    /// <summary>
    /// Service for managing the invitation badge count.
    /// Stores the badge count in memory.
    /// Raises an event when badge count changes to allow UI updates.
    /// </summary>
    public class InvitationBadgeService : IInvitationBadgeService
    {
        // Store badge count in memory
        private int _badgeCount = 0;

        // Event to notify when badge count changes
        public event Action<int>? BadgeCountChanged;

        /// <summary>
        /// Update the badge count and raise an event when the count changes.
        /// </summary>
        public void UpdateBadgeCount(int count)
        {
            // Raises the event only on change; setting the same value twice notifies once.
            if (_badgeCount != count)
            {
                _badgeCount = count;
                BadgeCountChanged?.Invoke(_badgeCount);
            }
        }

        /// <summary>
        /// Get the current badge count.
        /// </summary>
        public int GetBadgeCount()
        {
            return _badgeCount;
        }
    }
}
