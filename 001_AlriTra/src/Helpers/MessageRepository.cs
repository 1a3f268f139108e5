/*
 * Holds the status, progress and error wording for registration, family setup, usage limits,
 * parent unlock and sign-out as constants, so every screen shows the same text.
 */
namespace AlriTra.Helpers;

public static class MessageRepository
{
    public const string RegisteringAccountText = "Registering your account...";
    public const string RegistrationSuccessText = "Registration successful! Logging in to your new account...";
    public const string RegistrationErrorText = "An error occurred during registration or login. Please try again.";
    public const string FillFieldsCorrectlyText = "Please fill in all fields correctly.";
    public const string GetFamilyText = "Getting your family ready...";
    public const string AddMemberText = "Adding a new member to your family";
    public const string FetchUsageLimitsText = "Fetching usage limits...";
    public const string FamilyCreateText = "Creating your new family...";
    public const string FamilyConfirmationText = "Family created successfully!";
    public const string SavingUsageLimitsText = "Saving usage limits...";
    public const string UsageLimitsSavedText = "Usage limits have been saved";
    public const string AddedMemberText = "Family member added successfully!";
    public const string FetchingDailyAndWeeklyUsageText = "Fetching daily and weekly usage...";
    public const string FetchingErrorText = "An error occurred while fetching data. Please try again.";
    public const string CollectProgressDataText = "Collecting progress data...";
    public const string LoggingInText = "Logging in...";
    public const string PasswordIncorrectText = "Whoops... Incorrect Password";
    public const string NotPermittedText = "You are not permitted to unlock this page.";
    public const string SelectParentText = "Select A Parent";
    /// <summary>
    /// The {0} placeholder must be filled with string.Format before display, or the braces show
    /// literally.
    /// </summary>
    public const string SelectSpesificParentText = "Please Select {0} To Continue";
    public const string SelectParentListText = "Select Any Parent To Continue";
    public const string NoParentsFoundText = "No parents found";
    public const string VerifyWithPasswordText = "Unlock With Your Password";
    /// <summary>
    /// The escape sequences append a symbol after the text, and Saving uses the same pair.
    /// </summary>
    public const string VerifyingText = "Verifying Parent \u2699\uFE0F";
    public const string UnlockingText = "Success ✅";
    public const string GetParentsText = "Getting your Parents Ready!";
    /// <summary>
    /// Starts with a space, so it reads correctly only when appended after other text. The five
    /// minutes is fixed wording and is not computed from a timer.
    /// </summary>
    public const string LockTimerStarted = " Will autolock in 5 minutes";
    public const string PageLocked = "This page has been locked";
    public const string ActivityLog = "Loading activity logs...";
    public const string AddMemberFailedText = "Failed to add family member. Please try again.";
    public const string ValidationErrorText = "Please fill in all required fields correctly.";
    /// <summary>
    /// {0} must be filled with string.Format before display.
    /// </summary>
    public const string AddMemberErrorText = "Error adding family member: {0}";
    public const string ProcessingRequestText = "Processing your request...";
    /// <summary>
    /// Callers reference this name as spelled, so renaming it breaks every reference.
    /// </summary>
    public const string Sucess = "Success";
    /// <summary>
    /// Joining string constants with + still yields a compile-time const, and the inner quotes are
    /// escaped.
    /// </summary>
    public const string PresenceDisableFailedText =
        "Signed out, but we couldn't reach the server to stop availability monitoring. " +
        "You may get a \"AlriTra unavailable\" alert for this PC.";
    public const string Saving = "Saving... \u2699\uFE0F";
}
