/*
 * Manages the overview page's lifetime. The constructor seeds the view model from an
 * HttpEndpointCatalog service when one is registered. The Loaded handler queues setup on the
 * dispatcher. OnPageLoaded creates the overlay hosts, subscribes to view model events, pushes
 * initial values into controls and moves the page state machine out of Idle. The Unloaded handler
 * sets a disposed flag, removes those subscriptions and disposes the overlays and the state
 * machine. The file also builds item views in code, binding each element by property name through
 * one Bind helper.
 */
using AlriTra.AppNotifications;
using AlriTra.Core.Services;
using AlriTra.Models;
using AlriTra.Services;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Input;
using System;
using WinUI_ContentDialog = Microsoft.UI.Xaml.Controls.ContentDialog;
using System.Diagnostics;
using System.Threading.Tasks;
using WinUI_Grid   = Microsoft.UI.Xaml.Controls.Grid;
using WinUI_Border = Microsoft.UI.Xaml.Controls.Border;
using WinUI_Orientation = Microsoft.UI.Xaml.Controls.Orientation;
using WinUI_StackPanel = Microsoft.UI.Xaml.Controls.StackPanel;
using WinUI_Visibility = Microsoft.UI.Xaml.Visibility;
namespace AlriTra.Views;

public sealed partial class OverviewPage : Page
{
    /// <summary>
    /// Static, so a single converter instance serves every visibility binding made by the item view
    /// builders below.
    /// </summary>
    static readonly IValueConverter BooleanToVisibility = new BoolToVisibilityConverter();

    bool _isRendering;

    /// <summary>
    /// Set by the Unloaded handler. OnPageLoaded checks it so that setup still waiting on the
    /// dispatcher is abandoned if the page was unloaded first.
    /// </summary>
    bool _isDisposed;

    public OverviewPage()
    {
        this.InitializeComponent();

        // GetService returns null when the catalog is not registered, and the pattern match then
        // skips seeding, leaving the view model's defaults. If GetMember finds no member at
        // ParentModuleIndex, the membership id falls back to an empty string.
        if (App.AppHost.Services.GetService(typeof(HttpEndpointCatalog)) is HttpEndpointCatalog httpEndpointCatalog)
        {
            viewModel.SelectedParentIndex  = httpEndpointCatalog.ParentModuleIndex;
            viewModel.SelectedMembershipId = 
                httpEndpointCatalog.GetMember(httpEndpointCatalog.ParentModuleIndex)?.MembershipId.ToString() ?? "";
        }
        // These two handlers stay attached for the page's lifetime. Only the subscriptions made in
        // OnPageLoaded are removed on unload.
        this.Loaded   += OverviewPage_Loaded;
        this.Unloaded += OverviewPage_Unloaded;
    }

    private void OverviewPage_Loaded(object sender, RoutedEventArgs e)
    {
        // Setup is queued instead of run inline, so it starts after the current Loaded dispatch
        // finishes. The result of TryEnqueue is ignored, so if queuing fails, setup simply does
        // not run.
        DispatcherQueue.TryEnqueue(OnPageLoaded);
    }

    private void OverviewPage_Unloaded(object sender, RoutedEventArgs e)
    {
        // The flag is set before anything else, so an OnPageLoaded still in the queue returns
        // early instead of subscribing after teardown.
        _isDisposed = true;
        UnsubscribeVm();
        // These lines mirror the subscriptions made in OnPageLoaded.
        viewModel.Parent.PropertyChanged -= OnCurrentActivityParentPropertyChanged;
        viewModel.PropertyChanged        -= OnViewModelPropertyChanged;
        viewModel.PageMachine.StateChanged -= OnPageMachineStateChanged;
        CanvasResize.Unsubscribe(this);
        // Null-conditional calls are needed because these objects are only created during
        // OnPageLoaded and may not exist if setup never ran.
        _overlayHost?.Dispose();
        _innerOverlayHost?.Dispose();
        _headerOverlayHost?.Dispose();
        _ipAccessPanel?.Dispose();
        _pendingRequestsOverlayListViewModel?.Dispose();

        // The state machine is disposed last, after its StateChanged handler has been removed
        // above.
        viewModel.PageMachine.Dispose();
    }

