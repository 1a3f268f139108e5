/*
 * Backs the settings page with bindable state for the profile, family members, subscription,
 * theme, notification toggles and launch-at-startup. The constructor sets up the parts that need
 * no I/O: theme, version text, notification flags, theme items and window size. OnNavigatedTo then
 * loads user and family data, subscription status and startup state in that order, and
 * OnNavigatedFrom detaches the window-size handler. Properties are generated by the MVVM toolkit
 * from the annotated fields, and their partial change hooks persist the notification flags or
 * update startup registration. UI-bound updates are pushed through the dispatcher queue captured
 * in the constructor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Subscription;
using AlriTra.Core.Services.DTO.V2.User;

using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;

using Windows.System;

using WinUIEx;
using DispatcherQueue = Microsoft.UI.Dispatching.DispatcherQueue;

namespace AlriTra.ViewModels;

public partial class SettingsViewModel : ObservableRecipient, INavigationAware
{
    /// <summary>
    /// Each [ObservableProperty] field becomes a public property whose setter raises
    /// PropertyChanged and calls the matching partial On...Changed hook.
    /// </summary>
    [ObservableProperty]
    private FamilyMember? _selected;

    [ObservableProperty]
    private int _remainingTrialDays;

    [ObservableProperty]
    private string? _periodEndDate;

    [ObservableProperty]
    private bool _isCanceling;

    [ObservableProperty]
    private bool _isTrialing;

    [ObservableProperty]
    private bool _isStatusUnavailable;

    [ObservableProperty]
    private bool _hasSubscription;

    [ObservableProperty]
    private string _planDisplayName = string.Empty;

    [ObservableProperty]
    private string _subscriptionStatusLabel = string.Empty;

    public ICommand SwitchThemeCommand { get; private set; }

    [ObservableProperty]
    private ElementTheme _elementTheme;

    [ObservableProperty]
    private string _versionDescription;

    [ObservableProperty]
    private bool _isParent;

    [ObservableProperty]
    private string _logoutIcon = Helpers.ImagePathHelper.GetPath("Logout");

    [ObservableProperty]
    private string _powerIcon = Helpers.ImagePathHelper.GetPath("Power");

    public ObservableCollection<ThemeItem> ThemeItems { get; set; }

    [ObservableProperty]
    private User _user;

    [ObservableProperty]
    private bool _isWindowsSizeSmall;

    [ObservableProperty]
    private bool _hasFamily;

    [ObservableProperty]
    private bool _fullscreenNotificationsEnabled;

    [ObservableProperty]
    private bool _notificationSoundEnabled;

    [ObservableProperty]
    private bool _isStartupEnabled;

    public ObservableCollection<FamilyMember> FamilyMembers { get; private set; } = [];

    private readonly IAuthService _authService;
    private readonly INavigationService _navigationService;
    private readonly IUserServiceV2 _userServiceV2;
    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly ISubscriptionStatusService _subscriptionStatusService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IUsageSettingsService _settingsService;
    private readonly IFullscreenNotificationService _fullscreenNotificationService;
    private readonly IStartupTaskService _startupTaskService;

    /// <summary>
    /// Captured in the constructor, so the instance must be created on the UI thread for the later
    /// TryEnqueue calls to reach it.
    /// </summary>
    protected readonly DispatcherQueue _dispatcherQueue;

    /// <summary>
    /// Guard that stops the startup change hook from acting while IsStartupEnabled is being set by
    /// code rather than by the user.
    /// </summary>
    [ObservableProperty]
    private bool _isStartupCheckingEnabled = true;

    public SettingsViewModel(IThemeSelectorService themeSelectorService,
        IAuthService authService,
        INavigationService navigationService,
        IUserServiceV2 userServiceV2,
        IFamilyServiceV2 familyServiceV2,
        ISubscriptionStatusService subscriptionStatusService,
        ICurrentUserService currentUserService,
        IUsageSettingsService settingsService,
        IFullscreenNotificationService fullscreenNotificationService,
        IStartupTaskService startupTaskService)
    {
        // The queue is captured before UpdatePageTheme and UpdateWindowSize run, because both
        // enqueue work on it.
        _dispatcherQueue = DispatcherQueue.GetForCurrentThread();
        ElementTheme = themeSelectorService.Theme;
        VersionDescription = GetVersionDescription();
        _userServiceV2 = userServiceV2;
        _familyServiceV2 = familyServiceV2;
        _subscriptionStatusService = subscriptionStatusService;
        _currentUserService = currentUserService;
        _authService = authService;
        _navigationService = navigationService;
        _settingsService = settingsService;
        _fullscreenNotificationService = fullscreenNotificationService;
        _startupTaskService = startupTaskService;
        // A placeholder user with the lowest role, so Logout and Exit have a role to check before
        // the profile is loaded.
        User = new User { Name = string.Empty, Email = string.Empty, Role = FamilyRole.ViewingChild, MemberId = string.Empty };     
        // The command must exist before SetThemeItems, because each theme item copies the
        // SwitchThemeCommand reference; in the reverse order the items would hold null.
        SetThemeCommand(themeSelectorService);
        LoadNotificationSettings();
        // ThemeItems must be assigned before UpdatePageTheme's queued work iterates over it.
        SetThemeItems();
        UpdatePageTheme();
        UpdateWindowSize();
    }
    
    private void OnWindowSizeChanged(object sender, Microsoft.UI.Xaml.WindowSizeChangedEventArgs e)
    {
        UpdateWindowSize();
    }
    
    private void UpdateWindowSize()
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            // The layout counts as small when the main window is narrower than 850; for example a
            // width of 800 gives true and 1024 gives false.
            IsWindowsSizeSmall = App.MainWindow.Width < 850;
            // Raises the notification again even when the value did not change; the generated
            // setter raises only on a change.
            OnPropertyChanged(nameof(IsWindowsSizeSmall));
        });
    }

    /// <summary>
    /// Loads the profile and, when the user has family details, the role in the active family. If
    /// the profile is null or any call throws, User keeps its previous value and the family list is
    /// left as it was.
    /// </summary>
    private async Task LoadUserDataAsync()
    {
        try
        {
            var profile = await _userServiceV2.GetProfileAsync();

            if (profile is null)
            {
                return;
            }

            UserRoleDTO? roleDto = null;
            if (profile.FamilyDetails is not null)
            {
                try
                {
                    // A failed role lookup leaves roleDto null, which falls back to profile.Role
                    // and also skips loading family members below.
                    roleDto = await _userServiceV2.GetRoleInActiveFamilyAsync();
                }
                catch (Exception)
                {
                    // Role lookup failures are ignored
                }
            }

            // Determine role (preferred: active family role; fallback: profile.Role)
            var roleString = roleDto?.Role ?? profile.Role ?? string.Empty;
            var role = ParseRole(roleString);

            User = new User
            {
                Name = profile.UserName ?? string.Empty,
                Email = profile.Email ?? string.Empty,
                Role = role,
                MemberId = profile.Id ?? string.Empty
            };

            // Only Parent and FamilyAdmin count as parents; Child and ViewingChild do not.
            IsParent = role == FamilyRole.Parent || role == FamilyRole.FamilyAdmin;

            if (profile.FamilyDetails is not null && roleDto is not null)
            {
                // Members are loaded only when both the family details and the active-family role
                // are known.
                await LoadFamilyMembersAsync(profile.FamilyDetails.FamilyId, profile.Id);
            }
            else
            {
                HasFamily = false;
                FamilyMembers.Clear();
            }
        }
        catch (Exception)
        {
            // User loading handled silently
        }
    }

    /// <summary>
    /// Fills FamilyMembers with everyone except the current user, and sets HasFamily to false with
    /// an empty list when the response or its member list is null.
    /// </summary>
    private async Task LoadFamilyMembersAsync(string familyId, string currentUserId)
    {
        try
        {
            var membersResponse = await _familyServiceV2.GetMembersAsync(familyId);

            if (membersResponse is null || membersResponse.Members is null)
            {
                HasFamily = false;
                FamilyMembers.Clear();
                return;
            }

            HasFamily = true;
            FamilyMembers.Clear();

            foreach (var member in membersResponse.Members.Where(m => m.UserId != currentUserId))
            {
                var memberRole = ParseRole(member.Role ?? string.Empty);
                var familyMember = new FamilyMember
                {
                    Id = Guid.Parse(member.Id),
                    UserId = member.UserId,
                    Email = member.Email ?? string.Empty,
                    Name = member.Name ?? string.Empty,
                    Role = memberRole
                };
                FamilyMembers.Add(familyMember);
            }
        }
        catch (Exception)
        {
            HasFamily = false;
            FamilyMembers.Clear();
        }
    }

    /// <summary>
    /// Blank input maps to ViewingChild. Otherwise ToEnum is tried first; if it throws, a
    /// lower-cased match is used, so "Admin" becomes FamilyAdmin and any unmatched text becomes
    /// ViewingChild.
    /// </summary>
    private FamilyRole ParseRole(string roleString)
    {
        if (string.IsNullOrWhiteSpace(roleString))
        {
            return FamilyRole.ViewingChild;
        }

        // Use existing ToEnum extension method
        try
        {
            return roleString.ToEnum<FamilyRole>();
        }
        catch
        {
            var normalized = roleString.ToLowerInvariant();
            return normalized switch
            {
                "child" => FamilyRole.Child,
                "parent" => FamilyRole.Parent,
                "familyadmin" or "admin" => FamilyRole.FamilyAdmin,
                _ => FamilyRole.ViewingChild
            };
        }
    }

    private async Task GetFamily()
    {
        await LoadUserDataAsync();
    }

    /// <summary>
    /// Selects the first member only when nothing is selected yet, so an existing selection is
    /// kept.
    /// </summary>
    public void EnsureItemSelected()
    {
        if (FamilyMembers.Count > 0 && Selected is null)
        {
            Selected = FamilyMembers.First();
        }
    }

    /// <summary>
    /// The currently active theme gets the accent brush, and every other theme gets the pivot
    /// border brush. If a resource is missing or is not a SolidColorBrush, an opaque gray is used.
    /// </summary>
    private SolidColorBrush GetThemeBoarderBrush(ElementTheme theme)
    {
        if (theme == this.ElementTheme)
        {
            if (Application.Current.Resources.TryGetValue("AccentAAFillColorTertiaryBrush", out var brush) && brush is SolidColorBrush solidBrush)
            {
                return solidBrush;
            }
        }

        if (Application.Current.Resources.TryGetValue("PivotNavButtonBorderThemeBrush", out var borderBrush))
        {
            if (borderBrush is SolidColorBrush solidBorderBrush)
            {
                return solidBorderBrush;
            }
        }

        // Return default gray brush if resource not found
        return new SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 118, 118, 118));
    }

    /// <summary>
    /// Re-reads the icon paths and recomputes every theme item's border, so the item for the newly
    /// selected theme is highlighted.
    /// </summary>
    private void UpdatePageTheme()
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            LogoutIcon = Helpers.ImagePathHelper.GetPath("Logout");
            PowerIcon = Helpers.ImagePathHelper.GetPath("Power");

            foreach (var item in ThemeItems)
            {
                item.BorderBrush = GetThemeBoarderBrush(item.Theme);
                OnPropertyChanged(nameof(item.BorderBrush));
            }

            OnPropertyChanged(nameof(LogoutIcon));
            OnPropertyChanged(nameof(PowerIcon));
        });
    }

    /// <summary>
    /// Sets the subscription fields from the status of the current family. Without a family role no
    /// status is requested, and a null status marks the data as unavailable.
    /// </summary>
    private async Task LoadSubscriptionStatusAsync()
    {
        if (!_currentUserService.HasFamilyRole())
        {
            PlanDisplayName = "No family linked";
            IsStatusUnavailable = false;
            return;
        }

        var familyId = _currentUserService.GetFamilyId();
        var status = await _subscriptionStatusService.GetSubscriptionStatusAsync(familyId);

        if (status is null)
        {
            IsStatusUnavailable = true;
            PlanDisplayName = string.Empty;
            SubscriptionStatusLabel = "Status unavailable";
            return;
        }

        IsStatusUnavailable = false;
        HasSubscription = status.HasSubscription;

        if (!status.HasSubscription)
        {
            PlanDisplayName = "Free";
            SubscriptionStatusLabel = "Free Plan";
            IsTrialing = false;
            IsCanceling = false;
            PeriodEndDate = null;
            return;
        }

        PlanDisplayName = status.EffectivePlanDisplayName;
        SubscriptionStatusLabel = MapStatusLabel(status.Status);
        IsTrialing = status.IsTrialing;
        IsCanceling = status.CancelAtPeriodEnd;

        // The remaining days count whole UTC calendar days and never go below zero. For example, a
        // trial ending two days after today's UTC date gives 2, and one that already ended gives
        // 0.
        if (status.IsTrialing && status.TrialEndingAtUtc.HasValue)
        {
            RemainingTrialDays = Math.Max(0, (status.TrialEndingAtUtc.Value.Date - DateTime.UtcNow.Date).TotalDays >= 0
                ? (int)(status.TrialEndingAtUtc.Value.Date - DateTime.UtcNow.Date).TotalDays
                : 0);
        }

        if (status.CurrentPeriodEndUtc.HasValue)
        {
            // The end date is converted to local time and formatted with an abbreviated month, day
            // and four-digit year using invariant culture, prefixed with "Renews".
            PeriodEndDate = $"Renews {status.CurrentPeriodEndUtc.Value.ToLocalTime().ToString("MMM d, yyyy", System.Globalization.CultureInfo.InvariantCulture)}";
        }
    }

    /// <summary>
    /// Turns the service's status string into a display label; only "Trialing" and "PastDue" are
    /// reworded, and null or any unlisted value gives "Unknown".
    /// </summary>
    internal static string MapStatusLabel(string? status) => status switch
    {
        "Active" => "Active",
        "Trialing" => "Trial",
        "PastDue" => "Past Due",
        "Canceling" => "Canceling",
        "Downgrading" => "Downgrading",
        "Canceled" => "Canceled",
        "Expired" => "Expired",
        _ => "Unknown"
    };

    /// <summary>
    /// A packaged (MSIX) app reports the package version, otherwise the executing assembly's
    /// version is used. The result is formatted as the localized app name followed by
    /// Major.Minor.Build.Revision.
    /// </summary>
    private static string GetVersionDescription()
    {
        Version version;

        if (Helpers.RuntimeHelper.IsMSIX)
        {
            var packageVersion = Windows.ApplicationModel.Package.Current.Id.Version;
            version = new(packageVersion.Major, packageVersion.Minor, packageVersion.Build, packageVersion.Revision);
        }
        else
        {
            version = Assembly.GetExecutingAssembly().GetName().Version!;
        }

        var resource = Helpers.ResourceExtensions.GetLocalized("AppDisplayName");
        return $"{resource} - {version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
    }

    [RelayCommand]
    private async Task Logout()
    {
        // A child is sent to the logout page rather than being logged out directly; other roles
        // log out at once with the user-requested reason.
        if (User.Role == FamilyRole.Child)
        {
            _navigationService.NavigateTo(typeof(LogoutViewModel).FullName!, null, true);
        }
        else
        {
            await _authService.Logout(Contracts.Services.LogoutReason.UserRequested);
        }
    }

    [RelayCommand]
    private void Exit()
    {
        // A child can only minimize the window; other roles go to the exit page.
        if (User.Role == FamilyRole.Child)
        {
            App.MainWindow.Minimize();
        }
        else
        {
            _navigationService.NavigateTo(typeof(ExitViewModel).FullName!, null, false);
        }
    }

    private void SetThemeCommand(IThemeSelectorService themeSelectorService)
    {
        // Selecting the theme that is already active does nothing. Otherwise the property is
        // updated, the theme is saved and applied through the selector service, and the item
        // borders are refreshed.
        SwitchThemeCommand = new RelayCommand<ElementTheme>(async (param) =>
        {
            if (ElementTheme != param)
            {
                ElementTheme = param;
                await themeSelectorService.SetThemeAsync(param);
                UpdatePageTheme();
            }
        });
    }

    private void SetThemeItems()
    {
        // All three items share the one SwitchThemeCommand, each passing its own Theme as the
        // parameter.
        ThemeItems = new ObservableCollection<ThemeItem>
        {
            new ()
            {
                Title = "Light",
                BorderBrush = GetThemeBoarderBrush(ElementTheme.Light),
                ImageSource = "/Assets/Icons/ThemePreview/palletLight.png",
                Theme = ElementTheme.Light,
                SwitchThemeCommand = SwitchThemeCommand
            },
            new ()
            {
                Title = "Dark",
                BorderBrush = GetThemeBoarderBrush(ElementTheme.Dark),
                ImageSource = "/Assets/Icons/ThemePreview/palletDark.png",
                Theme = ElementTheme.Dark,
                SwitchThemeCommand = SwitchThemeCommand
            },
            new ()
            {
                Title = "Default",
                BorderBrush = GetThemeBoarderBrush(ElementTheme.Default),
                ImageSource = "/Assets/Icons/ThemePreview/palletDefault.png",
                Theme = ElementTheme.Default,
                SwitchThemeCommand = SwitchThemeCommand
            },
        };
    }

    /// <summary>
    /// As an async void handler, exceptions from the loads are not returned to the caller. The
    /// loads run one after another, so the subscription status is read after the user data.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        // Subscribing here and unsubscribing in OnNavigatedFrom keeps the window from holding
        // handlers for pages that are no longer shown.
        App.MainWindow.SizeChanged += OnWindowSizeChanged;
        await LoadUserDataAsync();
        await LoadSubscriptionStatusAsync();
        await LoadStartupState();
    }
    
    public void OnNavigatedFrom()
    {
        App.MainWindow.SizeChanged -= OnWindowSizeChanged;
    }

    [RelayCommand]
    private void ViewWelcomePage()
    {
        _navigationService.NavigateTo(typeof(WelcomeViewModel).FullName!, null, false);
    }

    [RelayCommand]
    private async Task ManageSubscription()
    {
        // Opens the subscription management page with the system's default handler for the URI.
        await Windows.System.Launcher.LaunchUriAsync(new Uri("https://subscriptions.example/SubscriptionManager/ManageSubscription"));
    }

    /// <summary>
    /// Both flags default to true when no stored value exists. Setting them here also runs the
    /// change hooks below, which write the same values back.
    /// </summary>
    private void LoadNotificationSettings()
    {
        FullscreenNotificationsEnabled = _settingsService.GetSettingsBool("FullscreenNotificationsEnabled", true);
        NotificationSoundEnabled = _settingsService.GetSettingsBool("NotificationSoundEnabled", true);
    }

    partial void OnFullscreenNotificationsEnabledChanged(bool value)
    {
        _settingsService.SetSettingsBool("FullscreenNotificationsEnabled", value);
    }

    partial void OnNotificationSoundEnabledChanged(bool value)
    {
        _settingsService.SetSettingsBool("NotificationSoundEnabled", value);
    }

    /// <summary>
    /// Changes made while the guard is off (during loading or when a failed enable is reverted) are
    /// not turned into a new enable or disable request.
    /// </summary>
    partial void OnIsStartupEnabledChanged(bool value)
    {
        if (IsStartupCheckingEnabled)
        {
            _ = UpdateStartupStateAsync(value);
        }
    }

    /// <summary>
    /// The guard is turned off while the stored state is applied, so loading does not trigger
    /// UpdateStartupStateAsync; finally turns it back on even if the query throws.
    /// </summary>
    private async Task LoadStartupState()
    {
        try
        {
            IsStartupCheckingEnabled = false;
            var startupState = await _startupTaskService.IsStartupEnabledAsync();
            IsStartupEnabled = startupState;
        }
        finally
        {
            IsStartupCheckingEnabled = true;
        }
    }

    /// <summary>
    /// Enables or disables launch at startup to match the toggle. A failed enable sets the toggle
    /// back to off while the guard is still off, so that revert does not start another update.
    /// </summary>
    private async Task UpdateStartupStateAsync(bool enable)
    {
        try
        {
            IsStartupCheckingEnabled = false;
            if (enable)
            {
                var success = await _startupTaskService.EnableStartupAsync();

                if (!success)
                {
                    // Revert toggle if enabling failed
                    IsStartupEnabled = false;

                    // Show message to user
                    _dispatcherQueue.TryEnqueue(() => _ = ShowStartupDisabledMessageAsync());
                    return;
                }
            }
            else
            {
                await _startupTaskService.DisableStartupAsync();
            }
        }
        finally
        {
            IsStartupCheckingEnabled = true;
        }
    }

    /// <summary>
    /// The dialog is attached to the main window's XamlRoot, so it must be created on the UI
    /// thread.
    /// </summary>
    private async Task ShowStartupDisabledMessageAsync()
    {
        var dialog = new ContentDialog
        {
            Title = "Startup Permission Required",
            Content = "The app needs permission to start automatically. Please enable it in Windows Settings > Apps > Startup.",
            CloseButtonText = "OK",
            XamlRoot = App.MainWindow.Content.XamlRoot
        };
        await dialog.ShowAsync();
    }
}
