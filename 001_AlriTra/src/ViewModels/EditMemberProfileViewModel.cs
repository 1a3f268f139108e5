/*
 * Lets the user edit a family member's name, email, role and profile picture. OnNavigatedTo takes
 * EditMemberProfileArgs, stores the family id and calls LoadMember, which fills the display
 * fields, edit fields and permission flags. UploadPicture only keeps the chosen image in memory as
 * bytes and a preview. SaveProfile later sends name and email, then role, then picture, as
 * separate service calls, and goes back on success. RemovePicture calls the service at once.
 * AvatarImageSource shows the unsaved preview before the stored picture, so code changing either
 * raises its notification by hand.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Messages;
using AlriTra.Models;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinRT.Interop;

namespace AlriTra.ViewModels;

public partial class EditMemberProfileViewModel : ObservableRecipient, INavigationAware
{
    private const string DefaultProfilePictureFileName = "profile.jpg";
    /// <summary>
    /// 5 × 1024 × 1024 bytes. UploadPicture checks the file size against this before reading any
    /// bytes.
    /// </summary>
    private const long MaxFileSizeBytes = 5242880L;

    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly ICurrentUserService _currentUserService;
    private readonly INavigationService _navigationService;

    [ObservableProperty]
    private byte[] _selectedImageBytes;

    [ObservableProperty]
    private BitmapImage _selectedImageSource;

    [ObservableProperty]
    private bool _canEditEmail;

    [ObservableProperty]
    private FamilyRole _selectedRole;

    [ObservableProperty]
    private bool _canEditRole;

    /// <summary>
    /// Role as loaded. SaveProfile sends a role update only when SelectedRole differs from it, and
    /// then stores the new role, so saving again does not resend it.
    /// </summary>
    private FamilyRole _originalRole;

    [ObservableProperty]
    private bool _isSaving;

    /// <summary>
    /// Built from ProfilePictureUrl by RefreshPersistedImage. It stays null when the URL is blank
    /// or cannot be parsed as a Uri.
    /// </summary>
    private BitmapImage _persistedImageSource;

    /// <summary>
    /// A computed property with no generated change notification, so LoadMember, SaveProfile,
    /// RemovePicture and UploadPicture call OnPropertyChanged for it after changing either source.
    /// </summary>
    public BitmapImage AvatarImageSource => SelectedImageSource ?? _persistedImageSource;

    private string _familyId = string.Empty;
    private string _memberUserId = string.Empty;
    /// <summary>
    /// File name sent with the upload. It goes back to the default after a load, a successful
    /// upload or a removal.
    /// </summary>
    private string _selectedImageFileName = DefaultProfilePictureFileName;

    [ObservableProperty]
    private string _userName = string.Empty;

    [ObservableProperty]
    private string _email = string.Empty;

    [ObservableProperty]
    private string _initials = string.Empty;

    [ObservableProperty]
    private string _profilePictureUrl = string.Empty;

    [ObservableProperty]
    private string _editName = string.Empty;

    [ObservableProperty]
    private string _editEmail = string.Empty;

    public IReadOnlyList<FamilyRole> AvailableRoles { get; } = new[] { FamilyRole.Parent, FamilyRole.Child };

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private string _successMessage = string.Empty;

    public EditMemberProfileViewModel(IFamilyServiceV2 familyServiceV2, ICurrentUserService currentUserService, INavigationService navigationService)
    {
        _familyServiceV2 = familyServiceV2;
        _currentUserService = currentUserService;
        _navigationService = navigationService;
    }

    /// <summary>
    /// Returns void to match the interface. With a parameter of the wrong type, the family and
    /// member ids stay empty, so SaveProfile and RemovePicture stop at their missing-information
    /// checks.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        if (parameter is not EditMemberProfileArgs args)
        {
            ErrorMessage = "Unable to load member profile.";
            return;
        }

        _familyId = args.FamilyId;
        LoadMember(args.Member);
        await Task.CompletedTask;
    }

    public void OnNavigatedFrom()
    {
    }

    /// <summary>
    /// Besides showing the member, this drops any picture picked but not saved, so each load starts
    /// with no pending changes.
    /// </summary>
    internal void LoadMember(FamilyMember member)
    {
        _memberUserId = member.UserId;
        // Removes the " (me)" marker from the display name, so "X (me)" becomes "X" in both
        // UserName and EditName.
        UserName = member.Name?.Replace(" (me)", string.Empty) ?? string.Empty;
        Email = member.Email ?? string.Empty;
        Initials = ProfileSettingsViewModel.ComputeInitials(UserName);
        EditName = UserName;
        EditEmail = Email;
        // Only children can have their email changed; for parents and family admins the email field
        // is read-only and never sent.
        CanEditEmail = member.Role == FamilyRole.Child;
        ProfilePictureUrl = member.ProfilePictureUrl ?? string.Empty;
        _originalRole = member.Role;
        // A FamilyAdmin is shown as Parent because AvailableRoles has no FamilyAdmin entry.
        // CanEditRole is false for family admins, so this shown value is never sent.
        SelectedRole = member.Role == FamilyRole.FamilyAdmin ? FamilyRole.Parent : member.Role;
        // Nobody may change a family admin's role or their own role. The member being edited is compared
        // with the signed-in user id.
        CanEditRole = member.Role != FamilyRole.FamilyAdmin && member.UserId != _currentUserService.GetUserId();
        SelectedImageBytes = null;
        SelectedImageSource = null;
        _selectedImageFileName = DefaultProfilePictureFileName;
        RefreshPersistedImage();
        OnPropertyChanged(nameof(AvatarImageSource));
    }

    /// <summary>
    /// new Uri throws for a malformed or relative string. The catch turns that into a null image,
    /// and the avatar then falls back to nothing.
    /// </summary>
    private void RefreshPersistedImage()
    {
        if (!string.IsNullOrWhiteSpace(ProfilePictureUrl))
        {
            try
            {
                _persistedImageSource = new BitmapImage(new Uri(ProfilePictureUrl));
            }
            catch
            {
                _persistedImageSource = null;
            }
        }
        else
        {
            _persistedImageSource = null;
        }
    }

    /// <summary>
    /// Runs only while CanSave is true. If a later call fails, the earlier updates are already
    /// stored on the server. The catch then shows a general error and stays on the page.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveProfile()
    {
        if (string.IsNullOrWhiteSpace(_familyId) || string.IsNullOrWhiteSpace(_memberUserId))
        {
            ErrorMessage = "Member information is missing.";
            return;
        }

        IsSaving = true;
        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        try
        {
            var profile = new UpdateMemberProfileDTO
            {
                Name = string.IsNullOrWhiteSpace(EditName) ? null : EditName.Trim(),
                Email = CanEditEmail && !string.IsNullOrWhiteSpace(EditEmail) ? EditEmail.Trim() : null
            };

            // Reads as false whenever role editing is not allowed, so the Parent shown for an
            // admin never counts as a change.
            var roleChanged = CanEditRole && SelectedRole != _originalRole;

            // Nothing would be sent: name and email are blank, no picture is pending and the role
            // is unchanged.
            if (profile.Name == null && profile.Email == null && SelectedImageBytes == null && !roleChanged)
            {
                ErrorMessage = "No changes to save.";
                return;
            }

            if (profile.Name != null || profile.Email != null)
            {
                await _familyServiceV2.UpdateMemberProfileAsync(_familyId, _memberUserId, profile);
                // Name is null when only the email changed, so the old UserName is kept. EditName
                // and Initials are then rebuilt from it.
                UserName = profile.Name ?? UserName;
                if (profile.Email != null)
                {
                    Email = profile.Email;
                    EditEmail = profile.Email;
                }

                EditName = UserName;
                Initials = ProfileSettingsViewModel.ComputeInitials(UserName);

                // When users edit their own profile, the cached user name is updated and
                // ProfileUpdatedMessage is sent so other views can show the new name.
                if (_memberUserId == _currentUserService.GetUserId())
                {
                    _currentUserService.UpdateUserName(UserName);
                    WeakReferenceMessenger.Default.Send(new ProfileUpdatedMessage(UserName));
                }
            }

            if (roleChanged)
            {
                await _familyServiceV2.UpdateMemberRoleAsync(_familyId, _memberUserId, new UpdateMemberRoleDTO { NewRole = SelectedRole.ToString() });
                _originalRole = SelectedRole;
            }

            if (SelectedImageBytes != null)
            {
                var result = await _familyServiceV2.UploadMemberPictureAsync(_familyId, _memberUserId, SelectedImageBytes, _selectedImageFileName);
                // A failed upload returns early, so there is no success message or navigation. The
                // finally block still clears IsSaving.
                if (!result.Success)
                {
                    ErrorMessage = result.ErrorMessage ?? "Failed to upload profile picture.";
                    return;
                }

                // The server's URL replaces the local preview. Clearing SelectedImageSource lets
                // AvatarImageSource fall back to the image rebuilt from this URL.
                ProfilePictureUrl = result.PictureUrl ?? string.Empty;
                SelectedImageBytes = null;
                SelectedImageSource = null;
                _selectedImageFileName = DefaultProfilePictureFileName;
                RefreshPersistedImage();
                OnPropertyChanged(nameof(AvatarImageSource));
            }

            SuccessMessage = "Member profile updated successfully.";
            GoBack();
        }
        catch (Exception)
        {
            ErrorMessage = "Failed to save member profile. Please try again.";
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Stops a second save from starting while one is running.
    /// </summary>
    private bool CanSave() => !IsSaving;

    partial void OnIsSavingChanged(bool value)
    {
        // The generated hook that runs when IsSaving changes. It makes the command check CanSave
        // again.
        SaveProfileCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    private void GoBack()
    {
        // When there is no earlier page to go back to, it goes to FamilyManagementViewModel's page
        // instead.
        if (!_navigationService.GoBack())
        {
            _navigationService.NavigateTo(typeof(FamilyManagementViewModel).FullName, null, false);
        }
    }

    [RelayCommand]
    private async Task RemovePicture()
    {
        if (string.IsNullOrWhiteSpace(_familyId) || string.IsNullOrWhiteSpace(_memberUserId))
        {
            return;
        }

        ErrorMessage = string.Empty;

        try
        {
            await _familyServiceV2.RemoveMemberPictureAsync(_familyId, _memberUserId);
            ProfilePictureUrl = string.Empty;
            SelectedImageBytes = null;
            SelectedImageSource = null;
            _selectedImageFileName = DefaultProfilePictureFileName;
            _persistedImageSource = null;
            OnPropertyChanged(nameof(AvatarImageSource));
            SuccessMessage = "Profile picture removed.";
        }
        catch (Exception)
        {
            ErrorMessage = "Failed to remove profile picture. Please try again.";
        }
    }

    [RelayCommand]
    private async Task UploadPicture()
    {
        ErrorMessage = string.Empty;

        try
        {
            var picker = new FileOpenPicker
            {
                FileTypeFilter = { ".jpg", ".jpeg", ".png" }
            };
            // A WinUI desktop picker must be linked to the window handle before it is shown.
            var hwnd = WindowNative.GetWindowHandle(App.MainWindow);
            InitializeWithWindow.Initialize(picker, hwnd);

            var file = await picker.PickSingleFileAsync();
            // A cancelled picker returns null, and nothing changes.
            if (file == null)
            {
                return;
            }

            var properties = await file.GetBasicPropertiesAsync();
            if ((long)properties.Size > MaxFileSizeBytes)
            {
                ErrorMessage = "File must be 5MB or smaller.";
                return;
            }

            var extension = file.FileType.ToLowerInvariant();
            // Checks the extension again, case-insensitively, since the picker filter alone is not
            // relied on.
            if (extension != ".jpg" && extension != ".jpeg" && extension != ".png")
            {
                ErrorMessage = "Only JPG and PNG files are allowed.";
                return;
            }

            using var stream = await file.OpenReadAsync();
            using var reader = new DataReader(stream);
            // Loads the whole file in one call. The size is at most 5 MB here, so the cast to uint
            // cannot overflow.
            await reader.LoadAsync((uint)properties.Size);
            var bytes = new byte[properties.Size];
            reader.ReadBytes(bytes);
            SelectedImageBytes = bytes;
            _selectedImageFileName = string.IsNullOrWhiteSpace(file.Name) ? DefaultProfilePictureFileName : file.Name;

            var bitmap = new BitmapImage();
            // The preview opens a fresh stream, so it reads from the start of the file and not
            // from the end of the stream the reader used.
            using var displayStream = await file.OpenReadAsync();
            await bitmap.SetSourceAsync(displayStream);
            SelectedImageSource = bitmap;
            OnPropertyChanged(nameof(AvatarImageSource));
        }
        catch (Exception)
        {
            ErrorMessage = "Failed to select image. Please try again.";
        }
    }
}