    /// <summary>
    /// Because this is async void, no caller can observe its exceptions, so they are handled here.
    /// Disposal and cancellation exceptions, which can arise when the page unloads mid-setup, are
    /// swallowed silently. Anything else is only written to debug output.
    /// </summary>
    private async void OnPageLoaded()
    {
        try
        {
            RefreshRunningProcessNames();

            if (_isDisposed)
            {
                return;
            }

            EnsureOverlayHost();
            EnsureInnerOverlayHost();
            EnsureHeaderOverlayHost();
            // The backdrop handler is attached only when both the panel and the host exist. The
            // lambda reads the _ipAccessPanel field at the time of each click.
            if (_ipAccessPanel is not null && _overlayHost is not null)
            {
                _ipAccessPanel.ShouldHideOnBackdropClick = true;
                _overlayHost.BackdropClicked += () =>
                {
                    if (_ipAccessPanel.IsOpen)
                    {
                        _ipAccessPanel.IsOpen = false;
                    }
                };
            }
            LoadPendingRequests();

            viewModel.Parent.PropertyChanged += OnCurrentActivityParentPropertyChanged;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            viewModel.PageMachine.StateChanged += OnPageMachineStateChanged;

            var controlFlow = viewModel.ControlFlow;

            // UpdateLayout forces a synchronous layout pass, so the list and the sliders have
            // their templates applied before the values below are pushed into them.
            TemplatesList.UpdateLayout();

            CapturePageMachineStateLabels();

            PrimaryLimitSlider.UpdateLayout();
            OverrideLimitSlider.UpdateLayout();
            TemplateLimitSlider.UpdateLayout();

            TeachPinInputBox.Text = controlFlow.TeachPin;
            ApplyTeachControlsVisibility();
            ApplyInitialSectionToUi();
            RefreshRemoteActionsUi();
            // Only an Idle machine is moved to Normal. Any other existing state is left as it is.
            if (viewModel.PageMachine.State == PageMachineState.Idle)
            {
                viewModel.PageMachine.TransitionTo(PageMachineState.Normal);
            }
            EnsureInitialized();
            ApplyAppSectionVisibilitySelection();

            viewModel.LoadParentDevices();
            // The alias refresh is awaited last, after all synchronous setup. A cancellation here
            // lands in the silent catch below.
            await viewModel.Parent.RefreshAliasFromServerAsync();
        }
        catch (Exception ex) when (ex is ObjectDisposedException or TaskCanceledException or OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[OverviewPage.OnPageLoaded] unhandled exception: {ex}");
        }
    }


    /// <summary>
    /// When no child is selected, the null-conditional operators pass null for both the hostname
    /// and the username.
    /// </summary>
    void ActionOpenProcessTable(object sender, RoutedEventArgs e)
    {
        MonitoringPanel.Show(
            MenuHost.MonitorSlot,
            Analytics.Instance.GetRepository(),
            viewModel.SelectedChild?.Hostname,
            viewModel.SelectedChild?.Username);
    }

    /// <summary>
    /// The ??= operator creates each host once, so a later load reuses the host that already
    /// exists.
    /// </summary>
    void EnsureOverlayHost() =>
        _overlayHost ??= new ContentOverlayHost(MenuHost.ContentSlot);

    void EnsureInnerOverlayHost() =>
        _innerOverlayHost ??= new ContentOverlayHost(MenuHost.PendingQueueSlot);

    void EnsureHeaderOverlayHost() =>
        _headerOverlayHost ??= new ContentOverlayHost(MenuHost.PageHeaderSlot);

    void ActionOpenPendingRoutinesPanel(object sender, RoutedEventArgs e)
    {
        // This is a gate: the panel opens only when the variable is exactly "1" under ordinal
        // comparison. Values such as "true" or " 1", or an unset variable, return without doing
        // anything.
        var pendingRequestsEnabled = string.Equals(
            Environment.GetEnvironmentVariable("PV2_ENABLE_PENDING_REQUESTS"),
            "1",
            StringComparison.Ordinal);
        if (!pendingRequestsEnabled)
        {
            return;
        }

        PendingRequests.Show(
            MenuHost.PendingQueueSlot,
            _overlayHost,
            _innerOverlayHost,
            true,
            () => { });
    }

    void LoadPendingRequests()
    {
        // Both callbacks passed here end by queuing a summary refresh on the summary control's own
        // dispatcher.
        PendingRequests.Load(OnRestApiProfileChanged, OnPendingRoutineActionCompleted);
    }

    void OnRestApiProfileChanged()
    {
        // The selected host key is cleared before the refresh is queued. This path passes false to
        // NotifyProfileExecuted, while the completion path uses the default argument.
        viewModel.SelectedSummaryHostKey = string.Empty;
        AppNotify.DispatchedToApp(() =>
        {
            // There are two hops. AppNotify dispatches to the app at Low priority, and the code
            // then enqueues again onto the summary control's dispatcher queue.
            _summary.DispatcherQueue.TryEnqueue(() => _summary.NotifyProfileExecuted(false));
        }, DispatcherQueuePriority.Low);
    }

