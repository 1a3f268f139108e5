/*
 * Hosts the main window's shell: a navigation frame, a sidebar shown only when the user is
 * authenticated, and a custom title bar with app name, version, update prompt, profile and
 * invitation flyouts. The constructor resolves services, binds the view model, hands the frame to
 * the navigation service and subscribes to view-model, network, window-activation and size events;
 * Dispose removes those subscriptions. The title text is rebuilt on every network status change,
 * marshalled to the page's dispatcher queue. Whenever size or authentication changes, the
 * on-screen rectangle of the title-bar action area is recomputed at low priority and marked as
 * passthrough so its controls stay clickable inside the extended title bar.
 */
using CommunityToolkit.WinUI;
using AlriTra.Contracts.Services;
using AlriTra.Helpers;
using AlriTra.Messages;
using AlriTra.Models;
using AlriTra.ViewModels;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO.V2.Invitation;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using Windows.Networking.Connectivity;
using Windows.System;
using WinRT.Interop;
using WinUIEx;
using DispatcherQueue = Microsoft.UI.Dispatching.DispatcherQueue;
using DispatcherQueuePriority = Microsoft.UI.Dispatching.DispatcherQueuePriority;

namespace AlriTra.Views;

public sealed partial class ShellPage : Page, IDisposable
{
    private readonly INavigationService _navigationService;
    private readonly INavigationViewService _navigationViewService;
    private readonly INetworkInformationService _networkInformationService;
    private readonly ILoggerService _logger;

    public ShellViewModel ViewModel
    {
        get;
    }

    /// <summary>
    /// Captured when the page is constructed, so construction must happen on the UI thread;
    /// background events later enqueue their UI work onto this queue.
    /// </summary>
    private readonly DispatcherQueue _dispatcherQueue = DispatcherQueue.GetForCurrentThread();

    public ShellPage(ShellViewModel viewModel)
    {
        // Any failure during setup is traced to Application Insights instead of being thrown, so
        // the page can still be created with only part of this wiring done.
        try
        {
            _navigationService = App.GetService<INavigationService>();
            _navigationViewService = App.GetService<INavigationViewService>();
            _networkInformationService = App.GetService<INetworkInformationService>();
            _logger = App.GetService<ILoggerService>();

            ViewModel = viewModel;
            DataContext = ViewModel;
            // Must run before the following lines, which use elements declared in XAML such as
            // NavigationFrame and AppTitleBar.
            InitializeComponent();

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            // The frame is assigned first because the NavigationFailed subscription goes through
            // the service's Frame property.
            _navigationService.Frame = NavigationFrame;
            _navigationService.Frame.NavigationFailed += OnNavigationFailure;
            _navigationViewService.Initialize(ViewModel.NavigationItems);

            NetworkInformation.NetworkStatusChanged += NetworkInformation_NetworkStatusChanged;
            // With content extended into the title bar, AppTitleBar becomes the drag area, so
            // interactive controls inside it need the passthrough region set in
            // UpdateTitleBarPassthroughRegions.
            App.MainWindow.ExtendsContentIntoTitleBar = true;
            App.MainWindow.SetTitleBar(AppTitleBar);
            App.MainWindow.Activated += MainWindow_Activated;
            SizeChanged += ShellPage_SizeChanged;
            // Applies the layout for the starting authentication state, since PropertyChanged only
            // reports later changes.
            UpdateShellChromeForAuthentication();
            SetAppTitleBarText();
        }
        catch (Exception ex)
        {
            App.GetService<IApplicationInsightsService>().Trace(ex);
        }
    }

    private static string GetAppNameAndVersion()
    {
        Version version;

        if (RuntimeHelper.IsMSIX)
        {
            var packageVersion = Windows.ApplicationModel.Package.Current.Id.Version;

            version = new(packageVersion.Major, packageVersion.Minor, packageVersion.Build, packageVersion.Revision);

            return $"{"AppDisplayName".GetLocalized()} - {version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
        }

        version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

        return $"{"AppDisplayName".GetLocalized()} - {version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
    }

    private void SetAppTitleBarText()
    {
        var appTitle = GetAppNameAndVersion();

        // Checked only when this runs; it is called again on each network status change.
        if (!_networkInformationService.IsInternetAvailable())
        {
            appTitle += " - Offline";
        }

        AppTitleBarText.Text = appTitle;
    }

