using AlriTra.Core.Services.DTO.V2.Settings;
using RuleCreateDTO = AlriTra.SharedContracts.Services.DTO.V2.Settings.RuleCreateDTO;
using RuleUpdateDTO = AlriTra.SharedContracts.DTOs.V2.Settings.RuleUpdateDTO;

namespace AlriTra.Core.Contracts.Services.V2
{
    /// <summary>
    /// Most methods take an optional family id; usage-limit and time-range checks require one. When
    /// the id is null, the family the call falls back to is decided by the implementation.
    /// </summary>
    public interface ISettingsServiceV2
    {
        /// <summary>
        /// Retrieves the list of house rules.
        /// </summary>
        /// <returns>List of HouseRuleDTO objects.</returns>
        Task<List<HouseRuleDTO>> GetHouseRulesAsync(string? familyId = null);

        /// <summary>
        /// Retrieves a fresh list of house rules.
        /// </summary>
        Task<List<HouseRuleDTO>> GetHouseRulesFreshAsync(string? familyId = null);

        /// <summary>
        /// Adds a new house rule.
        /// </summary>
        /// <param name="rule">The rule to add.</param>
        /// <returns>The added rule.</returns>
        Task<HouseRuleDTO> AddHouseRuleAsync(RuleCreateDTO rule, string? familyId = null);

        /// <summary>
        /// Updates an existing house rule.
        /// </summary>
        /// <param name="ruleId">The ID of the rule to update.</param>
        /// <param name="rule">The updated rule information.</param>
        /// <returns>The updated rule.</returns>
        Task<HouseRuleDTO> UpdateHouseRuleAsync(string ruleId, RuleUpdateDTO rule, string? familyId = null);

        /// <summary>
        /// Deletes a house rule.
        /// </summary>
        /// <param name="ruleId">The ID of the rule to delete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task DeleteHouseRuleAsync(string ruleId, string? familyId = null);

        /// <summary>
        /// Toggles the enabled state of a house rule.
        /// </summary>
        /// <param name="ruleId">The ID of the rule to toggle.</param>
        /// <param name="isEnabled">Whether to enable or disable the rule.</param>
        /// <returns>The updated rule.</returns>
        Task<HouseRuleDTO> ToggleHouseRuleAsync(string ruleId, bool isEnabled, string? familyId = null);

        /// <summary>
        /// Gets the usage limits for a user.
        /// </summary>
        /// <param name="userId">The user's unique identifier.</param>
        /// <returns>UsageLimitsDTO containing the user's limits.</returns>
        Task<UsageLimitsDTO> GetUsageLimitsAsync(string userId, string familyId);

        /// <summary>
        /// Updates the usage limits for a user.
        /// </summary>
        /// <param name="userId">The user's unique identifier.</param>
        /// <param name="limits">The updated limits.</param>
        /// <returns>The updated UsageLimitsDTO.</returns>
        Task<UsageLimitsDTO> UpdateUsageLimitsAsync(string userId, string familyId, UsageLimitsDTO limits);

        /// <summary>
        /// Checks if current time is within allowed time range for the user.
        /// </summary>
        /// <param name="userId">The user's unique identifier.</param>
        /// <param name="limitType">Whether to check screen time or game time limits.</param>
        /// <returns>True if current time is within allowed range.</returns>
        Task<bool> IsWithinAllowedTimeRangeAsync(string userId, string familyId, string limitType);

        /// <summary>
        /// Gets the remaining time for the user's current session.
        /// </summary>
        /// <param name="userId">The user's unique identifier.</param>
        /// <param name="limitType">Whether to check screen time or game time remaining.</param>
        /// <returns>TimeSpan representing remaining time.</returns>
        Task<TimeSpan> GetRemainingTimeAsync(string userId, string familyId, string limitType);

        /// <summary>
        /// Gets the break timer settings for the current user.
        /// </summary>
        Task<UpdateBreakTimerSettingsDTO> GetBreakTimerSettingsAsync(string? familyId = null);

        /// <summary>
        /// Updates the break timer settings for the current user.
        /// </summary>
        Task<UpdateBreakTimerSettingsDTO> UpdateBreakTimerSettingsAsync(UpdateBreakTimerSettingsDTO settings, string? familyId = null);

        /// <summary>
        /// Gets the notification preferences for the current user.
        /// </summary>
        Task<UpdateNotificationPreferenceDTO> GetNotificationPreferencesAsync(string? familyId = null);

        /// <summary>
        /// Updates the notification preferences for the current user.
        /// </summary>
        Task<UpdateNotificationPreferenceDTO> UpdateNotificationPreferencesAsync(UpdateNotificationPreferenceDTO preferences, string? familyId = null);

        /// <summary>
        /// Gets the application restrictions settings for the current user.
        /// </summary>
        Task<UpdateApplicationRestrictionsDTO> GetApplicationRestrictionsAsync(string? familyId = null);

        /// <summary>
        /// Updates the application restrictions settings for the current user.
        /// </summary>
        Task<UpdateApplicationRestrictionsDTO> UpdateApplicationRestrictionsAsync(UpdateApplicationRestrictionsDTO restrictions, string? familyId = null);

        /// <summary>
        /// Validates a user action before performing it.
        /// </summary>
        /// <param name="action">The action to validate.</param>
        /// <returns>True if the action is allowed, false otherwise.</returns>
        Task<bool> ValidateUserActionAsync(ValidateUserActionDTO action, string? familyId = null);

        /// <summary>
        /// Retrieves the family-level time zone.
        /// </summary>
        Task<FamilyTimeZoneDTO> GetFamilyTimeZoneAsync(string? familyId = null);

        /// <summary>
        /// Updates the family-level time zone.
        /// </summary>
        Task<FamilyTimeZoneDTO> UpdateFamilyTimeZoneAsync(UpdateFamilyTimeZoneDTO timeZone, string? familyId = null);

        /// <summary>
        /// Adds a new scheduled interruption house rule.
        /// </summary>
        Task<HouseRuleDTO> AddScheduledInterruptionRuleAsync(ScheduledInterruptionRuleCreateDTO rule, string? familyId = null);

        /// <summary>
        /// Updates an existing scheduled interruption house rule.
        /// </summary>
        Task<HouseRuleDTO> UpdateScheduledInterruptionRuleAsync(string ruleId, ScheduledInterruptionRuleUpdateDTO rule, string? familyId = null);
    }
}