    void OnPendingRoutineActionCompleted() =>
        _summary.DispatcherQueue.TryEnqueue(() => _summary.NotifyProfileExecuted());

    void OnUpdateAvailable(string runningVersion, string latestVersion)
    {
        // The error panel is closed before the update panel opens, so the two are not shown
        // together.
        ServerErrorPanel.IsOpen = false;
        UpdateAvailableMessageText.Visibility = WinUI_Visibility.Visible;
        UpdateAvailablePanel.IsOpen = true;
    }

    void OnUpdateLaunchFailed(string message, string details)
    {
        // The error panel is configured with its current state and the failure message and
        // details. The update panel and its message are then hidden.
        ServerErrorPanel.IsOpen = false;ServerErrorPanel.ConfigureServerError(ServerErrorPanel.CurrentState, message, details);
        UpdateAvailablePanel.IsOpen = false;
        UpdateAvailableMessageText.Visibility = WinUI_Visibility.Collapsed;
    }

    void OnUpdateAvailablePanelClosed(ContentDialog sender, ContentDialogClosedEventArgs args)
    {
        // Collapsing the message on close keeps it hidden until OnUpdateAvailable makes it visible
        // again.
        UpdateAvailableMessageText.Visibility = WinUI_Visibility.Collapsed;
    }

    // Item view of a child's current activity (CurrentActivityItem).
    WinUI_Grid CreateCurrentActivityItemView()
    {
        var childNameText = new TextBlock();
        // None of these bindings sets a Source, so each one resolves against whatever DataContext
        // the item view receives.
        Bind(childNameText, TextBlock.TextProperty, "ChildName", BindingMode.OneWay);

        var glyphIcon = new FontIcon();
        Bind(glyphIcon, FontIcon.GlyphProperty, "Glyph", BindingMode.OneWay);

        var statusText = new TextBlock();
        Bind(statusText, TextBlock.TextProperty, "StatusText", BindingMode.OneWay);
        // Both text blocks show the same StatusText. Opposite flags decide which one is visible,
        // so the break-violation block can be styled differently.
        Bind(statusText, UIElement.VisibilityProperty, "IsNotBreakViolation", BindingMode.OneWay, BooleanToVisibility);

        var breakViolationStatusText = new TextBlock();
        Bind(breakViolationStatusText, TextBlock.TextProperty, "StatusText", BindingMode.OneWay);
        Bind(breakViolationStatusText, UIElement.VisibilityProperty, "IsBreakViolation", BindingMode.OneWay, BooleanToVisibility);

        var profilePictureBrush = new ImageBrush();
        // Both converters here are looked up by key through FindConverter, not taken from the
        // static field.
        Bind(profilePictureBrush, ImageBrush.ImageSourceProperty, "ProfilePictureUrl", BindingMode.OneWay, FindConverter("StringToImageSourceConverter"));

        var profilePictureBorder = new WinUI_Border { Background = profilePictureBrush };
        Bind(profilePictureBorder, UIElement.VisibilityProperty, "ProfilePictureUrl", BindingMode.OneWay, FindConverter("StringToVisibilityConverter"));

        var initialsText = new TextBlock();
        Bind(initialsText, TextBlock.TextProperty, "Initials", BindingMode.OneWay);

        var root = new WinUI_Grid();
        root.Children.Add(childNameText);
        root.Children.Add(glyphIcon);
        root.Children.Add(statusText);
        root.Children.Add(breakViolationStatusText);
        root.Children.Add(profilePictureBorder);
        root.Children.Add(initialsText);
        return root;
    }

