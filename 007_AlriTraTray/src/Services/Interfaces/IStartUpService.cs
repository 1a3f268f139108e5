/*
 * Contract for adding, checking and removing autostart.
 */
namespace AlriTra.Tray.Services.Interfaces
{
    public interface IStartUpService
    {
        void SetStartup();
        bool IsStartupEnabled();
        void RemoveStartup();
    }
}
