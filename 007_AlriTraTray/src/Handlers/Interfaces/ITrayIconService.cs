/*
 * Tray icon contract: create the icon, and release it through Dispose.
 */
using System;

namespace AlriTra.Tray.Handlers.Interfaces
{
    public interface ITrayIconService : IDisposable
    {
        void AddTrayIcon();
    }
}