    // Item view of a pending request for extra time (PendingRequestCard).
    WinUI_Border CreatePendingRequestCardView()
    {
        var reasonText = new TextBlock();
        // With OneTime, the reason text is read once when the DataContext is set and does not
        // follow later changes, unlike the OneWay HasReason visibility binding.
        Bind(reasonText, TextBlock.TextProperty, "ReasonQuotedText", BindingMode.OneTime);
        Bind(reasonText, UIElement.VisibilityProperty, "HasReason", BindingMode.OneWay, BooleanToVisibility);

        var grantScopeFallbackText = new TextBlock();
        Bind(grantScopeFallbackText, TextBlock.TextProperty, "GrantScopeFallbackText", BindingMode.OneWay);
        Bind(grantScopeFallbackText, UIElement.VisibilityProperty, "HasGrantScopeFallback", BindingMode.OneWay, BooleanToVisibility);

        var approveButton = new Button();
        Bind(approveButton, Control.IsEnabledProperty, "CanApprove", BindingMode.OneWay);
        // A null path binds Tag to the DataContext itself, so each button carries its item, and a
        // click handler can read the request from the sender.
        Bind(approveButton, FrameworkElement.TagProperty, null, BindingMode.OneTime);

        var secondActionButton = new Button();
        Bind(secondActionButton, FrameworkElement.TagProperty, null, BindingMode.OneTime);

        var thirdActionButton = new Button();
        Bind(thirdActionButton, FrameworkElement.TagProperty, null, BindingMode.OneTime);

        var requestedMinutesBox = new NumberBox();
        Bind(requestedMinutesBox, NumberBox.ValueProperty, "RequestedMinutes", BindingMode.OneWay);

        var gameTimeText = new TextBlock();
        Bind(gameTimeText, UIElement.VisibilityProperty, "IsGameTime", BindingMode.OneTime, BooleanToVisibility);

        var approveMinutesButton = new Button();
        Bind(approveMinutesButton, Control.IsEnabledProperty, "CanApprove", BindingMode.OneWay);
        Bind(approveMinutesButton, FrameworkElement.TagProperty, null, BindingMode.OneTime);

        var dailyScopeRadio = new RadioButton();
        Bind(dailyScopeRadio, Control.IsEnabledProperty, "CanGrantDaily", BindingMode.OneWay);
        Bind(dailyScopeRadio, RadioButton.IsCheckedProperty, "IsGrantScopeDaily", BindingMode.OneWay);
        Bind(dailyScopeRadio, FrameworkElement.TagProperty, null, BindingMode.OneTime);

        var weeklyScopeRadio = new RadioButton();
        Bind(weeklyScopeRadio, Control.IsEnabledProperty, "CanGrantWeekly", BindingMode.OneWay);
        Bind(weeklyScopeRadio, RadioButton.IsCheckedProperty, "IsGrantScopeWeekly", BindingMode.OneWay);
        Bind(weeklyScopeRadio, FrameworkElement.TagProperty, null, BindingMode.OneTime);

        var bothScopeRadio = new RadioButton();
        Bind(bothScopeRadio, Control.IsEnabledProperty, "CanGrantBoth", BindingMode.OneWay);
        Bind(bothScopeRadio, RadioButton.IsCheckedProperty, "IsGrantScopeBoth", BindingMode.OneWay);
        Bind(bothScopeRadio, FrameworkElement.TagProperty, null, BindingMode.OneTime);

        var requestTitleText = new TextBlock();
        Bind(requestTitleText, TextBlock.TextProperty, "RequestTitleText", BindingMode.OneTime);

        var scopeDisplayText = new TextBlock();
        Bind(scopeDisplayText, TextBlock.TextProperty, "ScopeDisplayText", BindingMode.OneTime);

        var content = new WinUI_StackPanel();
        content.Children.Add(reasonText);
        content.Children.Add(grantScopeFallbackText);
        content.Children.Add(approveButton);
        content.Children.Add(secondActionButton);
        content.Children.Add(thirdActionButton);
        content.Children.Add(requestedMinutesBox);
        content.Children.Add(gameTimeText);
        content.Children.Add(approveMinutesButton);
        content.Children.Add(dailyScopeRadio);
        content.Children.Add(weeklyScopeRadio);
        content.Children.Add(bothScopeRadio);
        content.Children.Add(requestTitleText);
        content.Children.Add(scopeDisplayText);

        return new WinUI_Border { Child = content };
    }

    static void Bind(DependencyObject target, DependencyProperty property, string path, BindingMode mode, IValueConverter converter = null)
    {
        // When the path is null, Path stays unset and the binding yields the whole source object.
        // The converter may be null, which means values pass through unconverted.
        var binding = new Binding { Mode = mode, Converter = converter };
        if (path is not null)
        {
            binding.Path = new PropertyPath(path);
        }
        BindingOperations.SetBinding(target, property, binding);
    }

    IValueConverter FindConverter(string key) =>
        (IValueConverter)(Resources.ContainsKey(key) ? Resources[key] : Application.Current.Resources[key]);

    sealed class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language) =>
            value is true ? WinUI_Visibility.Visible : WinUI_Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, string language) =>
            value is WinUI_Visibility visibility && visibility == WinUI_Visibility.Visible;
    }
}
