/*
 * Pushes property-change notifications from a ChildScheduleViewModel into the page's binding
 * object, so the bound controls receive new values. PropertyChanged_ViewModel first gets the
 * binding object through TryGetBindingObject and does nothing when none is returned. If the event
 * names no property, it re-reads all 88 listed properties from the sender and hands each one to
 * its Update_ method. If the event names a property, it updates only that one and ignores any name
 * it does not list. Every Update_ call carries DATA_CHANGED, and CompleteUpdate is called once,
 * with the same flag, after the updates for that event.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using Windows.Foundation;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using WinRT;
using System.Runtime.CompilerServices;

#pragma warning disable 169        // The field '...' is never used
#pragma warning disable 219        // The variable '...' is assigned but its value is never used
#pragma warning disable 414        // The field '...' is assigned but its value is never used
#pragma warning disable 649        // Unassigned field, will always be null
#pragma warning disable 8305       // Type is for evaluation purposes only and is subject to change or removal in future updates.

namespace AlriTra.Views
{
    /// <summary>
    /// ChildSchedulePage
    /// </summary>
    public sealed partial class ChildSchedulePage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class ChildSchedulePage_obj1_Bindings :
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IChildSchedulePage_Bindings
        {
            private partial class ChildSchedulePage_obj1_BindingsTracking
            {
                /// <summary>
                /// Handles one PropertyChanged notification from the ViewModel. Values are read
                /// from sender rather than from any stored reference, so the object that raised the
                /// event supplies them. e must not be null, because e.PropertyName is read as soon
                /// as a binding object exists. When several properties change, the ViewModel must
                /// raise several events, and each event ends with its own CompleteUpdate.
                /// </summary>
                public void PropertyChanged_ViewModel(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    // When this returns null, the whole body is skipped, CompleteUpdate included.
                    // A notification that arrives while no binding object is available reads no
                    // property and changes nothing.
                    global::AlriTra.Views.ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = this.TryGetBindingObject();
                    if (bindings != null)
                    {
                        // The name is read once and used both for the refresh-all test and for the
                        // switch, so the two paths judge the same value.
                        string propName = e.PropertyName;
                        // The as cast yields null instead of throwing when sender is some other
                        // type, and it succeeds for types derived from ChildScheduleViewModel. A
                        // null result means no getter is read and no Update_ call runs, but
                        // CompleteUpdate at the end still runs.
                        global::AlriTra.ViewModels.ChildScheduleViewModel CastedSender = sender as global::AlriTra.ViewModels.ChildScheduleViewModel;
                        // By the INotifyPropertyChanged convention, a null or empty PropertyName
                        // means any property may have changed, so this branch refreshes them all.
                        // Example: new PropertyChangedEventArgs(null) or new
                        // PropertyChangedEventArgs(string.Empty) leads to 88 getter reads and 88
                        // Update_ calls, where a named property costs one of each.
                        if (string.IsNullOrEmpty(propName))
                        {
                            // One type check guards the whole refresh, so a sender of another type
                            // skips all 88 reads at once.
                            if (CastedSender != null)
                            {
                                // Getters are read in this fixed order, each exactly once per full
                                // refresh. Nothing here catches exceptions, so a getter or Update_
                                // call that throws stops the remaining updates and also skips
                                // CompleteUpdate for this event.
                                bindings.Update_ViewModel_IsLoading(CastedSender.IsLoading, DATA_CHANGED);
                                bindings.Update_ViewModel_IsScheduleToastVisible(CastedSender.IsScheduleToastVisible, DATA_CHANGED);
                                // The toast title and detail are pushed one after the other.
                                // Outside a full refresh, only the name raised is refreshed, so a
                                // ViewModel that changes title and detail together must raise both
                                // names.
                                bindings.Update_ViewModel_ScheduleToastTitle(CastedSender.ScheduleToastTitle, DATA_CHANGED);
                                bindings.Update_ViewModel_ScheduleToastDetail(CastedSender.ScheduleToastDetail, DATA_CHANGED);
                                bindings.Update_ViewModel_HasScheduleToastDetail(CastedSender.HasScheduleToastDetail, DATA_CHANGED);
                                // ShowUnconfiguredTimeZoneNudge is read on its own, apart from
                                // HasFamilyTimeZone and HasDetectedTimeZone further down. This
                                // handler keeps no link between them; any dependency lies in the
                                // ViewModel getters.
                                bindings.Update_ViewModel_ShowUnconfiguredTimeZoneNudge(CastedSender.ShowUnconfiguredTimeZoneNudge, DATA_CHANGED);
                                bindings.Update_ViewModel_ShowScheduleActions(CastedSender.ShowScheduleActions, DATA_CHANGED);
                                // HasError here and ErrorMessage much further down are sent
                                // separately. A full refresh sends both, while a named event
                                // refreshes only the one it names.
                                bindings.Update_ViewModel_HasError(CastedSender.HasError, DATA_CHANGED);
                                bindings.Update_ViewModel_IsChildMode(CastedSender.IsChildMode, DATA_CHANGED);
                                bindings.Update_ViewModel_HasTimeBankSummaryError(CastedSender.HasTimeBankSummaryError, DATA_CHANGED);
                                bindings.Update_ViewModel_IsBreakReminderEditorVisible(CastedSender.IsBreakReminderEditorVisible, DATA_CHANGED);
                                // HasNoScheduledBreaks and the later HasScheduledBreaks are two
                                // properties with two Update_ calls. Neither is derived from the
                                // other here, so outside a full refresh the ViewModel must raise
                                // both names for both bindings to change.
                                bindings.Update_ViewModel_HasNoScheduledBreaks(CastedSender.HasNoScheduledBreaks, DATA_CHANGED);
                                // The getter's return value is passed on unchanged, null included.
                                // This handler reacts only to an event naming ScheduledBreakRows
                                // or to a full refresh. Changes made inside the returned object do
                                // not reach this method.
                                bindings.Update_ViewModel_ScheduledBreakRows(CastedSender.ScheduledBreakRows, DATA_CHANGED);
                                bindings.Update_ViewModel_HasBreakRemindersError(CastedSender.HasBreakRemindersError, DATA_CHANGED);
                                // Each options property is pushed just before its matching minutes
                                // value: DurationMinuteOptions before BreakDurationMinutes,
                                // BreakStartAfterOptions before BreakStartAfterMinutes, and
                                // FrequencyMinuteOptions before BreakFrequencyMinutes. A named
                                // event for the value alone does not re-send its options.
                                bindings.Update_ViewModel_DurationMinuteOptions(CastedSender.DurationMinuteOptions, DATA_CHANGED);
                                bindings.Update_ViewModel_BreakDurationMinutes(CastedSender.BreakDurationMinutes, DATA_CHANGED);
                                // Reordering lines inside this block changes only the order of the
                                // Update_ calls within one refresh. All of them still come before
                                // the single CompleteUpdate.
                                bindings.Update_ViewModel_BreakRemindersEnabled(CastedSender.BreakRemindersEnabled, DATA_CHANGED);
                                bindings.Update_ViewModel_BreakStartAfterOptions(CastedSender.BreakStartAfterOptions, DATA_CHANGED);
                                bindings.Update_ViewModel_BreakStartAfterMinutes(CastedSender.BreakStartAfterMinutes, DATA_CHANGED);
                                bindings.Update_ViewModel_FrequencyMinuteOptions(CastedSender.FrequencyMinuteOptions, DATA_CHANGED);
                                bindings.Update_ViewModel_BreakFrequencyMinutes(CastedSender.BreakFrequencyMinutes, DATA_CHANGED);
                                // Days, like WeekLanes two lines down, is handed over as whatever
                                // object the getter returns. A newly returned object reaches the
                                // binding only when an event names Days or asks for a full
                                // refresh.
                                bindings.Update_ViewModel_Days(CastedSender.Days, DATA_CHANGED);
                                bindings.Update_ViewModel_WeeklyCeilingFooterText(CastedSender.WeeklyCeilingFooterText, DATA_CHANGED);
                                bindings.Update_ViewModel_WeekLanes(CastedSender.WeekLanes, DATA_CHANGED);
                                // FamilyNowMinutes is re-read only when an event arrives. This
                                // handler has no timer of its own, so the binding keeps its last
                                // value until the ViewModel raises the name again or sends a full
                                // refresh.
                                bindings.Update_ViewModel_FamilyNowMinutes(CastedSender.FamilyNowMinutes, DATA_CHANGED);
                                bindings.Update_ViewModel_TodayHeadingText(CastedSender.TodayHeadingText, DATA_CHANGED);
                                // HasNextBreak, NextBreakLeadText and NextBreakDetailText are
                                // three separate updates. Nothing here blanks the two texts when
                                // HasNextBreak is false; they carry whatever their getters return.
                                bindings.Update_ViewModel_HasNextBreak(CastedSender.HasNextBreak, DATA_CHANGED);
                                bindings.Update_ViewModel_NextBreakLeadText(CastedSender.NextBreakLeadText, DATA_CHANGED);
                                bindings.Update_ViewModel_NextBreakDetailText(CastedSender.NextBreakDetailText, DATA_CHANGED);
                                // Game time has a progress value and two texts, and screen time
                                // has the same three below, all read separately. Outside a full
                                // refresh, each of the six names needs its own event. Example:
                                // raising only "TodayGameProgress" updates that binding, while
                                // TodayGameUsedText and TodayGameLeftText keep their previous
                                // values.
                                bindings.Update_ViewModel_TodayGameProgress(CastedSender.TodayGameProgress, DATA_CHANGED);
                                bindings.Update_ViewModel_TodayGameUsedText(CastedSender.TodayGameUsedText, DATA_CHANGED);
                                bindings.Update_ViewModel_TodayGameLeftText(CastedSender.TodayGameLeftText, DATA_CHANGED);
                                bindings.Update_ViewModel_TodayScreenProgress(CastedSender.TodayScreenProgress, DATA_CHANGED);
                                bindings.Update_ViewModel_TodayScreenUsedText(CastedSender.TodayScreenUsedText, DATA_CHANGED);
                                bindings.Update_ViewModel_TodayScreenLeftText(CastedSender.TodayScreenLeftText, DATA_CHANGED);
                                // TimeBankUnavailable and TimeBankChipText are pushed as read.
                                // This code does not blank the chip text when the bank is
                                // unavailable.
                                bindings.Update_ViewModel_TimeBankUnavailable(CastedSender.TimeBankUnavailable, DATA_CHANGED);
                                bindings.Update_ViewModel_TimeBankChipText(CastedSender.TimeBankChipText, DATA_CHANGED);
                                // UnsavedChangeCount, CanSave and HasUnsavedChanges each get their
                                // own Update_ call; CanSave and HasUnsavedChanges are not computed
                                // from the count here. Example: an event naming only
                                // "UnsavedChangeCount" updates the count binding, while CanSave
                                // keeps its old value until "CanSave" is raised.
                                bindings.Update_ViewModel_UnsavedChangeCount(CastedSender.UnsavedChangeCount, DATA_CHANGED);
                                bindings.Update_ViewModel_CanSave(CastedSender.CanSave, DATA_CHANGED);
                                bindings.Update_ViewModel_HasUnsavedChanges(CastedSender.HasUnsavedChanges, DATA_CHANGED);
                                // SetAllDaysTemplate is passed by reference, like the other
                                // object-valued properties, with no null check in this handler.
                                bindings.Update_ViewModel_SetAllDaysTemplate(CastedSender.SetAllDaysTemplate, DATA_CHANGED);
                                bindings.Update_ViewModel_PresetScheduleStatusText(CastedSender.PresetScheduleStatusText, DATA_CHANGED);
                                bindings.Update_ViewModel_HasNoUpcomingBreaks(CastedSender.HasNoUpcomingBreaks, DATA_CHANGED);
                                bindings.Update_ViewModel_NextUpToday(CastedSender.NextUpToday, DATA_CHANGED);
                                bindings.Update_ViewModel_EnforcementSummary(CastedSender.EnforcementSummary, DATA_CHANGED);
                                // MasterLimitsEnabled and IsScheduleEditingEnabled are pushed as
                                // read. Any rule tying the two together lives in the getters, not
                                // here.
                                bindings.Update_ViewModel_MasterLimitsEnabled(CastedSender.MasterLimitsEnabled, DATA_CHANGED);
                                bindings.Update_ViewModel_IsScheduleEditingEnabled(CastedSender.IsScheduleEditingEnabled, DATA_CHANGED);
                                // The three tab flags are separate properties. Moving from one tab
                                // to another needs events for both the old flag and the new one.
                                // If only the new one is raised, the old flag's binding keeps its
                                // previous value.
                                bindings.Update_ViewModel_IsLimitsTabSelected(CastedSender.IsLimitsTabSelected, DATA_CHANGED);
                                bindings.Update_ViewModel_IsAllowedHoursTabSelected(CastedSender.IsAllowedHoursTabSelected, DATA_CHANGED);
                                bindings.Update_ViewModel_IsBreaksTabSelected(CastedSender.IsBreaksTabSelected, DATA_CHANGED);
                                // DraftBreaks, a reference like ScheduledBreakRows, passes through
                                // unchecked. Edits made inside the returned object do not reach
                                // this handler.
                                bindings.Update_ViewModel_DraftBreaks(CastedSender.DraftBreaks, DATA_CHANGED);
                                bindings.Update_ViewModel_HasScheduledBreaks(CastedSender.HasScheduledBreaks, DATA_CHANGED);
                                bindings.Update_ViewModel_ShowBreakTimerInBreaksTab(CastedSender.ShowBreakTimerInBreaksTab, DATA_CHANGED);
                                // IsBreakTimerExpanded is pushed before the two break timer texts.
                                // All three are read independently of ShowBreakTimerInBreaksTab
                                // above.
                                bindings.Update_ViewModel_IsBreakTimerExpanded(CastedSender.IsBreakTimerExpanded, DATA_CHANGED);
                                bindings.Update_ViewModel_BreakTimerSummaryText(CastedSender.BreakTimerSummaryText, DATA_CHANGED);
                                bindings.Update_ViewModel_BreakTimerChildHintText(CastedSender.BreakTimerChildHintText, DATA_CHANGED);
                                // AllowedHoursWindowCap and PolicyToday reach their Update_
                                // methods exactly as the getters return them. No conversion or
                                // range check happens in this handler.
                                bindings.Update_ViewModel_AllowedHoursWindowCap(CastedSender.AllowedHoursWindowCap, DATA_CHANGED);
                                bindings.Update_ViewModel_PolicyToday(CastedSender.PolicyToday, DATA_CHANGED);
                                bindings.Update_ViewModel_AllowedHoursEnforcementText(CastedSender.AllowedHoursEnforcementText, DATA_CHANGED);
                                // In each area, the enforcement text is pushed right before its
                                // enabled flag: AllowedHoursEnforcementText before
                                // AllowedHoursEnabled, DailyEnforcementText before
                                // DailyLimitsEnabled, and WeeklyEnforcementText before
                                // WeeklyAllowanceEnabled.
                                bindings.Update_ViewModel_AllowedHoursEnabled(CastedSender.AllowedHoursEnabled, DATA_CHANGED);
                                bindings.Update_ViewModel_DailyEnforcementText(CastedSender.DailyEnforcementText, DATA_CHANGED);
                                bindings.Update_ViewModel_DailyLimitsEnabled(CastedSender.DailyLimitsEnabled, DATA_CHANGED);
                                bindings.Update_ViewModel_HasWeeklyAllowanceError(CastedSender.HasWeeklyAllowanceError, DATA_CHANGED);
                                // The weekly options follow the same options-then-choice order as
                                // the break settings: WeeklyGameOptions before WeeklyGameOption,
                                // and WeeklyScreenOptions before WeeklyScreenOption.
                                bindings.Update_ViewModel_WeeklyGameOptions(CastedSender.WeeklyGameOptions, DATA_CHANGED);
                                bindings.Update_ViewModel_WeeklyGameOption(CastedSender.WeeklyGameOption, DATA_CHANGED);
                                bindings.Update_ViewModel_WeeklyScreenOptions(CastedSender.WeeklyScreenOptions, DATA_CHANGED);
                                bindings.Update_ViewModel_WeeklyScreenOption(CastedSender.WeeklyScreenOption, DATA_CHANGED);
                                bindings.Update_ViewModel_WeeklyEnforcementText(CastedSender.WeeklyEnforcementText, DATA_CHANGED);
                                bindings.Update_ViewModel_WeeklyAllowanceEnabled(CastedSender.WeeklyAllowanceEnabled, DATA_CHANGED);
                                // ScheduledBreakCount is read as its own property. No count is
                                // taken here from ScheduledBreakRows or DraftBreaks, so a change
                                // to either one does not refresh this value.
                                bindings.Update_ViewModel_ScheduledBreakCount(CastedSender.ScheduledBreakCount, DATA_CHANGED);
                                bindings.Update_ViewModel_ErrorMessage(CastedSender.ErrorMessage, DATA_CHANGED);
                                bindings.Update_ViewModel_ChildName(CastedSender.ChildName, DATA_CHANGED);
                                // HasScheduleConflicts, ConflictFixLabel, HasConflictFix,
                                // ConflictHeadline and ConflictDetail are five separate updates. A
                                // ViewModel that resolves a conflict must raise every name whose
                                // value changed.
                                bindings.Update_ViewModel_HasScheduleConflicts(CastedSender.HasScheduleConflicts, DATA_CHANGED);
                                bindings.Update_ViewModel_ConflictFixLabel(CastedSender.ConflictFixLabel, DATA_CHANGED);
                                bindings.Update_ViewModel_HasConflictFix(CastedSender.HasConflictFix, DATA_CHANGED);
                                bindings.Update_ViewModel_ConflictHeadline(CastedSender.ConflictHeadline, DATA_CHANGED);
                                bindings.Update_ViewModel_ConflictDetail(CastedSender.ConflictDetail, DATA_CHANGED);
                                // The detected-time-zone values (button label,
                                // CanSetDetectedTimeZone, HasDetectedTimeZone and the nudge label)
                                // are read one by one. This handler derives none of them from
                                // another.
                                bindings.Update_ViewModel_SetDetectedTimeZoneButtonLabel(CastedSender.SetDetectedTimeZoneButtonLabel, DATA_CHANGED);
                                bindings.Update_ViewModel_CanSetDetectedTimeZone(CastedSender.CanSetDetectedTimeZone, DATA_CHANGED);
                                bindings.Update_ViewModel_HasDetectedTimeZone(CastedSender.HasDetectedTimeZone, DATA_CHANGED);
                                bindings.Update_ViewModel_TimeZoneNudgeDetectedLabel(CastedSender.TimeZoneNudgeDetectedLabel, DATA_CHANGED);
                                // MemberCard, FamilyMembers and NavigationServiceInstance are
                                // object references, handed over as they are.
                                bindings.Update_ViewModel_MemberCard(CastedSender.MemberCard, DATA_CHANGED);
                                bindings.Update_ViewModel_FamilyMembers(CastedSender.FamilyMembers, DATA_CHANGED);
                                bindings.Update_ViewModel_NavigationServiceInstance(CastedSender.NavigationServiceInstance, DATA_CHANGED);
                                bindings.Update_ViewModel_ShowChildPageNavigator(CastedSender.ShowChildPageNavigator, DATA_CHANGED);
                                // HasFamilyTimeZone, FamilyTimeZoneCity and FamilyTimeZoneNowText
                                // close the refresh. Like FamilyNowMinutes, the now-text changes
                                // only when an event for it arrives.
                                bindings.Update_ViewModel_HasFamilyTimeZone(CastedSender.HasFamilyTimeZone, DATA_CHANGED);
                                bindings.Update_ViewModel_FamilyTimeZoneCity(CastedSender.FamilyTimeZoneCity, DATA_CHANGED);
                                // This is the last of the 88 reads. The calls above and the switch
                                // cases below list the same properties in the same order. A
                                // property added to one list but not the other would update only
                                // on full refreshes, or only on named events.
                                bindings.Update_ViewModel_FamilyTimeZoneNowText(CastedSender.FamilyTimeZoneNowText, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            // A C# switch compares strings with ordinal, case-sensitive equality,
                            // so each label must match the name exactly as the ViewModel raises
                            // it. A name with no case, such as "canSave" or a property this page
                            // does not bind, matches nothing. No Update_ call runs, but
                            // CompleteUpdate still does.
                            switch(propName)
                            {
                                // Example: an event named "IsLoading" lands here, reads one
                                // getter, makes one Update_ call and leaves the switch. The final
                                // CompleteUpdate then runs once.
                                case "IsLoading":
                                    {
                                        // Unlike the full refresh, each case repeats the type
                                        // check on its own. A sender that is not a
                                        // ChildScheduleViewModel leaves every case without effect.
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_IsLoading(CastedSender.IsLoading, DATA_CHANGED);
                                        }
                                    }
                                    // C# does not let a non-empty case fall into the next one, so
                                    // every case ends in break. The braces give each case its own
                                    // scope.
                                    break;
                                // The toast cases each refresh one value. Showing a toast with new
                                // text takes separate events for the visibility flag, the title
                                // and the detail.
                                case "IsScheduleToastVisible":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_IsScheduleToastVisible(CastedSender.IsScheduleToastVisible, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ScheduleToastTitle":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ScheduleToastTitle(CastedSender.ScheduleToastTitle, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ScheduleToastDetail":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ScheduleToastDetail(CastedSender.ScheduleToastDetail, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasScheduleToastDetail":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasScheduleToastDetail(CastedSender.HasScheduleToastDetail, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // Only ShowUnconfiguredTimeZoneNudge is re-read here. The time
                                // zone values further down keep whatever they last received.
                                case "ShowUnconfiguredTimeZoneNudge":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ShowUnconfiguredTimeZoneNudge(CastedSender.ShowUnconfiguredTimeZoneNudge, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ShowScheduleActions":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ShowScheduleActions(CastedSender.ShowScheduleActions, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // HasError is refreshed alone. ErrorMessage has its own case
                                // further down and is not re-read here.
                                case "HasError":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasError(CastedSender.HasError, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "IsChildMode":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_IsChildMode(CastedSender.IsChildMode, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasTimeBankSummaryError":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasTimeBankSummaryError(CastedSender.HasTimeBankSummaryError, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "IsBreakReminderEditorVisible":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_IsBreakReminderEditorVisible(CastedSender.IsBreakReminderEditorVisible, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasNoScheduledBreaks":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasNoScheduledBreaks(CastedSender.HasNoScheduledBreaks, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // Reached only when the ViewModel announces ScheduledBreakRows by
                                // name, for example after assigning a new object to it. Changes
                                // inside the existing object raise no event here.
                                case "ScheduledBreakRows":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ScheduledBreakRows(CastedSender.ScheduledBreakRows, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasBreakRemindersError":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasBreakRemindersError(CastedSender.HasBreakRemindersError, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "DurationMinuteOptions":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_DurationMinuteOptions(CastedSender.DurationMinuteOptions, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // "BreakDurationMinutes" refreshes only the value.
                                // "DurationMinuteOptions" has its own case above and is not
                                // re-sent with it.
                                case "BreakDurationMinutes":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_BreakDurationMinutes(CastedSender.BreakDurationMinutes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "BreakRemindersEnabled":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_BreakRemindersEnabled(CastedSender.BreakRemindersEnabled, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "BreakStartAfterOptions":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_BreakStartAfterOptions(CastedSender.BreakStartAfterOptions, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "BreakStartAfterMinutes":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_BreakStartAfterMinutes(CastedSender.BreakStartAfterMinutes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "FrequencyMinuteOptions":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_FrequencyMinuteOptions(CastedSender.FrequencyMinuteOptions, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "BreakFrequencyMinutes":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_BreakFrequencyMinutes(CastedSender.BreakFrequencyMinutes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // Days works the same way: the getter's current reference is
                                // re-read and passed on, null included.
                                case "Days":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_Days(CastedSender.Days, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "WeeklyCeilingFooterText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_WeeklyCeilingFooterText(CastedSender.WeeklyCeilingFooterText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "WeekLanes":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_WeekLanes(CastedSender.WeekLanes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // Each event re-reads the getter once. Example: ten
                                // "FamilyNowMinutes" events in a row give ten Update_ calls and
                                // ten CompleteUpdate calls, one pair per event.
                                case "FamilyNowMinutes":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_FamilyNowMinutes(CastedSender.FamilyNowMinutes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TodayHeadingText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TodayHeadingText(CastedSender.TodayHeadingText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasNextBreak":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasNextBreak(CastedSender.HasNextBreak, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "NextBreakLeadText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_NextBreakLeadText(CastedSender.NextBreakLeadText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "NextBreakDetailText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_NextBreakDetailText(CastedSender.NextBreakDetailText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // Each of the three game-time cases re-reads one getter. The used
                                // and left texts need their own events to follow a progress
                                // change.
                                case "TodayGameProgress":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TodayGameProgress(CastedSender.TodayGameProgress, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TodayGameUsedText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TodayGameUsedText(CastedSender.TodayGameUsedText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TodayGameLeftText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TodayGameLeftText(CastedSender.TodayGameLeftText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TodayScreenProgress":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TodayScreenProgress(CastedSender.TodayScreenProgress, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TodayScreenUsedText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TodayScreenUsedText(CastedSender.TodayScreenUsedText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TodayScreenLeftText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TodayScreenLeftText(CastedSender.TodayScreenLeftText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TimeBankUnavailable":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TimeBankUnavailable(CastedSender.TimeBankUnavailable, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TimeBankChipText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TimeBankChipText(CastedSender.TimeBankChipText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // Only the count is refreshed here. CanSave and HasUnsavedChanges,
                                // handled in the next two cases, change only when their own names
                                // are raised.
                                case "UnsavedChangeCount":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_UnsavedChangeCount(CastedSender.UnsavedChangeCount, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "CanSave":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_CanSave(CastedSender.CanSave, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasUnsavedChanges":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasUnsavedChanges(CastedSender.HasUnsavedChanges, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // SetAllDaysTemplate is re-read as a reference when named. This
                                // case does not touch Days.
                                case "SetAllDaysTemplate":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_SetAllDaysTemplate(CastedSender.SetAllDaysTemplate, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "PresetScheduleStatusText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_PresetScheduleStatusText(CastedSender.PresetScheduleStatusText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasNoUpcomingBreaks":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasNoUpcomingBreaks(CastedSender.HasNoUpcomingBreaks, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "NextUpToday":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_NextUpToday(CastedSender.NextUpToday, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "EnforcementSummary":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_EnforcementSummary(CastedSender.EnforcementSummary, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "MasterLimitsEnabled":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_MasterLimitsEnabled(CastedSender.MasterLimitsEnabled, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "IsScheduleEditingEnabled":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_IsScheduleEditingEnabled(CastedSender.IsScheduleEditingEnabled, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // Raising one tab flag refreshes only that flag, so the other two
                                // cases must also be reached for their bindings to drop their old
                                // values.
                                case "IsLimitsTabSelected":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_IsLimitsTabSelected(CastedSender.IsLimitsTabSelected, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "IsAllowedHoursTabSelected":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_IsAllowedHoursTabSelected(CastedSender.IsAllowedHoursTabSelected, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "IsBreaksTabSelected":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_IsBreaksTabSelected(CastedSender.IsBreaksTabSelected, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // DraftBreaks is re-read when named. This case does not refresh
                                // ScheduledBreakCount or HasScheduledBreaks.
                                case "DraftBreaks":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_DraftBreaks(CastedSender.DraftBreaks, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasScheduledBreaks":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasScheduledBreaks(CastedSender.HasScheduledBreaks, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ShowBreakTimerInBreaksTab":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ShowBreakTimerInBreaksTab(CastedSender.ShowBreakTimerInBreaksTab, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "IsBreakTimerExpanded":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_IsBreakTimerExpanded(CastedSender.IsBreakTimerExpanded, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "BreakTimerSummaryText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_BreakTimerSummaryText(CastedSender.BreakTimerSummaryText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "BreakTimerChildHintText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_BreakTimerChildHintText(CastedSender.BreakTimerChildHintText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // AllowedHoursWindowCap is passed as read. PolicyToday, in the
                                // next case, is not refreshed along with it.
                                case "AllowedHoursWindowCap":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_AllowedHoursWindowCap(CastedSender.AllowedHoursWindowCap, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "PolicyToday":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_PolicyToday(CastedSender.PolicyToday, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "AllowedHoursEnforcementText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_AllowedHoursEnforcementText(CastedSender.AllowedHoursEnforcementText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "AllowedHoursEnabled":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_AllowedHoursEnabled(CastedSender.AllowedHoursEnabled, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "DailyEnforcementText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_DailyEnforcementText(CastedSender.DailyEnforcementText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "DailyLimitsEnabled":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_DailyLimitsEnabled(CastedSender.DailyLimitsEnabled, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasWeeklyAllowanceError":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasWeeklyAllowanceError(CastedSender.HasWeeklyAllowanceError, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "WeeklyGameOptions":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_WeeklyGameOptions(CastedSender.WeeklyGameOptions, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // "WeeklyGameOption" updates only the choice. The list in
                                // "WeeklyGameOptions", one case above, is sent only by its own
                                // event or a full refresh.
                                case "WeeklyGameOption":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_WeeklyGameOption(CastedSender.WeeklyGameOption, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "WeeklyScreenOptions":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_WeeklyScreenOptions(CastedSender.WeeklyScreenOptions, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "WeeklyScreenOption":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_WeeklyScreenOption(CastedSender.WeeklyScreenOption, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "WeeklyEnforcementText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_WeeklyEnforcementText(CastedSender.WeeklyEnforcementText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "WeeklyAllowanceEnabled":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_WeeklyAllowanceEnabled(CastedSender.WeeklyAllowanceEnabled, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ScheduledBreakCount":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ScheduledBreakCount(CastedSender.ScheduledBreakCount, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // ErrorMessage is refreshed alone. HasError keeps its value unless
                                // its own name is raised.
                                case "ErrorMessage":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ErrorMessage(CastedSender.ErrorMessage, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ChildName":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ChildName(CastedSender.ChildName, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // Only the flag is re-read here. The conflict headline, detail and
                                // fix label below each wait for their own event.
                                case "HasScheduleConflicts":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasScheduleConflicts(CastedSender.HasScheduleConflicts, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ConflictFixLabel":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ConflictFixLabel(CastedSender.ConflictFixLabel, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasConflictFix":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasConflictFix(CastedSender.HasConflictFix, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ConflictHeadline":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ConflictHeadline(CastedSender.ConflictHeadline, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ConflictDetail":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ConflictDetail(CastedSender.ConflictDetail, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // The button label is refreshed on its own.
                                // CanSetDetectedTimeZone, in the next case, is not re-read with
                                // it.
                                case "SetDetectedTimeZoneButtonLabel":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_SetDetectedTimeZoneButtonLabel(CastedSender.SetDetectedTimeZoneButtonLabel, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "CanSetDetectedTimeZone":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_CanSetDetectedTimeZone(CastedSender.CanSetDetectedTimeZone, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasDetectedTimeZone":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasDetectedTimeZone(CastedSender.HasDetectedTimeZone, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TimeZoneNudgeDetectedLabel":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_TimeZoneNudgeDetectedLabel(CastedSender.TimeZoneNudgeDetectedLabel, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // MemberCard is re-read and passed as a reference when named.
                                // FamilyMembers has its own case.
                                case "MemberCard":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_MemberCard(CastedSender.MemberCard, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "FamilyMembers":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_FamilyMembers(CastedSender.FamilyMembers, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // NavigationServiceInstance goes to the binding like any other
                                // value. A new instance reaches it only when this name is raised
                                // or a full refresh runs.
                                case "NavigationServiceInstance":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_NavigationServiceInstance(CastedSender.NavigationServiceInstance, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ShowChildPageNavigator":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_ShowChildPageNavigator(CastedSender.ShowChildPageNavigator, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasFamilyTimeZone":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_HasFamilyTimeZone(CastedSender.HasFamilyTimeZone, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "FamilyTimeZoneCity":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_FamilyTimeZoneCity(CastedSender.FamilyTimeZoneCity, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // This is the last named case. After its break, control goes
                                // straight to CompleteUpdate.
                                case "FamilyTimeZoneNowText":
                                    {
                                        if (CastedSender != null)
                                        {
                                            bindings.Update_ViewModel_FamilyTimeZoneNowText(CastedSender.FamilyTimeZoneNowText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                            }
                        }
                        // Runs once for this event, whichever branch ran. It also runs when the
                        // sender was of another type or the name matched no case. It is skipped
                        // only when no binding object was found or an earlier call threw. It
                        // receives the same DATA_CHANGED flag as every Update_ call above.
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
            }
        }
    }
}
