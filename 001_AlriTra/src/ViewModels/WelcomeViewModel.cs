/*
 * Backs the welcome page. Both commands save the "HasSeenWelcome" setting, then go to family
 * management if the user is signed in, or to the login page otherwise. The navigation hooks do
 * nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Helpers;

namespace AlriTra.ViewModels;

public partial class WelcomeViewModel : ObservableObject, INavigationAware
{
 private readonly INavigationService _navigationService;
 private readonly ILocalSettingsService _localSettingsService;
 private readonly IAuthService _authService;

 public WelcomeViewModel(INavigationService navigationService, ILocalSettingsService localSettingsService, IAuthService authService)
 {
 _navigationService = navigationService;
 _localSettingsService = localSettingsService;
 _authService = authService;
 }

 /// <summary>
 /// RelayCommand generates GetStartedCommand for binding. SkipWelcome performs the same steps, so a
 /// change to one path likely belongs in the other.
 /// </summary>
 [RelayCommand]
 private async Task GetStarted()
 {
 // Saved before the authentication check and navigation, so the setting is stored whichever page
 // follows.
 await _localSettingsService.SaveSettingAsync("HasSeenWelcome", true);

 if (_authService.IsAuthenticated())
 {
 await _navigationService.NavigateToFamilyManagementViewModelAsync(null);
 }
 else
 {
 _navigationService.NavigateTo(typeof(LoginViewModel).FullName!, null, true);
 }
 }

 [RelayCommand]
 private async Task SkipWelcome()
 {
 await _localSettingsService.SaveSettingAsync("HasSeenWelcome", true);
 
 if (_authService.IsAuthenticated())
 {
 await _navigationService.NavigateToFamilyManagementViewModelAsync(null);
 }
 else
 {
 _navigationService.NavigateTo(typeof(LoginViewModel).FullName!, null, true);
 }
 }

 public void OnNavigatedTo(object parameter)
 {
 }

 public void OnNavigatedFrom()
 {
 }
}
