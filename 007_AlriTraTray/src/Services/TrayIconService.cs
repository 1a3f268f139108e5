/*
 * Shows the notification-area icon with a menu of two entries. "Open AlriTra" brings the running
 * AlriTra process forward or starts it from its sibling folder, and "Start with Windows" is a
 * toggle that calls the startup service. A left click on the icon does the same as Open. Nothing
 * appears until AddTrayIcon runs, and Dispose releases the icon and the menu.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Configurations;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services;
using AlriTra.Tray.Handlers.Interfaces;
using AlriTra.Tray.Services.Interfaces;
using Microsoft.Win32;
using Path = System.IO.Path;

namespace AlriTra.Tray.Services
{
    /// <summary>
    /// Owns the NotifyIcon and its context menu; left click or "Open" brings up or starts
    /// AlriTra.
    /// </summary>
    public class TrayIconService : ITrayIconService
    {
        private readonly IProcessService _processService;
        private readonly IStartUpService _startUpService;
        private NotifyIcon? _notifyIcon;
        private ContextMenuStrip? _contextMenu;
        private const string _iconName = "tray_logo.ico";
        private const string _iconDirectory = "Assets";
        public TrayIconService(IProcessService processHelperService, IStartUpService startUpService)
        {
            _processService = processHelperService;
            _startUpService = startUpService;
        }
        public void AddTrayIcon()
        {
            _notifyIcon = new NotifyIcon();
            string iconPath = GetIconPath();

            // Loads BaseDirectory\Assets\tray_logo.ico; the Icon constructor throws if that file
            // is missing, which aborts AddTrayIcon before the icon becomes visible.
            _notifyIcon.Icon = new Icon(iconPath);
            _notifyIcon.Text = "AlriTra - Click to open";
            CreateContextMenu();



            // The menu is built first so it can be attached here; the NotifyIcon shows it on right
            // click.
            _notifyIcon.ContextMenuStrip = _contextMenu;

            _notifyIcon.Visible = true;

            _notifyIcon.MouseClick += (sender, args) =>
            {
                // Only the left button opens AlriTra, leaving the right button for the menu.
                if (args.Button == MouseButtons.Left)
                {
                    OnTrayClick();
                }
            };
        }
        private void CreateContextMenu()
        {
            _contextMenu = new ContextMenuStrip();

            var openItem = new ToolStripMenuItem("Open AlriTra");
            openItem.Font = new Font(openItem.Font, FontStyle.Bold);
            openItem.Click += (sender, e) => OnTrayClick();

            _contextMenu.Items.Add(openItem);
            _contextMenu.Items.Add(new ToolStripSeparator());

            var autostartItem = new ToolStripMenuItem("Start with Windows");
            // The initial check mark comes from the configured autostart setting, not from the Run
            // key.
            autostartItem.Checked = _startUpService.IsStartupEnabled();
            autostartItem.Click += delegate
            {
                // The check mark is toggled without reading the Run key back.
                if (autostartItem.Checked)
                {
                    _startUpService.RemoveStartup();
                    autostartItem.Checked = false;
                }
                else
                {
                    _startUpService.SetStartup();
                    autostartItem.Checked = true;
                }
            };

            _contextMenu.Items.Add(autostartItem);
        }
        private static string GetIconPath()
        {

            return Path.Combine(AppContext.BaseDirectory, _iconDirectory, _iconName);

        }
        public void OnTrayClick()
        {
            // Any failure while finding, focusing or starting the process is swallowed by the
            // empty catch, so the click just does nothing.
            try
            {
                // A running AlriTra process is brought forward; the executable is started only
                // when no process is found.
                var alriTraProcess = _processService.GetCurrentProcess(ConfigurationManager.FullTrustProcesses.AlriTra);
                if (alriTraProcess != null)
                {
                    _processService.SetProcessAsMainWindow(alriTraProcess);
                }
                else
                {
                    string gamePath = GetAlriTraPath();
                    if (!string.IsNullOrEmpty(gamePath))
                        _processService.Start(gamePath, false);
                }
            }
            catch (Exception)
            {

            }
        }

        private static string GetAlriTraPath()
        {
            try
            {
                string dir = ConfigurationManager.FullTrustProcesses.AlriTra;
                string exeFilePath = dir + ".exe";
                // Same D\..\N\N.exe layout as the startup service's relaunch path. An exception
                // falls back to an empty string, which makes OnTrayClick skip the start.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\" + dir + @"\" + exeFilePath);
            }
            catch
            {
                return String.Empty;
            }

        }

        public void Dispose()
        {
            // Both are null until AddTrayIcon runs, hence the null-conditional calls.
            _notifyIcon?.Dispose();
            _contextMenu?.Dispose();
        }



    }
}
