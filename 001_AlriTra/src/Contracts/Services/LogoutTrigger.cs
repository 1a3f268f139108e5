/*
 * Reasons a logout starts: user, parent, API rejection, startup, navigation.
 */
namespace AlriTra.Contracts.Services;

public enum LogoutTrigger
{
    UserRequested,
    ParentAuthorized,
    ApiUnauthorized,
    StartupNotAuthenticated,
    StartupUnauthorized,
    ShellNavigatedToLogin,
}
