/*
 * Backs a profile settings page. On navigation it fetches the signed-in user's profile and fills
 * the display fields and their editable copies, then derives initials and an avatar image from
 * them. Saving sends the edited name and email and refreshes the display fields from the reply. It
 * then updates the current-user service, broadcasts a ProfileUpdatedMessage, and uploads any
 * picture picked earlier. Picking a picture only stages its bytes, file name and a preview, and
 * nothing is sent until save. Failures become user-facing messages instead of exceptions.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.ViewModels;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO.V2.User;
using AlriTra.Messages;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml;
using WinRT.Interop;
using Windows.Storage.Pickers;

namespace AlriTra.ViewModels;

public partial class ProfileSettingsViewModel : ObservableRecipient, INavigationAware
{
    /// <summary>
    /// Upload name used when a picked file has no name. It is also restored after a successful
    /// upload or a removal.
    /// </summary>
    private const string DefaultProfilePictureFileName = "profile.jpg";
    private readonly IUserServiceV2 _userServiceV2;
    private readonly ICurrentUserService _currentUserService;
    private readonly IAuthService _authService;

    // Profile picture
    [ObservableProperty] private byte[]? _selectedImageBytes;
    /// <summary>
    /// Preview of the staged picture. It is null when nothing is staged.
    /// </summary>
    [ObservableProperty] private BitmapImage? _selectedImageSource;
    /// <summary>
    /// Image built from the stored picture URL. As a plain field, changing it raises no
    /// notification by itself.
    /// </summary>
    private BitmapImage? _persistedImageSource;

    /// <summary>
    /// Prefers the staged preview over the stored image. It is computed from both, so setting
    /// either one does not notify it, and each change is followed by an explicit OnPropertyChanged
    /// for it.
    /// </summary>
    public BitmapImage? AvatarImageSource => SelectedImageSource ?? _persistedImageSource;
    private string _selectedImageFileName = DefaultProfilePictureFileName;
    /// <summary>
    /// Compared with the file size before any bytes are read. 5 * 1024 * 1024 gives 5,242,880
    /// bytes.
    /// </summary>
    private const long MaxFileSizeBytes = 5 * 1024 * 1024; // 5MB

    // Identity fields
    [ObservableProperty] private string _userName = string.Empty;
    [ObservableProperty] private string _email = string.Empty;
    [ObservableProperty] private string _initials = string.Empty;
    [ObservableProperty] private string _profilePictureUrl = string.Empty;

    // Edit fields
    [ObservableProperty] private string _editName = string.Empty;
    [ObservableProperty] private string _editEmail = string.Empty;

    // Status
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveProfileCommand))]
    private bool _isSaving;
    [ObservableProperty] private string _errorMessage = string.Empty;
    [ObservableProperty] private string _successMessage = string.Empty;
    [ObservableProperty] private string _passwordMessage = string.Empty;

    public ProfileSettingsViewModel(IUserServiceV2 userServiceV2, ICurrentUserService currentUserService, IAuthService authService)
    {
        _userServiceV2 = userServiceV2;
        _currentUserService = currentUserService;
        _authService = authService;
    }

    /// <summary>
    /// LoadProfileAsync catches its own exceptions, so failures during load surface as ErrorMessage
    /// rather than escaping this async void method.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        await LoadProfileAsync();
    }

    public void OnNavigatedFrom()
    {
    }

    private async Task LoadProfileAsync()
    {
        try
        {
            var profile = await _userServiceV2.GetProfileAsync();
            // A null profile returns without any message and leaves every field as it was.
            if (profile is null)
            {
                return;
            }

            UserName = profile.UserName ?? string.Empty;
            Email = profile.Email ?? string.Empty;
            Initials = ComputeInitials(UserName);
            EditName = UserName;
            EditEmail = Email;
            ProfilePictureUrl = profile.ProfilePictureUrl ?? string.Empty;

            // A blank URL, or one that Uri or BitmapImage rejects, clears the stored image instead
            // of failing the whole load.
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

            OnPropertyChanged(nameof(AvatarImageSource));
        }
        catch (Exception)
        {
            ErrorMessage = "Failed to load profile. Please try again.";
        }
    }

    /// <summary>
    /// Builds up to two uppercase letters from a name split on spaces. One word gives its first two
    /// letters, so "sky" gives "SK" and "x" gives "X". Two or more words give the first letter of
    /// each of the first two, so "red  fox cub" gives "RF", since empty entries are dropped. Blank
    /// input gives an empty string.
    /// </summary>
    internal static string ComputeInitials(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return string.Empty;
        }

        var parts = name.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (parts.Length == 1)
        {
            return parts[0].Length >= 2 ? parts[0][..2].ToUpperInvariant() : parts[0].ToUpperInvariant();
        }

        return $"{char.ToUpperInvariant(parts[0][0])}{char.ToUpperInvariant(parts[1][0])}";
    }

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task SaveProfile()
    {
        // Both messages are cleared first so only this run's outcome shows. Setting IsSaving also
        // disables the command.
        IsSaving = true;
        ErrorMessage = string.Empty;
        SuccessMessage = string.Empty;

        try
        {
            // The third argument is null because the picture is sent separately below.
            var request = new UpdateDetailsDTO(
                EditEmail,
                EditName,
                null);

            var result = await _userServiceV2.UpdateProfileAsync(request);

            // A null result skips the refresh and notifications, but the picture upload below
            // still runs.
            if (result is not null)
            {
                UserName = result.UserName ?? string.Empty;
                Email = result.Email ?? string.Empty;
                Initials = ComputeInitials(UserName);
                EditName = UserName;
                EditEmail = Email;

                // Both service calls finish before the message is sent.
                _currentUserService.UpdateUserName(UserName);
                _authService.RepairVaultLookupFromBearerToken();

                // Notify other ViewModels that the profile has been updated
                WeakReferenceMessenger.Default.Send(new ProfileUpdatedMessage(UserName));
            }

            // Upload picture if selected
            if (SelectedImageBytes is not null)
            {
                // Only a picture staged by UploadPicture is sent. Its bytes and file name are
                // passed as picked.
                var uploadResult = await _userServiceV2.UploadProfilePictureAsync(SelectedImageBytes, _selectedImageFileName);
                // On success the staged bytes, preview and name are cleared so the next save does
                // not send them again. A blank returned URL leaves the previous stored image in
                // place.
                if (uploadResult.Success)
                {
                    ProfilePictureUrl = uploadResult.PictureUrl ?? string.Empty;
                    SelectedImageBytes = null;
                    SelectedImageSource = null;
                    _selectedImageFileName = DefaultProfilePictureFileName;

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
                    OnPropertyChanged(nameof(AvatarImageSource));
                }
                else
                {
                    // Returns before SuccessMessage is set. The profile fields may already have
                    // been updated, and finally still clears IsSaving.
                    ErrorMessage = uploadResult.ErrorMessage ?? "Failed to upload profile picture.";
                    return;
                }
            }

            SuccessMessage = "Profile updated successfully.";
        }
        catch (Exception)
        {
            ErrorMessage = "Failed to save profile. Please try again.";
        }
        finally
        {
            IsSaving = false;
        }
    }

    /// <summary>
    /// Save is enabled only while no save is running. The IsSaving attribute re-queries this each
    /// time the flag changes.
    /// </summary>
    private bool CanSave() => !IsSaving;

    [RelayCommand]
    private async Task ResetPassword()
    {
        // The message is set again only if creating the URI or launching it throws.
        PasswordMessage = string.Empty;

        try
        {
            var uri = new Uri("https://accounts.example/Identity/Account/ForgotPassword");
            await Windows.System.Launcher.LaunchUriAsync(uri);
        }
        catch (Exception)
        {
            PasswordMessage = "Failed to open password reset page. Please visit accounts.example to reset your password.";
        }
    }

    [RelayCommand]
    private async Task RemovePicture()
    {
        ErrorMessage = string.Empty;

        try
        {
            // Local state is cleared only after the service call returns. If it throws, the staged
            // picture and the stored image stay as they were.
            await _userServiceV2.RemovePictureAsync();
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
            // The picker must be initialized with the main window's handle before
            // PickSingleFileAsync is called.
            var hWnd = WinRT.Interop.WindowNative.GetWindowHandle(App.MainWindow);
            var filePicker = new Windows.Storage.Pickers.FileOpenPicker();
            filePicker.FileTypeFilter.Add(".jpg");
            filePicker.FileTypeFilter.Add(".jpeg");
            filePicker.FileTypeFilter.Add(".png");
            WinRT.Interop.InitializeWithWindow.Initialize(filePicker, hWnd);

            var file = await filePicker.PickSingleFileAsync();
            // Cancelling the picker gives null and leaves everything unchanged.
            if (file is not null)
            {
                var properties = await file.GetBasicPropertiesAsync();
                // Size is checked before the extension, so an oversized file of any type reports
                // the size error.
                if ((long)properties.Size > MaxFileSizeBytes)
                {
                    ErrorMessage = "File must be 5MB or smaller.";
                    return;
                }

                var fileExtension = file.FileType.ToLowerInvariant();
                // Repeats the picker filter on the lower-cased extension, so ".JPG" is accepted.
                if (fileExtension != ".jpg" && fileExtension != ".jpeg" && fileExtension != ".png")
                {
                    ErrorMessage = "Only JPG and PNG files are allowed.";
                    return;
                }

                using var dataReader = new Windows.Storage.Streams.DataReader(
                    await file.OpenReadAsync());
                // The whole file is loaded in one call. The size is at most 5 MB here, well within
                // the uint range of the cast.
                await dataReader.LoadAsync((uint)properties.Size);
                var bytes = new byte[properties.Size];
                dataReader.ReadBytes(bytes);

                SelectedImageBytes = bytes;
                _selectedImageFileName = string.IsNullOrWhiteSpace(file.Name)
                    ? DefaultProfilePictureFileName
                    : file.Name;

                // A separate read stream feeds the preview, while the bytes above are kept for
                // upload at save time.
                var image = new BitmapImage();
                using var stream = await file.OpenReadAsync();
                await image.SetSourceAsync(stream);
                SelectedImageSource = image;
                // The staged preview now takes priority over the stored image in
                // AvatarImageSource.
                OnPropertyChanged(nameof(AvatarImageSource));
            }
        }
        catch (Exception)
        {
            ErrorMessage = "Failed to select image. Please try again.";
        }
    }
}
