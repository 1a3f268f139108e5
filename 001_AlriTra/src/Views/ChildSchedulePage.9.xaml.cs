#pragma warning disable CS0108, CS0169, CS0649, CA1416

namespace AlriTra.Views
{
     public sealed partial class ChildSchedulePage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class ChildSchedulePage_obj1_Bindings : global::Microsoft.UI.Xaml.Markup.IComponentConnector, IChildSchedulePage_Bindings
        {
            [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCode]
            private partial class ChildSchedulePage_obj1_BindingsTracking
            {
                /// <summary>
                /// Held weakly so that this tracker does not by itself keep the bindings object
                /// alive; TryGetBindingObject turns a collected target into a one-time cleanup.
                /// </summary>
                private global::System.WeakReference<ChildSchedulePage_obj1_Bindings> weakRefToBindingObj;

                /// <summary>
                /// The bindings object passes itself in here; the tracker never holds a strong
                /// reference to it.
                /// </summary>
                public ChildSchedulePage_obj1_BindingsTracking(ChildSchedulePage_obj1_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<ChildSchedulePage_obj1_Bindings>(obj);
                }

                /// <summary>
                /// Returns the live bindings object, or null once it has been collected, and
                /// callers must handle null. The first call that finds the target gone also
                /// detaches every listener, so the cost of cleanup is paid once.
                /// </summary>
                public ChildSchedulePage_obj1_Bindings TryGetBindingObject()
                {
                    ChildSchedulePage_obj1_Bindings target = null;

                    // A null reference means cleanup already ran, so the method returns null at
                    // once without releasing listeners a second time.
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out target);
                        if (target == null)
                        {
                            // Binding object is gone. Clear the cache listeners.
                            weakRefToBindingObj = null;
                            // The reference is cleared before this call, so any later call skips
                            // straight to returning null instead of repeating the release.
                            ReleaseAllListeners();
                        }
                    }
                    return target;
                }

               /// <summary>
               /// Last view model seen on the ViewModel path; ReleaseAllListeners resets it by
               /// passing null to the matching UpdateChildListeners method.
               /// </summary>
               private AlriTra.ViewModels.ChildScheduleViewModel cache_ViewModel = default;

                /// <summary>
                /// Each cache below pairs with the UpdateChildListeners method of the same path
                /// name and holds the instance most recently handed to it, whether an
                /// ObservableCollection or a single model object.
                /// </summary>
                private global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.ScheduledBreakRow> cache_ViewModel_ScheduledBreakRows = default;
                private global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.DayScheduleItem> cache_ViewModel_Days = default;
                private global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.ScheduleDayLane> cache_ViewModel_WeekLanes = default;
                /// <summary>
                /// Unlike its neighbours this cache holds a single DayScheduleItem, the one the
                /// all-days template selectors write into through the UpdateTwoWay_116 to 121
                /// methods.
                /// </summary>
                private global::AlriTra.Models.DayScheduleItem cache_ViewModel_SetAllDaysTemplate = default;
                private global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.UpcomingBreakItem> cache_ViewModel_NextUpToday = default;
                private global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.EnforcementSummaryItem> cache_ViewModel_EnforcementSummary = default;
                private global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.ScheduledBreakRow> cache_ViewModel_DraftBreaks = default;
                /// <summary>
                /// Single card rather than a collection; Update_ViewModel_MemberCard refreshes it
                /// on every call before its phase check.
                /// </summary>
                private global::AlriTra.Models.FamilyMemberCard cache_ViewModel_MemberCard = default;
                private global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.FamilyMemberCard> cache_ViewModel_FamilyMembers = default;

