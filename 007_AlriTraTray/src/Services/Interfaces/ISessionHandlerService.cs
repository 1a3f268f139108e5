/*
 * Contract for starting and stopping session-state tracking.
 */
using System.Security.Policy;

namespace AlriTra.Tray.Services.Interfaces
{
    public interface ISessionHandlerService
    {
        void SubscribeToEvents();
        void Dispose();
    }
}
