/*
 * Hidden host window. Its constructor puts up the tray icon, starts session tracking and hides
 * itself, and its close handling keeps it alive and releases both services when it does close.
 */
using System.ComponentModel;
using System.Windows;
using AlriTra.Tray.Handlers.Interfaces;
using AlriTra.Tray.Services.Interfaces;

namespace AlriTra.Tray
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        private readonly ITrayIconService _trayIconHandler;
        private readonly ISessionHandlerService _sessionHandlerService;
        public MainWindow()
        {
            InitializeComponent();

            _trayIconHandler = App.GetService<ITrayIconService>();
            _sessionHandlerService = App.GetService<ISessionHandlerService>();
            // The icon is added before the window hides, so the tray stays the only visible UI.
            _trayIconHandler.AddTrayIcon();

            SubscribeToEvents();

            ShowInTaskbar = false;
            Hide();
        }


        private void SubscribeToEvents()
        {
            _sessionHandlerService.SubscribeToEvents();

        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling every close request keeps the hidden window, and with it the tray icon,
            // alive.
            e.Cancel = true;
        }
        protected override void OnClosed(EventArgs e)
        {
            // Unhooks the static system events and removes the icon from the notification area.
            _sessionHandlerService.Dispose();
            _trayIconHandler.Dispose();
            base.OnClosed(e);
        }


    }
}