                /// <summary>
                /// Passes null to all ten UpdateChildListeners methods, the view model first and
                /// then its nine child paths, so every cached object is released.
                /// TryGetBindingObject calls it when the bindings object has been collected, and
                /// being public it can also be called directly.
                /// </summary>
                public void ReleaseAllListeners()
                {
                    // The root view model is released before the collections and objects read from
                    // it.
                    UpdateChildListeners_ViewModel(null);

                    UpdateChildListeners_ViewModel_ScheduledBreakRows(null);
                    UpdateChildListeners_ViewModel_Days(null);
                    UpdateChildListeners_ViewModel_WeekLanes(null);
                    UpdateChildListeners_ViewModel_SetAllDaysTemplate(null);
                    UpdateChildListeners_ViewModel_NextUpToday(null);
                    UpdateChildListeners_ViewModel_EnforcementSummary(null);
                    UpdateChildListeners_ViewModel_DraftBreaks(null);
                    UpdateChildListeners_ViewModel_MemberCard(null);
                    UpdateChildListeners_ViewModel_FamilyMembers(null);

                }
            }

            // Update methods for each path node used in binding steps.
            private void Update_ViewModel_RetryCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                // Command bindings test bit 0 and NOT_PHASED but not DATA_CHANGED, unlike the
                // value updates below, so a phase carrying only DATA_CHANGED leaves the button's
                // command as it was.
                if ((phase & ((1 << 0) | NOT_PHASED )) != 0)
                {
                    // obj197 is the button that receives RetryCommand.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj197, obj, null);
                }
            }
            private void Update_ViewModel_ChildName(string obj, int phase)
            {
                // Value updates also accept DATA_CHANGED, so a property-change notification
                // re-pushes the value as well as the initial phase does.
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // The same name feeds two controls: the week overview in obj198 and the page
                    // navigator in obj207.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_AlriTra_Views_Controls_ScheduleWeekOverview_ChildName(this.obj198, obj, null);
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_AlriTra_Views_Controls_ChildPageNavigator_ChildName(this.obj207, obj, null);
                }
            }
            private void Update_ViewModel_HasScheduleConflicts(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // The converter is looked up by key on every update, and its object result is
                    // cast to Visibility. A null or non-Visibility result would throw here rather
                    // than fall back.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj199, (global::Microsoft.UI.Xaml.Visibility)((global::AlriTra.Helpers.BoolToVisibilityConverter)this.LookupConverter("BoolToVisibilityConverter")).Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                }
            }
            private void Update_ViewModel_ConflictFixLabel(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // obj200 is one button driven by three properties: its label comes from
                    // ConflictFixLabel, its visibility from HasConflictFix and its command from
                    // ApplyConflictFixCommand.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ContentControl_Content(this.obj200, obj, null);
                }
            }
            private void Update_ViewModel_HasConflictFix(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // Hides the conflict-fix button in obj200 when HasConflictFix is false,
                    // independent of the wider conflict panel in obj199.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj200, (global::Microsoft.UI.Xaml.Visibility)((global::AlriTra.Helpers.BoolToVisibilityConverter)this.LookupConverter("BoolToVisibilityConverter")).Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                }
            }
            private void Update_ViewModel_ApplyConflictFixCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED )) != 0)
                {
                    // Assigned only in the non-DATA_CHANGED phases, like the other command
                    // bindings.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj200, obj, null);
                }
            }
            private void Update_ViewModel_ConflictHeadline(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // Headline and detail go to separate text blocks, obj202 and obj203.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj202, obj, null);
                }
            }
            private void Update_ViewModel_ConflictDetail(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj203, obj, null);
                }
            }
            private void Update_ViewModel_SetDetectedTimeZoneButtonLabel(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // obj204 is the detected-time-zone button, set from four properties: label
                    // here, then command, enabled state and visibility below.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ContentControl_Content(this.obj204, obj, null);
                }
            }
            private void Update_ViewModel_SetDetectedFamilyTimeZoneCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED )) != 0)
                {
                    // Set only when the phase mask matches, so swapping the command object later
                    // reaches the button only through an initial or unphased update.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj204, obj, null);
                }
            }
            private void Update_ViewModel_CanSetDetectedTimeZone(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // Enabled state is bound separately from the command, so the button can be
                    // disabled by CanSetDetectedTimeZone. Unlike the other setters, this one takes
                    // no third argument.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj204, obj);
                }
            }
            private void Update_ViewModel_HasDetectedTimeZone(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // One flag drives two elements, so the button in obj204 and the text in obj206
                    // appear and disappear together.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj204, (global::Microsoft.UI.Xaml.Visibility)((global::AlriTra.Helpers.BoolToVisibilityConverter)this.LookupConverter("BoolToVisibilityConverter")).Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                    // obj206 is the text block that shows TimeZoneNudgeDetectedLabel below.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj206, (global::Microsoft.UI.Xaml.Visibility)((global::AlriTra.Helpers.BoolToVisibilityConverter)this.LookupConverter("BoolToVisibilityConverter")).Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                }
            }
            private void Update_ViewModel_OpenFamilyTimeZoneSettingsCommand(global::CommunityToolkit.Mvvm.Input.IRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED )) != 0)
                {
                    // This command is a synchronous IRelayCommand while the other bound commands
                    // are IAsyncRelayCommand; both types go through the same ButtonBase.Command
                    // setter.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj205, obj, null);
                }
            }
            private void Update_ViewModel_TimeZoneNudgeDetectedLabel(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // Fills the obj206 text whose visibility is tied to HasDetectedTimeZone above.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj206, obj, null);
                }
            }
            private void Update_ViewModel_MemberCard(global::AlriTra.Models.FamilyMemberCard obj, int phase)
            {
                // Listener tracking is refreshed before the phase check, so the tracker follows
                // the new card even when the phase mask skips the setter.
                this.bindingsTracking.UpdateChildListeners_ViewModel_MemberCard(obj);
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // obj207 is the page navigator, which also receives ChildName, FamilyMembers,
                    // NavigationServiceInstance and its visibility from the view model.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_AlriTra_Views_Controls_ChildPageNavigator_MemberCard(this.obj207, obj, null);
                }
            }
            private void Update_ViewModel_FamilyMembers(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.FamilyMemberCard> obj, int phase)
            {
                // As with MemberCard, the cached collection is swapped first, whatever the phase.
                this.bindingsTracking.UpdateChildListeners_ViewModel_FamilyMembers(obj);
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // The navigator is handed the collection instance itself, not a snapshot of
                    // its items.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_AlriTra_Views_Controls_ChildPageNavigator_FamilyMembers(this.obj207, obj, null);
                }
            }
            private void Update_ViewModel_NavigationServiceInstance(global::AlriTra.Contracts.Services.INavigationService obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // Passes the view model's navigation service instance straight into the
                    // navigator control.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_AlriTra_Views_Controls_ChildPageNavigator_NavigationService(this.obj207, obj, null);
                }
            }
            private void Update_ViewModel_ShowChildPageNavigator(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // When ShowChildPageNavigator is false the converter hides obj207, although
                    // its other bound properties keep being updated.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj207, (global::Microsoft.UI.Xaml.Visibility)((global::AlriTra.Helpers.BoolToVisibilityConverter)this.LookupConverter("BoolToVisibilityConverter")).Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                }
            }
            private void Update_ViewModel_HasFamilyTimeZone(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // obj208 is shown only when a family time zone exists; obj209 and obj210 carry
                    // its city and current-time text.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj208, (global::Microsoft.UI.Xaml.Visibility)((global::AlriTra.Helpers.BoolToVisibilityConverter)this.LookupConverter("BoolToVisibilityConverter")).Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                }
            }
            private void Update_ViewModel_FamilyTimeZoneCity(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // City name of the family time zone, written to obj209 as plain text.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj209, obj, null);
                }
            }
            private void Update_ViewModel_FamilyTimeZoneNowText(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    // Current-time text for the family time zone, written to obj210.
                    AlriTra.Views.ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj210, obj, null);
                }
            }

            /// <summary>
            /// Copies the selection in obj78 back into BreakDurationMinutes. Nothing is written
            /// until the bindings are initialized, so changes raised before that point never reach
            /// the view model, and a missing dataRoot or ViewModel drops the edit without error.
            /// </summary>
            private void UpdateTwoWay_78_SelectedValue() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            // SelectedValue is unboxed to int, so a selection whose value is, say,
                            // 15 sets BreakDurationMinutes to 15. A null or non-int SelectedValue
                            // would throw at this cast.
                            this.dataRoot.ViewModel.BreakDurationMinutes = (int)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj78).SelectedValue;
                        }
                    }
                }
            }

            /// <summary>
            /// Same guard chain as above, writing obj79's selected value into
            /// BreakStartAfterMinutes.
            /// </summary>
            private void UpdateTwoWay_79_SelectedValue() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.BreakStartAfterMinutes = (int)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj79).SelectedValue;
                        }
                    }
                }
            }

            /// <summary>
            /// Writes obj80's selected value into BreakFrequencyMinutes with the same int unboxing.
            /// </summary>
            private void UpdateTwoWay_80_SelectedValue() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.BreakFrequencyMinutes = (int)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj80).SelectedValue;
                        }
                    }
                }
            }

            /// <summary>
            /// Toggle state of obj81 becomes BreakRemindersEnabled; IsOn is already bool, so no
            /// cast is needed.
            /// </summary>
            private void UpdateTwoWay_81_IsOn() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.BreakRemindersEnabled = this.obj81.IsOn;
                        }
                    }
                }
            }

            /// <summary>
            /// The all-days template edits need one more guard: with SetAllDaysTemplate null, the
            /// user's choice in obj116 is dropped without error.
            /// </summary>
            private void UpdateTwoWay_116_SelectedItem() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            if (this.dataRoot.ViewModel.SetAllDaysTemplate != null) 
                            {
                                // SelectedItem itself, not SelectedValue, is cast to string here,
                                // so the combo box's items must be the time strings; a null
                                // selection passes through as null.
                                this.dataRoot.ViewModel.SetAllDaysTemplate.GameTimeWindowStart = (string)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj116).SelectedItem;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Mirrors the start selector, writing obj117's string item into GameTimeWindowEnd.
            /// </summary>
            private void UpdateTwoWay_117_SelectedItem() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            if (this.dataRoot.ViewModel.SetAllDaysTemplate != null) 
                            {
                                this.dataRoot.ViewModel.SetAllDaysTemplate.GameTimeWindowEnd = (string)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj117).SelectedItem;
                            }
                        }
                    }
                }
            }

            private void UpdateTwoWay_118_SelectedItem() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            if (this.dataRoot.ViewModel.SetAllDaysTemplate != null) 
                            {
                                // The selected item is cast to DurationOption, so obj118's items
                                // must be DurationOption instances for this write to succeed.
                                this.dataRoot.ViewModel.SetAllDaysTemplate.GameTimeLimitOption = (global::AlriTra.Models.SchedulePresets.DurationOption)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj118).SelectedItem;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Screen-time window start comes from obj119, under the same template null guard.
            /// </summary>
            private void UpdateTwoWay_119_SelectedItem() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            if (this.dataRoot.ViewModel.SetAllDaysTemplate != null) 
                            {
                                this.dataRoot.ViewModel.SetAllDaysTemplate.ScreenTimeWindowStart = (string)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj119).SelectedItem;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Screen-time window end comes from obj120.
            /// </summary>
            private void UpdateTwoWay_120_SelectedItem() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            if (this.dataRoot.ViewModel.SetAllDaysTemplate != null) 
                            {
                                this.dataRoot.ViewModel.SetAllDaysTemplate.ScreenTimeWindowEnd = (string)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj120).SelectedItem;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// obj121 sets the screen-time limit option on the template, cast from its selected
            /// item like the game-time option.
            /// </summary>
            private void UpdateTwoWay_121_SelectedItem() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            if (this.dataRoot.ViewModel.SetAllDaysTemplate != null) 
                            {
                                this.dataRoot.ViewModel.SetAllDaysTemplate.ScreenTimeLimitOption = (global::AlriTra.Models.SchedulePresets.DurationOption)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj121).SelectedItem;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// obj136's toggle writes MasterLimitsEnabled.
            /// </summary>
            private void UpdateTwoWay_136_IsOn() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.MasterLimitsEnabled = this.obj136.IsOn;
                        }
                    }
                }
            }

            /// <summary>
            /// obj149 through obj153 write the same properties as obj78 through obj81, so edits
            /// made in either set of controls land in the same view-model values.
            /// </summary>
            private void UpdateTwoWay_149_SelectedValue() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.BreakDurationMinutes = (int)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj149).SelectedValue;
                        }
                    }
                }
            }

            /// <summary>
            /// Second writer of BreakStartAfterMinutes, alongside obj79.
            /// </summary>
            private void UpdateTwoWay_150_SelectedValue() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.BreakStartAfterMinutes = (int)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj150).SelectedValue;
                        }
                    }
                }
            }

            /// <summary>
            /// Second writer of BreakFrequencyMinutes, alongside obj80.
            /// </summary>
            private void UpdateTwoWay_151_SelectedValue() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.BreakFrequencyMinutes = (int)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj151).SelectedValue;
                        }
                    }
                }
            }

            /// <summary>
            /// Second writer of BreakRemindersEnabled, alongside obj81.
            /// </summary>
            private void UpdateTwoWay_153_IsOn() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.BreakRemindersEnabled = this.obj153.IsOn;
                        }
                    }
                }
            }

            /// <summary>
            /// obj168's toggle writes AllowedHoursEnabled.
            /// </summary>
            private void UpdateTwoWay_168_IsOn() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.AllowedHoursEnabled = this.obj168.IsOn;
                        }
                    }
                }
            }

            /// <summary>
            /// obj178's toggle writes DailyLimitsEnabled.
            /// </summary>
            private void UpdateTwoWay_178_IsOn() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.DailyLimitsEnabled = this.obj178.IsOn;
                        }
                    }
                }
            }

            /// <summary>
            /// The weekly game allowance is written straight onto the view model, not onto the
            /// all-days template, so only the ViewModel null check applies.
            /// </summary>
            private void UpdateTwoWay_182_SelectedItem() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            // The selected item must be a WeeklyAllowanceOption for this cast to
                            // succeed.
                            this.dataRoot.ViewModel.WeeklyGameOption = (global::AlriTra.Models.SchedulePresets.WeeklyAllowanceOption)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj182).SelectedItem;
                        }
                    }
                }
            }

            /// <summary>
            /// Weekly screen allowance from obj183, handled the same way as the game option.
            /// </summary>
            private void UpdateTwoWay_183_SelectedItem() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.WeeklyScreenOption = (global::AlriTra.Models.SchedulePresets.WeeklyAllowanceOption)((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj183).SelectedItem;
                        }
                    }
                }
            }

            /// <summary>
            /// obj185's toggle writes WeeklyAllowanceEnabled, last of the two-way paths here.
            /// </summary>
            private void UpdateTwoWay_185_IsOn() 
            {
                if (this.initialized)
                {
                    if (this.dataRoot != null)
                    {
                        if (this.dataRoot.ViewModel != null) 
                        {
                            this.dataRoot.ViewModel.WeeklyAllowanceEnabled = this.obj185.IsOn;
                        }
                    }
                }
            }
        }
    }
}
