/*
 * Maps each view-model type to the page shown for it, so navigation can look up a page type by the
 * view model's full type name. The constructor registers all pairs, and GetPageType resolves a key
 * or throws ArgumentException for an unknown one. Both registration and lookup lock the
 * dictionary.
 */
using AlriTra.Contracts.Services;
using AlriTra.ViewModels;
using AlriTra.Views;
using CommunityToolkit.Mvvm.ComponentModel;

using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Services
{
    public class PageService : IPageService
    {
        /// <summary>
        /// Keys are view-model FullName strings and values are page types; Configure keeps the
        /// mapping one-to-one.
        /// </summary>
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        public PageService()
        {
            Configure<WelcomeViewModel, WelcomePage>();
            Configure<ProgressViewModel, ProgressPage>();
            Configure<ChildOverviewViewModel, ChildOverviewPage>();
            Configure<SchedulePresetsViewModel, SchedulePresetsPage>();
            Configure<SchedulePresetEditorViewModel, SchedulePresetEditorPage>();
            Configure<UsageSettingsDetailViewModel, UsageSettingsDetailPage>();
            Configure<FamilyManagementViewModel, FamilyManagementPage>();
            // Names need not match: this page is found under the ActiveWindowViewModel key.
            Configure<ActiveWindowViewModel, WatchProcessesPage>();
            Configure<SettingsViewModel, SettingsPage>();
            Configure<LoginViewModel, LoginPage>();
            Configure<RegistrationViewModel, RegistrationPage>();
            Configure<OverviewViewModel, OverviewPage>();
            Configure<ChildSummaryViewModel, ChildSummaryPage>();
            Configure<ChildScheduleViewModel, ChildSchedulePage>();
            Configure<ChildControlsViewModel, ChildControlsPage>();
            Configure<ParentQuestsViewModel,ParentQuestsPage>();
            Configure<ChildQuestBoardViewModel, ChildQuestBoardPage>();
            Configure<ChildRewardsViewModel, ChildRewardsPage>();
            Configure<QuestComposerViewModel, QuestComposerPage>();
            Configure<ChildQuestProgressViewModel, ChildQuestProgressPage>();
            Configure<ExitViewModel, ExitPage>();
            Configure<LogoutViewModel, LogoutPage>();
            Configure<ActivityLogViewModel, ActivityLogPage>();
            Configure<WeeklyUsageViewModel, WeeklyUsagePage>();
            Configure<UsageViewModel, UsagePage>();
            Configure<ForgotPasswordViewModel, ForgotPasswordPage>();
            Configure<NotificationCenterViewModel, NotificationCenterPage>();
            Configure<OnboardingViewModel, OnboardingPage>();
            Configure<ProfileSettingsViewModel, ProfileSettingsPage>();
            Configure<EditMemberProfileViewModel, EditMemberProfilePage>();
            Configure<MyFamiliesViewModel, MyFamiliesPage>();
            Configure<ChildSwitchViewModel, ChildSwitchPage>();
        }
        

        /// <summary>
        /// The key must be a full name such as typeof(WelcomeViewModel).FullName; a short class
        /// name will not be found.
        /// </summary>
        public Type GetPageType(string key)
        {
            Type? pageType;
            lock (_pages)
            {
                if (!_pages.TryGetValue(key, out pageType))
                {
                    throw new ArgumentException($"Page not found: {key}. Did you forget to call PageService.Configure?");
                }
            }

            return pageType;
        }

        /// <summary>
        /// Rejects a second registration of the same view model, and also a page already bound to
        /// another view model, so each page is reachable by exactly one key.
        /// </summary>
        private void Configure<VM, V>()
            where VM : ObservableObject
            where V : Page
        {
            lock (_pages)
            {
                var key = typeof(VM).FullName!;
                if (_pages.ContainsKey(key))
                {
                    throw new ArgumentException($"The key {key} is already configured in PageService");
                }

                var type = typeof(V);
                if (_pages.ContainsValue(type))
                {
                    // Finds the key already holding this page so the error can name it.
                    throw new ArgumentException($"This type is already configured with key {_pages.First(p => p.Value == type).Key}");
                }

                _pages.Add(key, type);
            }
        }
    }
}
