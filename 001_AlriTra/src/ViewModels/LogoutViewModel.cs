/*
 * Runs a logout screen where a parent or family admin must be chosen from the family and confirm
 * with their password before the app signs out. When the view is shown it loads the family and
 * keeps only parents and admins in Parents. The number of parents sets the panel height and the
 * prompt text. VerifyAndLogout sends the chosen member's id and password, and on success calls the
 * auth service's authorized logout. Service calls go through LoadingRequest, which toggles
 * IsLoading around them.
 */
using System.Collections.ObjectModel;
using System.Net;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.User;
using AlriTra.Helpers;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.ViewModels;

public partial class LogoutViewModel : ObservableObject, INavigationAware
{
    [ObservableProperty] private bool _isPasswordFormatValid;

    [ObservableProperty] private bool _isNotPermitted;
    [ObservableProperty] private string _password = string.Empty;

    [ObservableProperty] private SolidColorBrush _borderBrush;

    public ObservableCollection<FamilyMember> Parents { get; } = [];

    private FamilyMember _selected;
    private readonly IUserServiceV2 _userServiceV2;
    private readonly IAuthService _authService;
    private readonly INavigationService _navigationService;
    private readonly IFamilyServiceV2 _familyServiceV2;

    [ObservableProperty] private bool _isSelected;

    public FamilyMember Selected
    {
        get => _selected;
        set
        {
            if (_selected == value) return;
            _selected = value;
            OnPropertyChanged(nameof(Selected));

            // IsSelected is true only when a member is set and the list is non-empty. The height
            // goes back to a fixed 170 here rather than the count-based SetHeight value.
            bool isSelected = Parents.Any() && _selected != null;
            IsSelected = isSelected;
            ParentSelectionBorderHeight = 170;

            UpdateText("Unlock With Your Password");
        }
    }

    [ObservableProperty] private string _text = string.Empty;
    [ObservableProperty] private double _parentSelectionBorderHeight = 170;
    [ObservableProperty] private bool _isLoading;

    public LogoutViewModel(
        IUserServiceV2 userServiceV2,
        IAuthService authService,
        INavigationService navigationService,
        IFamilyServiceV2 familyServiceV2,
        IThemeSelectorService themeSelectorService)
    {
        _userServiceV2 = userServiceV2;
        _authService = authService;
        _navigationService = navigationService;
        _familyServiceV2 = familyServiceV2;

        IsLoading = true;
        // The brush is picked once, from the theme at construction, so a later theme change does
        // not update it.
        BorderBrush = themeSelectorService.Theme == ElementTheme.Dark
            ? new SolidColorBrush(Colors.White)
            : new SolidColorBrush(Colors.DimGray);
    }

    /// <summary>
    /// async void to fit the navigation interface, so the caller does not wait for the fetch, and
    /// exceptions from FetchFamily are not caught here.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        await FetchFamily();
        UpdateText(GetText());
    }

    public async Task UnSelect()
    {
        Selected = null;
        OnPropertyChanged(nameof(Selected));
        IsSelected = false;
        OnPropertyChanged(nameof(IsSelected));

        // Refetches only when the list is empty, because FetchFamily appends and would otherwise
        // duplicate members.
        if (Parents.Any() == false)
        {
            await FetchFamily();
        }

        SetHeight();
        UpdateText(GetText());
    }

    /// <summary>
    /// Clearing on leave keeps the next OnNavigatedTo fetch from appending a second copy of every
    /// parent.
    /// </summary>
    public void OnNavigatedFrom() => Parents.Clear();

    private void UpdateText(string text)
    {
        Text = text;
        OnPropertyChanged(nameof(Text));
    }

    private async Task FetchFamily()
    {
        FamilyData family =
            (await LoadingRequest(_familyServiceV2.GetFamilyAsync()))
            .ToFamilyData();

        Parents.AddRange(ExtractParents(family));

        UpdateText(GetText());
        SetHeight();
    }

    private void SetHeight()
    {
        var count = Parents.Count;

        // Zero or one parent gives 1.5 * 45 + 45 = 112.5, three give 180, and five or more reach
        // the 270 cap.
        double baseHeight = count <= 1 ? 1.5 : count;
        var height = baseHeight * 45 + 45;

        if (height > 270)
            height = 270;

        ParentSelectionBorderHeight = height;
    }

    private string GetText()
    {
        var count = Parents.Count;

        if (count == 1)
        {
            var name = Parents.FirstOrDefault()?.Name;

            if (string.IsNullOrEmpty(name))
                return "Select A Parent";

            return $"Please Select {name} To Continue";
        }

        if (count > 1)
            return "Select Any Parent To Continue";

        return "No parents found";
    }

    /// <summary>
    /// Family admins count as parents here. A null family gives an empty list, so the screen shows "No
    /// parents found" instead of failing.
    /// </summary>
    private static List<FamilyMember> ExtractParents(FamilyData? family)
    {
        return family?.Members
            .Where(x => x.Role is FamilyRole.FamilyAdmin or FamilyRole.Parent)
            .ToList() ?? [];
    }

    [RelayCommand]
    public async Task VerifyAndLogout()
    {
        // With no member chosen, the screen is reset and re-prompted instead of sending a request.
        if (Selected == null)
        {
            await UnSelect();
            return;
        }
        UpdateText("Verifying Parent ⚙️");
        
        IsLoading = true;

        var request = _userServiceV2.VerifyParentPasswordAsync(
            new VerifyParentPasswordDTO(Selected.UserId, Password));
        
        VerifyParent result;
        try
        {
            // The catch is needed to reset IsLoading, because LoadingRequest leaves it true when
            // the awaited task throws.
            result = await LoadingRequest(request);
        }
        catch (Exception)
        {
            IsLoading = false;
            UpdateText("Unable to verify the password. Please try again.");
            return;
        }

        if (result.IsPasswordVerified)
        {
            UpdateText("Success");
            await Task.Delay(500); // Artificial delay for UX: let Text remain visible to the user

            IsLoading = false;

            // A false result only changes the message. The method returns the same way in both
            // cases.
            if (await _authService.LogoutAuthorized(Selected.UserId, Password) == false)
            {
                UpdateText("Signed out, but we couldn't reach the server to stop availability monitoring. " +
                           "You may get a \"AlriTra unavailable\" alert for this PC.");
            }

            return;
        }

        // Reached whenever the password was not verified. The status code decides the message
        // shown.
        UpdateUIByHttpsStatusCode(result.StatusCode);
    }

    /// <summary>
    /// IsLoading is set false only after a successful await, so a faulted request leaves it true
    /// unless the caller resets it.
    /// </summary>
    private async Task<T> LoadingRequest<T>(Task<T> request)
        where T : class
    {
        IsLoading = true;
        OnPropertyChanged(nameof(IsLoading));

        T response = await request;

        IsLoading = false;
        OnPropertyChanged(nameof(IsLoading));

        return response;
    }

    private void UpdateUIByHttpsStatusCode(HttpStatusCode statusCode)
    {
        Text = statusCode switch
        {
            HttpStatusCode.OK => "Whoops... Incorrect Password",
            HttpStatusCode.Forbidden => "You are not permitted to unlock this page.",
            _ => "Whoops... Incorrect Password"
        };
    }

    public void ValidatePassword()
    {
        // Only length is checked, with a minimum of six characters. The check runs only when this
        // method is called.
        IsPasswordFormatValid = Password.Length >= 6;
    }
}
