/*
 * Records whether the user session is active by writing True or False to the session file through
 * the file service. Lock and suspend write False, while unlock and resume write True. A repeating
 * timer restores the file with True if it goes missing. SubscribeToEvents starts all of this and
 * Dispose detaches the handlers.
 */
using System;
using System.Security.Policy;
using Configurations;
using AlriTra.Core;
using AlriTra.Core.Contracts.Services;
using AlriTra.Tray.Services.Interfaces;
using Microsoft.Win32;
using System.Timers;

namespace AlriTra.Tray.Services
{
    public class SessionHandlerService : ISessionHandlerService, IDisposable
    {
        private readonly IUserSessionFileService _fileService;
        private System.Timers.Timer Timer { get; set; }

        public SessionHandlerService(IUserSessionFileService fileService)
        {
            _fileService = fileService;
        }

        public void SubscribeToEvents()
        {
            SystemEvents.SessionSwitch += OnSessionSwitch;
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            SetTimer();
        }


        public void SetTimer()
        {
            // 50000 ms, so the file check runs about every 50 seconds and keeps repeating because
            // of AutoReset.
            Timer = new System.Timers.Timer(50000);
            Timer.Elapsed += OnTimerElapsed;
            Timer.AutoReset = true;
            Timer.Start();
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Other power modes, such as a status change, leave the file untouched.
            if (e.Mode == PowerModes.Suspend || e.Mode == PowerModes.Resume)
                WriteToFile(e.Mode == PowerModes.Resume);
        }

        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock || e.Reason == SessionSwitchReason.SessionUnlock)
                WriteToFile(e.Reason == SessionSwitchReason.SessionUnlock);
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (!_fileService.FileExists(ConfigurationManager.SessionSettings.FileName))
                WriteToFile(true);
        }

        private void WriteToFile(bool isActive)
        {
            _fileService.WriteFile(isActive.ToString(), ConfigurationManager.SessionSettings.FileName);
        }

        public void Dispose()
        {
            SystemEvents.SessionSwitch -= OnSessionSwitch;
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            // SystemEvents events are static, so this unhooking is what stops them from calling
            // into the service after disposal.
            if (Timer != null)
                Timer.Elapsed -= OnTimerElapsed;
        }
    }
}