    private void OnNavigationFailure(object sender, NavigationFailedEventArgs e)
    {
        _logger.LogException(e.Exception);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        TitleBarHelper.UpdateTitleBar(RequestedTheme);
        // Queued rather than run directly, so measurement can happen after the first layout pass.
        QueueTitleBarPassthroughUpdate();

        KeyboardAccelerators.Add(BuildKeyboardAccelerator(VirtualKey.Left, VirtualKeyModifiers.Menu));
        KeyboardAccelerators.Add(BuildKeyboardAccelerator(VirtualKey.GoBack));
    }

    private void ShellPage_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        QueueTitleBarPassthroughUpdate();
    }

    private void QueueTitleBarPassthroughUpdate()
    {
        // Low priority lets pending higher-priority dispatcher work, such as layout, run first so
        // ActualWidth and ActualHeight reflect the new size.
        _dispatcherQueue.TryEnqueue(
            DispatcherQueuePriority.Low,
            UpdateTitleBarPassthroughRegions);
    }

    private void UpdateTitleBarPassthroughRegions()
    {
        try
        {
            // Exits before the host has been laid out; the next size change or authentication
            // change queues another attempt.
            if (Content?.XamlRoot == null
                || TitleBarActionHost.ActualWidth <= 0
                || TitleBarActionHost.ActualHeight <= 0)
            {
                return;
            }

            var pointerSource = InputNonClientPointerSource.GetForWindowId(
                Win32Interop.GetWindowIdFromWindow(WindowNative.GetWindowHandle(App.MainWindow)));
            var rasterizationScale = Content.XamlRoot.RasterizationScale;
            // Bounds relative to the window content are in device-independent pixels, while the
            // region API takes physical pixels, so each value is scaled and rounded. For example,
            // X = 240 at scale 1.5 becomes 360.
            var hostBounds = TitleBarActionHost.TransformToVisual(null)
                .TransformBounds(new Windows.Foundation.Rect(
                    0,
                    0,
                    TitleBarActionHost.ActualWidth,
                    TitleBarActionHost.ActualHeight));
            var rect = new Windows.Graphics.RectInt32(
                (int)Math.Round(hostBounds.X * rasterizationScale),
                (int)Math.Round(hostBounds.Y * rasterizationScale),
                (int)Math.Round(hostBounds.Width * rasterizationScale),
                (int)Math.Round(hostBounds.Height * rasterizationScale));

            // Sets the passthrough area to this single rectangle.
            pointerSource.SetRegionRects(NonClientRegionKind.Passthrough, new[] { rect });
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    private void MainWindow_Activated(object sender, WindowActivatedEventArgs args)
    {
        App.AppTitlebar = AppTitleBarText;

        try
        {
            // Any state other than Deactivated counts as active. A disposed object is ignored
            // silently, and an invalid-operation failure is logged instead of thrown.
            ViewModel.HandleWindowActivation(args.WindowActivationState != WindowActivationState.Deactivated);
        }
        catch (ObjectDisposedException)
        {
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogException(ex);
        }
    }

    private void NetworkInformation_NetworkStatusChanged(object sender)
    {
        // The update is enqueued because it sets a XAML text block and must run on the page's UI
        // thread.
        _dispatcherQueue.TryEnqueue(() => SetAppTitleBarText());
    }

    private async void UpdateAvailableButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button)
        {
            return;
        }

        // Opens the flyout attached to the button in XAML; the awaited task is already complete.
        FlyoutBase.ShowAttachedFlyout(button);
        await Task.CompletedTask;
    }

    private async void DownloadUpdateAction_Click(object sender, RoutedEventArgs e)
    {
        // The flyout is closed before the download command starts and is awaited.
        UpdateAvailableFlyout?.Hide();
        await ViewModel.LaunchUpdateDownloadCommand.ExecuteAsync(null);
    }

    private void DismissUpdateAction_Click(object sender, RoutedEventArgs e)
    {
        UpdateAvailableFlyout?.Hide();
        ViewModel.DismissUpdateAvailableCommand.Execute(null);
    }

    /// <summary>
    /// Every accelerator built here shares one static handler that navigates back regardless of
    /// which key fired it.
    /// </summary>
    private static KeyboardAccelerator BuildKeyboardAccelerator(VirtualKey key, VirtualKeyModifiers? modifiers = null)
    {
        var keyboardAccelerator = new KeyboardAccelerator() { Key = key };

        if (modifiers.HasValue)
        {
            keyboardAccelerator.Modifiers = modifiers.Value;
        }

        keyboardAccelerator.Invoked += OnKeyboardAcceleratorInvoked;

        return keyboardAccelerator;
    }

    private void MinimizeButton_Click(object sender, RoutedEventArgs e)
    {
        App.MainWindow.WindowState = WindowState.Minimized;
    }

    private void MaximizeRestoreButton_Click(object sender, RoutedEventArgs e)
    {
        if (App.MainWindow.WindowState == WindowState.Maximized)
        {
            App.MainWindow.WindowState = WindowState.Normal;
            return;
        }

        App.MainWindow.WindowState = WindowState.Maximized;
    }

    private static void OnKeyboardAcceleratorInvoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        bool result = App.GetService<INavigationService>().GoBack();
        // Marked handled only when GoBack reports success, so the key is not consumed when there
        // is nowhere to go back to.
        args.Handled = result;
    }

    private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only authentication changes affect the shell layout and title-bar regions.
        if (e.PropertyName != nameof(ShellViewModel.IsAuthenticated))
        {
            return;
        }

        UpdateShellChromeForAuthentication();
        QueueTitleBarPassthroughUpdate();

        // After sign-out, any open profile or invitations flyout is closed.
        if (!ViewModel.IsAuthenticated)
        {
            ProfileFlyout?.Hide();
            InvitationsFlyout?.Hide();
        }
    }

    private void UpdateShellChromeForAuthentication()
    {
        // The same width drives the body and title-bar grids so their sidebar columns stay
        // aligned: 240 when authenticated, 0 otherwise.
        GridLength shellColumnWidth = ViewModel.IsAuthenticated
            ? new GridLength(240)
            : new GridLength(0);

        SidebarColumn.Width = shellColumnWidth;
        TitleBarSidebarColumn.Width = shellColumnWidth;

        SidebarHost.Visibility = ViewModel.IsAuthenticated
            ? Visibility.Visible
            : Visibility.Collapsed;
        // When signed out, the content moves to column 0 and spans both columns, using the space
        // the sidebar would take.
        ContentHost.SetValue(Grid.ColumnProperty, ViewModel.IsAuthenticated ? 1 : 0);
        ContentHost.SetValue(Grid.ColumnSpanProperty, ViewModel.IsAuthenticated ? 1 : 2);
    }

    private async void InvitationsFlyout_Opening(object sender, object e)
    {
        // The invitation list is reloaded every time the flyout opens.
        await ViewModel.LoadFamilyInvitationsCommand.ExecuteAsync(null);
    }

    private void ProfileFlyoutAction_Click(object sender, RoutedEventArgs e)
    {
        ProfileFlyout.Hide();
    }

    private async void AcceptInvitation_Click(object sender, RoutedEventArgs e)
    {
        // The invitation comes from the button's Tag; a click from any other sender or with
        // another Tag is ignored.
        if (sender is Button { Tag: InvitationDetailDTO invitation })
        {
            await ViewModel.AcceptFamilyInvitationCommand.ExecuteAsync(invitation);
        }
    }

    private async void DeclineInvitation_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button { Tag: InvitationDetailDTO invitation })
        {
            await ViewModel.DeclineFamilyInvitationCommand.ExecuteAsync(invitation);
        }
    }

    /// <summary>
    /// Removes the subscriptions made in the constructor. The window and frame are null-checked
    /// before unsubscribing from them.
    /// </summary>
    public void Dispose()
    {
        ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        SizeChanged -= ShellPage_SizeChanged;
        _navigationViewService.UnregisterEvents();
        NetworkInformation.NetworkStatusChanged -= NetworkInformation_NetworkStatusChanged;

        if (App.MainWindow != null)
        {
            App.MainWindow.Activated -= MainWindow_Activated;
        }

        if (_navigationService.Frame != null)
        {
            _navigationService.Frame.NavigationFailed -= OnNavigationFailure;
        }
    }
}
