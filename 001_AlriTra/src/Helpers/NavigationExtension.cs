/*
 * Picks the landing page for family management from the current user's membership status and role,
 * then navigates there. The service comes from the argument or, failing that, from the app
 * container; if neither supplies one, the method throws. Child users go to the child overview, and
 * everyone else goes to the parent overview. Navigation is synchronous, so the returned task is
 * already complete.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Family;
using AlriTra.ViewModels;

namespace AlriTra.Helpers;

public static class NavigationExtension
{
    public static Task NavigateToFamilyManagementViewModelAsync(
        this INavigationService navigationService,
        ICurrentUserService? currentUserService = null)
    {
        var resolvedCurrentUserService = currentUserService ?? App.GetService<ICurrentUserService>()
            ?? throw new InvalidOperationException("ICurrentUserService is not registered.");

        var membershipStatus = resolvedCurrentUserService.GetResolvedFamilyMembershipStatus();
        var role = resolvedCurrentUserService.GetFamilyRole();

        // Onboarding is chosen when the user is not a member, or when both status and role are
        // unknown. An unknown status with a known role, such as Parent, goes on to the role
        // checks.
        var shouldRouteToOnboarding = membershipStatus == FamilyMembershipStatus.NotMember
            || (membershipStatus == FamilyMembershipStatus.Unknown && role == FamilyRole.Unknown);

        if (shouldRouteToOnboarding)
        {
            navigationService.NavigateTo(typeof(OnboardingViewModel).FullName!, null, true);
        }
        else if (role == FamilyRole.Child)
        {
            navigationService.NavigateTo(typeof(ChildOverviewViewModel).FullName!, null, true);
        }
        else
        {
            navigationService.NavigateTo(typeof(OverviewViewModel).FullName!, null, true);
        }

        return Task.CompletedTask;
    }
}
