/*
 * Gates a page of app-usage details behind a parent's password, drives the lock and unlock UI, and
 * relocks after five minutes. On navigation, the page stays unlocked and the timers resume if the
 * static expiry is still in the future; otherwise the family is fetched and the user is asked to
 * pick a parent. UnlockAsync verifies the selected parent's password through the user service. On
 * success it sets a five-minute expiry, starts a System.Timers timer that relocks through the
 * dispatcher queue, and starts a one-second DispatcherTimer that shows the countdown. Relocking by
 * any path resets the shared expiry to DateTime.MinValue, so the next visit starts locked.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.User;
using AlriTra.Helpers;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using Timer = System.Timers.Timer;

namespace AlriTra.ViewModels;

[SuppressMessage("Usage", "MVVMTK0045:Using [ObservableProperty] on fields is not AOT compatible for WinRT")]
public partial class ActiveWindowViewModel : ObservableObject, INavigationAware, IDisposable
{
    #region Properties
    /// <summary>
    /// Relock timer; ContinueLockTimer disposes it and builds a new one from the remaining time
    /// whenever an unlock starts or resumes.
    /// </summary>
    private Timer? _lockTimer;

    /// <summary>
    /// The unlocking time remaining countdown text shown in the UI
    /// </summary>
    [ObservableProperty]
    private string countdownText = string.Empty;

    [ObservableProperty]
    private DateTime unlockExpirationTime;
    private bool _isUnlocked;

    /// <summary>
    /// Boolean value that holds if the password has at least 6 chars
    /// </summary>
    [ObservableProperty]
    private bool isPasswordFormatValid;

    /// <summary>
    /// The password to send for verification
    /// </summary>
    [ObservableProperty]
    private string password = string.Empty;

    /// <summary>
    /// Message to be shown in the UI
    /// </summary>
    [ObservableProperty]
    private string text = string.Empty;

    /// <summary>
    /// The brush of the main border surrounding the app
    /// </summary>
    [ObservableProperty]
    private SolidColorBrush borderBrush;

    /// <summary>
    /// Is a parent currently selected to unlock with password?
    /// </summary>
    [ObservableProperty]
    private bool isSelected;

    /// <summary>
    /// Is the page currently loading data?
    /// </summary>
    [ObservableProperty]
    private bool isLoading;

    /// <summary>
    /// lock icon to be shown in the UI
    /// </summary>
    [ObservableProperty]
    private string lockIcon = "\uE72E";

    /// <summary>
    /// True if parent needs to verify
    /// </summary>
    [ObservableProperty]
    private bool verifyParentView;

    /// <summary>
    /// The parents details
    /// </summary>
    public ObservableCollection<FamilyMember> Parents { get; } = [];

    /// <summary>
    /// The apps usage details
    /// </summary>
    public ObservableCollection<AppUsageDetailViewModel> AppUsages { get; } = [];

    /// <summary>
    /// Gets or sets the height of the border containing  the Parent list
    /// </summary>
    [ObservableProperty]
    private double parentSelectionBorderHeight = 170.0;

    /// <summary>
    /// Gets or sets the current app tracking view model
    /// </summary>
    [ObservableProperty]
    private AppTrackingViewModel appTrackingViewModel;

    /// <summary>
    /// Set true when the authenticated user turns out not to be part of a family.
    /// </summary>
    [ObservableProperty]
    private bool hasNoFamily;
    /// <summary>
    /// Raises a change notification only when the value actually changes; callers must call
    /// SetLockIcon themselves to refresh the icon.
    /// </summary>
    public bool IsUnlocked
    {
        get => _isUnlocked;
        set
        {
            if (_isUnlocked != value)
            {
                _isUnlocked = value;
                OnPropertyChanged();
            }
        }
    }
    private FamilyMember _selected;
    public FamilyMember Selected
    {
        get => _selected;
        set
        {
            if (_selected != value)
            {
                // Each new selection recomputes IsSelected (false when Parents is empty or the
                // value is null), resets the list height to 170 and switches the header to the
                // password prompt.
                _selected = value;
                OnPropertyChanged();
                IsSelected = Parents.Any() && _selected != null;
                ParentSelectionBorderHeight = 170.0;

                UpdateText("Unlock With Your Password");
            }
        }
    }

    /// <summary>
    /// Static, so one expiry is shared by every instance and survives leaving and returning to the
    /// page; DateTime.Now is compared against it to decide whether verification can be skipped.
    /// </summary>
    private static DateTime _globalUnlockExpirationTime;
    public static DateTime GlobalUnlockExpirationTime
    {
        get => _globalUnlockExpirationTime;
        set => _globalUnlockExpirationTime = value;
    }
    /// <summary>
    /// Timer to show unlocking remaining time in the UI
    /// </summary>
    private DispatcherTimer? _countdownTimer = new();
    private readonly DispatcherQueue _dispatcherQueue;
    private readonly IGameRepository _gameRepository;
    private readonly ApplicationInsights.Core.Interfaces.ILoggerService _logger;
    private readonly IAuthService _authService;
    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly IUserServiceV2 _userServiceV2;
    private readonly INavigationService _navigationService;
    #endregion
    public ActiveWindowViewModel(AppTrackingViewModel appTrackingViewModel,
        IAuthService authService,
        IActiveWindowTrackingService activeWindowTrackingService,
        IGameRepository gameRepository,
        IFamilyServiceV2 familyServiceV2,
        IUserServiceV2 userServiceV2,
        IThemeSelectorService themeSelectorService,
        INavigationService navigationService,
        ApplicationInsights.Core.Interfaces.ILoggerService logger)
    {
        AppTrackingViewModel = appTrackingViewModel;
        _authService = authService;
        _familyServiceV2 = familyServiceV2;
        _userServiceV2 = userServiceV2;
        _gameRepository = gameRepository;
        _navigationService = navigationService;
        // Captured on the constructing thread so that callbacks from the System.Timers timer can
        // push property updates back onto this thread.
        _dispatcherQueue = DispatcherQueue.GetForCurrentThread();
        _logger = logger;
        _lockTimer = new Timer(TimeSpan.FromMinutes(5).TotalMilliseconds);
        IsLoading = true;
        SetLockIcon();
        BorderBrush = themeSelectorService.Theme == ElementTheme.Dark ? new SolidColorBrush(Microsoft.UI.Colors.White) : new SolidColorBrush(Microsoft.UI.Colors.DimGray);
    }

    private void SetLockIcon() => LockIcon = IsUnlocked ? "\uE785" : "\uE72E";

    public async void OnNavigatedTo(object? parameter)
    {
        // Pauses the tracking view model's refresh while this page is shown; OnNavigatedFrom turns
        // it back on.
        AppTrackingViewModel.SetRefreshTimer(false);

        if (DateTime.Now < GlobalUnlockExpirationTime)
        {
            // The earlier unlock is still valid, so the timers resume with the remaining time and
            // parents are not fetched.
            IsUnlocked = true;
            ContinueLockTimer();
            IsLoading = false;
        }
        else
        {
            IsUnlocked = false;
            await FetchFamily();
            UpdateText(GetText());
        }

        SetLockIcon();
    }
    private string GetText()
    {

        // Chooses the header from the parent count; for example, one parent named X gives "Please
        // Select X To Continue", and zero parents gives "No parents found".
        var count = Parents.Count;
        if (count == 1)
        {
            var firstParent = Parents.FirstOrDefault();
            return string.IsNullOrEmpty(firstParent?.Name) ? "Select A Parent" : $"Please Select {firstParent?.Name} To Continue";
        }
        else if (count > 1)
        {
            return "Select Any Parent To Continue";
        }
        else
        {
            return "No parents found";
        }
    }
    public async Task UnSelect()
    {
        Selected = null;
        OnPropertyChanged(nameof(Selected));
        IsSelected = false;
        OnPropertyChanged(nameof(IsSelected));
        // Fetches again only when the list is empty and the user is not already known to have no
        // family, which avoids repeating a request that ended in a 404.
        if (!Parents.Any() && !HasNoFamily)
        {
            await FetchFamily();
        }

        SetHeight();

        UpdateText(GetText());
    }

    /// <summary>
    /// This is navigated to when this page is removed from view
    /// </summary>
    public void OnNavigatedFrom()
    {
        AppTrackingViewModel.SetRefreshTimer(true);
        // Clears parents so the next visit refetches them; the static expiry is left as it is, so
        // an unlock still in force is resumed on return.
        Parents.Clear();
        _lockTimer?.Dispose();
        _countdownTimer?.Stop();
    }

    /// <summary>
    /// Updates the text in the main header
    /// </summary>
    /// <param name="message"></param>
    private void UpdateText(string message)
    {
        Text = message;
        OnPropertyChanged(nameof(Text));
    }

    /// <summary>
    /// Fetches the current user's parents
    /// </summary>
    /// <returns></returns>
    private async Task FetchFamily()
    {
        try
        {
            UpdateText("Getting your Parents Ready!");
            var familyRequest = _familyServiceV2.GetFamilyAsync();
            var family = (await LoadingRequest(familyRequest)).ToFamilyData();
            // Appends rather than replaces, so duplicates are avoided only because the list is
            // empty when this runs.
            Parents.AddRange(ExtractParents(family));
            HasNoFamily = false;
            SetHeight();
        }
        catch (Core.Exceptions.RequestException ex) when (ex.Message.Contains("HTTP 404"))
        {
            // User has no family - redirect to Family Management page
            _logger.LogException(new Exception("User has no active family. Redirecting to Family Management page.", ex));
            // The filter matches the exception message text "HTTP 404" to treat the user as having
            // no family; navigation to family management is queued on the dispatcher rather than
            // run inline.
            HasNoFamily = true;
            Parents.Clear();
            UpdateText("You are not part of a family. Please create or join a family to continue.");
            // Navigate to Family Management page
            _dispatcherQueue.TryEnqueue(() =>
            {
                _navigationService.NavigateTo(typeof(FamilyManagementViewModel).FullName, null, false);
            });
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Error fetching family information", ex));
            UpdateText("Unable to load family information. Please try again.");
        }
    }

    private static List<FamilyMember> ExtractParents(FamilyData family)
    {
        // Keeps only members whose role is FamilyAdmin or Parent; a null family gives an empty
        // list.
        return family?.Members.Where(x => x.Role == FamilyRole.FamilyAdmin || x.Role == FamilyRole.Parent).ToList() ?? [];
    }

    /// <summary>
    /// Unlocks the page to reveal the Application usage details for the parent with the selected ID
    /// </summary>
    /// <returns></returns>
    [RelayCommand]
    private async Task UnlockAsync()
    {
        // With no parent selected, the view is reset instead of calling the service.
        if (Selected is null)
        {
            await UnSelect();
            return;
        }

        Text = "Verifying Parent ⚙\uFE0F";
        IsLoading = true;

        // The request task starts here but is awaited inside the try, so a failure is caught
        // there, logged, and the password is cleared.
        var verifyRequest = _userServiceV2.VerifyParentPasswordAsync(new VerifyParentPasswordDTO(Selected.UserId, Password));
        VerifyParent response;
        try
        {
            response = await LoadingRequest(verifyRequest);
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Error verifying parent password", ex));
            IsLoading = false;
            Password = string.Empty;
            UpdateText("Unable to verify the password. Please try again.");
            return;
        }

        // A verified password unlocks the page and sets a fresh five-minute expiry.
        if (response.IsPasswordVerified)
        {
            Text = " Will autolock in 5 minutes";
            IsLoading = false;
            VerifyParentView = false;
            IsUnlocked = true;
            StartLockTimer();
        }

        Password = string.Empty;
        UpdateText(" Will autolock in 5 minutes");
        // Sets the final header from the status: OK gives "Success ✅", Forbidden gives the
        // not-permitted message, and any other code gives the incorrect-password message.
        UpdateUIByStatusCode(response.StatusCode);
        SetLockIcon();
    }
    private void SetHeight()
    {
        // Height is 45 per row plus 45 padding, with at least 1.5 rows and a cap of 270; for
        // example, 0 or 1 parent gives 112.5, 3 parents give 180, and 6 parents give 315, which is
        // capped to 270.
        double items = Parents.Count <= 1 ? 1.5 : Parents.Count + 0.0;
        double height = items * 45 + 30 + 15;

        if (height > 270)
            height = 270.0;

        ParentSelectionBorderHeight = height;
    }
    public async Task HandleLock()
    {
        // Toggles the lock: when unlocked it relocks at once, and when locked it opens the
        // password view.
        if (IsUnlocked)
            await SaveAndLock();
        else
            VerifyParentView = true;

        SetLockIcon();
    }
    public void CancelUnlocking()
    {
        VerifyParentView = false;
        SetLockIcon();
    }
    [RelayCommand]
    private async Task SaveAndLock()
    {
        IsLoading = true;
        IsUnlocked = false;
        // MinValue puts the expiry in the past, so OnNavigatedTo and UpdateCountdown both treat
        // the page as locked.
        GlobalUnlockExpirationTime = DateTime.MinValue;
        _lockTimer?.Stop();
        _countdownTimer?.Stop();
        CountdownText = string.Empty;

        // Holds the loading state for one second before showing the locked message and resetting
        // the selection.
        await Task.Delay(1000);
        UpdateText("This page has been locked");
        IsLoading = false;
        VerifyParentView = false;
        await UnSelect();
    }
    private void StartLockTimer()
    {
        // The expiry is stored first because ContinueLockTimer derives its interval from it.
        GlobalUnlockExpirationTime = DateTime.Now.AddMinutes(5);

        ContinueLockTimer();
    }
    
    private void ContinueLockTimer()
    {
        _lockTimer?.Dispose();
        // The interval is the remaining time in milliseconds; for example, with 2 minutes left it
        // is 120000.
        _lockTimer = new Timer((GlobalUnlockExpirationTime - DateTime.Now).TotalMilliseconds);

        // Elapsed is raised on a thread-pool thread, so the relock is queued onto the dispatcher
        // thread that owns the bound properties.
        _lockTimer.Elapsed += (sender, e) =>
        {
            _dispatcherQueue.TryEnqueue(() =>
            {
                IsUnlocked = false;
                GlobalUnlockExpirationTime = DateTime.MinValue;
                _lockTimer.Stop();
                _countdownTimer?.Stop();
                CountdownText = string.Empty;
            });
        };

        _lockTimer.Start();

        // Countdown timer for showing remaining unlock time
        _countdownTimer?.Stop();
        // A new DispatcherTimer is made on each call after the previous one is stopped, so only
        // one countdown ticks at a time.
        _countdownTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _countdownTimer.Tick += (sender, e) => UpdateCountdown();
        _countdownTimer.Start();
    }

    private void UpdateCountdown()
    {
        // For example, 4 minutes 7.8 seconds left shows "Unlocked for 04:07"; once the time
        // reaches zero this path relocks on its own, without waiting for the lock timer.
        var timeRemaining = GlobalUnlockExpirationTime - DateTime.Now;
        if (timeRemaining.TotalSeconds > 0)
        {
            CountdownText = $"Unlocked for {timeRemaining.Minutes:D2}:{timeRemaining.Seconds:D2}";
        }
        else
        {
            IsUnlocked = false;
            GlobalUnlockExpirationTime = DateTime.MinValue;
            _countdownTimer.Stop();
            CountdownText = string.Empty;
        }
    }
    /// <summary>
    /// Handles the loading UI
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="request"></param>
    /// <returns></returns>
    private async Task<T> LoadingRequest<T>(Task<T> request) where T : class
    {
        // If the awaited task throws, the exception reaches the caller before IsLoading is
        // cleared, so the caller's catch block has to reset it.
        IsLoading = true;
        OnPropertyChanged(nameof(IsLoading));
        var response = await request;
        IsLoading = false;
        OnPropertyChanged(nameof(IsLoading));
        return response;
    }
    private void UpdateUIByStatusCode(HttpStatusCode statusCode)
    {
        Text = statusCode switch
        {
            HttpStatusCode.OK => "Success ✅",
            HttpStatusCode.Forbidden => "You are not permitted to unlock this page.",
            _ => "Whoops... Incorrect Password",
        };
    }

    /// <summary>
    /// True only when the password has six or more characters.
    /// </summary>
    public void ValidatePassword() => IsPasswordFormatValid = Password.Length >= 6;

    public void Dispose()
    {
    }
}
