/*
 * Keeps the controls of one family-member card template in step with a FamilyMemberCard item.
 * ProcessBindings or Update pushes every card property through Update_ into its target elements,
 * and a tracking helper subscribes to the card's PropertyChanged so later changes re-run only the
 * matching per-property method. The current card (dataRoot) is shared state: SetDataRoot and the
 * tracking helper both write it, and the initialized flag tells Initialize whether a full refresh
 * is still owed. Selection loads or unloads the avatar named SelectedAvatar, and its initials are
 * parked in a deferred field while it is absent. A null Week falls back to placeholder text and an
 * empty bar list.
 */
namespace AlriTra.Views
{
    public sealed partial class OverviewPage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {

        private partial class OverviewPage_obj85_Bindings : global::Microsoft.UI.Xaml.IDataTemplateExtension, global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IComponentConnector, IOverviewPage_Bindings
        {
            /// <summary>
            /// Process_obj85_Bindings
            /// </summary>
            public void ProcessBindings(global::System.Object item, int itemIndex, int phase, out int nextPhase)
            {
                // nextPhase stays -1 on every path, so the caller is never asked for a later phase
                // and all bindings are applied in the call that receives the item.
                nextPhase = -1;
                // Only the first phase rebinds to a new item and detaches the DataContextChanged
                // handler; any other phase reuses the current dataRoot and only re-runs Update_.
                if (phase == (0))
                {
                    nextPhase = -1;
                    // Reset the binding object data root to the new data item
                    SetDataRoot(item);

                    // The flag makes the handler removal happen once per binding object, so items
                    // after the first never try to unsubscribe again.
                    if (!this.removedDataContextHandler)
                    {
                        this.removedDataContextHandler = true;
                        // The Target may come back null, or not be a Grid; in that case the "as"
                        // cast yields null and the unsubscribe step is skipped, while the flag
                        // above is still set.
                        global::Microsoft.UI.Xaml.Controls.Grid rootGrid = this.obj85.Target as global::Microsoft.UI.Xaml.Controls.Grid;
                        if (rootGrid != null)
                        {
                            ((global::Microsoft.UI.Xaml.FrameworkElement)rootGrid).DataContextChanged -= this.DataContextChangedHandler;
                        }
                    }

                    // Marks the bindings as applied, so a later Initialize call does not repeat
                    // the full update.
                    this.initialized = true;
                }
                // Turns the phase number into a single bit before the mask tests in Update_: phase
                // 0 gives 1, phase 1 gives 2, phase 2 gives 4. The cast throws if item is not a
                // FamilyMemberCard, while a null item reaches Update_ as null and takes its
                // fallback branch.
                Update_((global::AlriTra.Models.FamilyMemberCard) item, 1 << phase);
            }
            /// <summary>
            /// Drops the PropertyChanged subscription on the current card but leaves dataRoot and
            /// the initialized flag as they are.
            /// </summary>
            public void Recycle()
            {
                this.bindingsTracking.ReleaseAllListeners();
            }
            /// <summary>
            /// Does nothing if ProcessBindings or Update has already run since the last
            /// StopTracking, so repeated calls do not re-push every value.
            /// </summary>
            public void Initialize()
            {
                if (!this.initialized)
                {
                    Update();
                }
            }
            public void Update()
            {
                // NOT_PHASED is passed as the phase, so every per-property mask check in Update_
                // passes and all targets are written from the current dataRoot.
                this.Update_(this.dataRoot, NOT_PHASED);
                this.initialized = true;
            }
            /// <summary>
            /// Clearing initialized after releasing the listener means the next Initialize performs
            /// a full Update and subscribes to the card again.
            /// </summary>
            public void StopTracking()
            {
                this.bindingsTracking.ReleaseAllListeners();
                this.initialized = false;
            }
            /// <summary>
            /// Forgets the reference to an element that has been unloaded, so later updates skip it
            /// or store its value for reuse. Any id other than the two handled below throws
            /// ArgumentException.
            /// </summary>
            public void DisconnectUnloadedObject(int connectionId)
            {
                switch(connectionId)
                {
                    case 115:
                        if (this.obj115 != null)
                        {
                            this.obj115 = null;
                        }
                        // Disconnecting element 115 always disconnects element 118 as well, so
                        // both references are cleared together on unload.
                        DisconnectUnloadedObject(118 /* obj118 */);
                        break;
                    case 118:
                        if (this.obj118 != null)
                        {
                            // Before the reference is dropped, the element's current Text is
                            // copied to obj118TextDeferredValue, so the initials survive the
                            // unload and Update_Initials can keep writing that field while the
                            // element is missing.
                            this.obj118TextDeferredValue = this.obj118.Text;
                            this.obj118 = null;
                        }
                        break;
                    default:
                        throw new global::System.ArgumentException("Invalid connectionId.");
                }
            }
            /// <summary>
            /// Applies a queued load or unload for element 115 from the last value stored in
            /// obj115LoadDeferredValue, using the same branches Update_IsSelected uses directly;
            /// any other id throws.
            /// </summary>
            private void UpdateUnloadedElement(int connectionId)
            {
                if (connectionId == 115 /* obj115 */)
                {
                    // True asks the Grid to realize the element named SelectedAvatar by name
                    // lookup, while false unloads it and clears the stored references.
                    if (this.obj115LoadDeferredValue)
                    {
                        // Instantiate deferred element
                        ((global::Microsoft.UI.Xaml.FrameworkElement)( this.obj85.Target as global::Microsoft.UI.Xaml.Controls.Grid)).FindName("SelectedAvatar");
                    }
                    else
                    {
                        // Unload element
                        if (this.obj115 != null)
                        {
                            // UnloadObject is called only while a live reference exists; the
                            // disconnect below runs in either case, so the references are cleared
                            // even when nothing was loaded.
                            global::Microsoft.UI.Xaml.Markup.XamlMarkupHelper.UnloadObject(this.obj115);
                        }
                        DisconnectUnloadedObject(115 /* obj115 */);
                    }
                }
                else
                {
                    throw new global::System.ArgumentException("Invalid connectionId.");
                }
            }
            /// <summary>
            /// Returns true and adopts the item when it is non-null; a null item returns false and
            /// leaves the previous card in dataRoot. A non-null item that is not a FamilyMemberCard
            /// makes the cast throw.
            /// </summary>
            public bool SetDataRoot(global::System.Object newDataRoot)
            {
                // Releasing listeners first unsubscribes from the old card, so after the swap no
                // change on that card can still reach this binding object.
                this.bindingsTracking.ReleaseAllListeners();
                // Set the DataRoot property for all the loaded DataTemplate components
                // Get the binding object for the data item
                if (newDataRoot != null)
                {
                    // Only dataRoot is replaced here; the PropertyChanged subscription to the new
                    // card is made later, when Update_ calls UpdateChildListeners_.
                    this.dataRoot = (global::AlriTra.Models.FamilyMemberCard)newDataRoot;
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Holds the root element only weakly; LookupConverter reads its resources once and
            /// then drops the reference.
            /// </summary>
            public void SetConverterLookupRoot(global::Microsoft.UI.Xaml.FrameworkElement rootElement)
            {
                this.converterLookupRoot = new global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement>(rootElement);
            }
            /// <summary>
            /// Resolves a converter by key, looking first in the root element's resources and then
            /// in the application resources. The resource dictionary is cached on the first call,
            /// so later lookups cost only a dictionary search.
            /// </summary>
            public global::Microsoft.UI.Xaml.Data.IValueConverter LookupConverter(string key)
            {
                if (this.localResources == null)
                {
                    global::Microsoft.UI.Xaml.FrameworkElement frameworkElementResolver;
                    this.converterLookupRoot.TryGetTarget(out frameworkElementResolver);
                    // The Resources collection is captured on the first lookup; resources added to
                    // the root element later are still seen, because the same collection object is
                    // kept.
                    this.localResources = frameworkElementResolver.Resources;
                    // Once the dictionary is cached, the weak reference is not needed and is
                    // cleared; it is not read again while localResources is set.
                    this.converterLookupRoot = null; // not needed any more

                }
                // A key found locally wins over an application resource of the same name. The
                // stored value must implement IValueConverter, or the cast throws.
                return (this.localResources.ContainsKey(key)? (global::Microsoft.UI.Xaml.Data.IValueConverter)this.localResources[key] : (global::Microsoft.UI.Xaml.Data.IValueConverter)global::Microsoft.UI.Xaml.Application.Current.Resources[key]);
            }
            /// <summary>
            /// Apply bindings with Phase greater or equal to the specified argument
            /// </summary>
            private void CompleteUpdate(int phase)
            {
                // Drains the queue in arrival order, so a load requested after an unload for the
                // same element ends with the element loaded; the phase argument is not read.
                while(this.UnloadedElementsToUpdate.Count > 0)
                {
                    UpdateUnloadedElement(this.UnloadedElementsToUpdate.Dequeue());
                }
            }
            /// <summary>
            /// Update_
            /// </summary>
            private void Update_(global::AlriTra.Models.FamilyMemberCard obj, int phase)
            {
                // Runs before the null check so the PropertyChanged subscription always follows
                // the item: it unsubscribes from the previous dataRoot and, for a non-null obj,
                // subscribes to obj and stores it as dataRoot. Calling it again with the same card
                // leaves exactly one subscription, because the handler is removed before it is
                // added again.
                this.bindingsTracking.UpdateChildListeners_(obj);
                if (obj != null)
                {
                    // A non-null card pushes every bound property in a fixed order, with the
                    // selection state first.
                    if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                        this.Update_IsSelected(obj.IsSelected, phase);
                            this.Update_Name(obj.Name, phase);
                            this.Update_HasPendingTimeRequests(obj.HasPendingTimeRequests, phase);
                            this.Update_HasPendingQuestApprovals(obj.HasPendingQuestApprovals, phase);
                            this.Update_IsGamingNearlyOut(obj.IsGamingNearlyOut, phase);
                            this.Update_ActiveElsewhereTooltip(obj.ActiveElsewhereTooltip, phase);
                            this.Update_IsActiveInOtherFamily(obj.IsActiveInOtherFamily, phase);
                            this.Update_PendingQuestApprovalText(obj.PendingQuestApprovalText, phase);
                            this.Update_PendingTimeRequestText(obj.PendingTimeRequestText, phase);
                            this.Update_ScreenTimeShortText(obj.ScreenTimeShortText, phase);
                            this.Update_IsNotSelected(obj.IsNotSelected, phase);
                            this.Update_Week(obj.Week, phase);
                            this.Update_RailGamingMinutes(obj.RailGamingMinutes, phase);
                            this.Update_RailOtherMinutes(obj.RailOtherMinutes, phase);
                            this.Update_RailLeftMinutes(obj.RailLeftMinutes, phase);
                            this.Update_RailGamingCapFraction(obj.RailGamingCapFraction, phase);
                            this.Update_UsedSummaryText(obj.UsedSummaryText, phase);
                            this.Update_TimeBankPausedBadgeText(obj.TimeBankPausedBadgeText, phase);
                            this.Update_ShowTimeBankPausedBadge(obj.ShowTimeBankPausedBadge, phase);
                            this.Update_Role(obj.Role, phase);
                            this.Update_ProfilePictureUrl(obj.ProfilePictureUrl, phase);
                            this.Update_Initials(obj.Initials, phase);
                    }
                }
                else
                {
                    // With no card, only the Week targets are reset to placeholders; the other
                    // targets keep whatever values they last received.
                    if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                        this.UpdateFallback_Week(phase);
                    }
                }
                // Unlike the property writes, the Tag writes also run for the ALL_BINDINGS_UPDATED
                // flag, and they run even when obj is null, so these five elements always carry
                // the current card object, or null, in Tag.
                if ((phase & (NOT_PHASED | DATA_CHANGED | ALL_BINDINGS_UPDATED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj86, obj, null);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj90, obj, null);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj91, obj, null);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj92, obj, null);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj94, obj, null);
                }
                // Queued element loads and unloads run last, after every value for this update has
                // been written.
                CompleteUpdate( phase);
            }
            /// <summary>
            /// Drives three things from IsSelected: the visibility of elements 87 and 100, the
            /// checked state of element 86, and whether the SelectedAvatar element is loaded at
            /// all.
            /// </summary>
            private void Update_IsSelected(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        // True maps to Visible and false to Collapsed, with no converter. Element
                        // 100 also receives ScreenTimeShortText, while element 99 shows the same
                        // text only when IsNotSelected, so one of the two text blocks is visible
                        // at a time if the card keeps those two flags opposite.
                        this.Update_IsSelected_Cast_IsSelected_To_Visibility(obj ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed, phase);
                }
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(this.obj86, obj, null);
                        // The desired load state is recorded before acting on it, so a load or
                        // unload request applied later from the queue follows the latest
                        // IsSelected value.
                        this.obj115LoadDeferredValue = obj;
                        // Example: IsSelected false hides elements 87 and 100, unchecks element
                        // 86, unloads SelectedAvatar, and saves element 118's current text into
                        // the deferred field.
                        if (obj)
                        {
                            // Instantiate deferred element
                            ((global::Microsoft.UI.Xaml.FrameworkElement)( this.obj85.Target as global::Microsoft.UI.Xaml.Controls.Grid)).FindName("SelectedAvatar");
                        }
                        else
                        {
                            // Unload element
                            if (this.obj115 != null)
                            {
                                global::Microsoft.UI.Xaml.Markup.XamlMarkupHelper.UnloadObject(this.obj115);
                            }
                            DisconnectUnloadedObject(115 /* obj115 */);
                        }
                }
            }
            /// <summary>
            /// The same Name string sets both the automation name of element 86 and the visible
            /// text of element 111.
            /// </summary>
            private void Update_Name(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Automation_AutomationProperties_Name(this.obj86, obj, null);
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj111, obj, null);
                }
            }
            /// <summary>
            /// Both elements receive the same Visibility value, so they are shown and hidden
            /// together.
            /// </summary>
            private void Update_IsSelected_Cast_IsSelected_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj87, obj);
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj100, obj);
                }
            }
            private void Update_HasPendingTimeRequests(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        this.Update_HasPendingTimeRequests_Cast_HasPendingTimeRequests_To_Visibility(obj ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed, phase);
                }
            }
            /// <summary>
            /// Element 93 is visible only while the card reports pending time requests.
            /// </summary>
            private void Update_HasPendingTimeRequests_Cast_HasPendingTimeRequests_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj93, obj);
                }
            }
            private void Update_HasPendingQuestApprovals(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        this.Update_HasPendingQuestApprovals_Cast_HasPendingQuestApprovals_To_Visibility(obj ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed, phase);
                }
            }
            /// <summary>
            /// Element 94 receives both this visibility and, in Update_, the card object as its
            /// Tag.
            /// </summary>
            private void Update_HasPendingQuestApprovals_Cast_HasPendingQuestApprovals_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj94, obj);
                }
            }
            private void Update_IsGamingNearlyOut(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        this.Update_IsGamingNearlyOut_Cast_IsGamingNearlyOut_To_Visibility(obj ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed, phase);
                }
            }
            /// <summary>
            /// Element 95 appears only while IsGamingNearlyOut is true.
            /// </summary>
            private void Update_IsGamingNearlyOut_Cast_IsGamingNearlyOut_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj95, obj);
                }
            }
            /// <summary>
            /// Element 96 gets its tooltip from this string and its visibility from
            /// IsActiveInOtherFamily, so the tooltip only matters while the element is shown.
            /// </summary>
            private void Update_ActiveElsewhereTooltip(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToolTipService_ToolTip(this.obj96, obj, null);
                }
            }
            private void Update_IsActiveInOtherFamily(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        this.Update_IsActiveInOtherFamily_Cast_IsActiveInOtherFamily_To_Visibility(obj ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed, phase);
                }
            }
            private void Update_IsActiveInOtherFamily_Cast_IsActiveInOtherFamily_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj96, obj);
                }
            }
            /// <summary>
            /// The text is written whether or not element 94 is visible; its visibility is set
            /// separately from HasPendingQuestApprovals.
            /// </summary>
            private void Update_PendingQuestApprovalText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj97, obj, null);
                }
            }
            /// <summary>
            /// The text is written unconditionally; whether the user sees it depends on the
            /// separate HasPendingTimeRequests visibility binding.
            /// </summary>
            private void Update_PendingTimeRequestText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj98, obj, null);
                }
            }
            /// <summary>
            /// One string feeds two text blocks, element 99 and element 100, which the two
            /// selection flags show or hide separately.
            /// </summary>
            private void Update_ScreenTimeShortText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj99, obj, null);
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj100, obj, null);
                }
            }
            private void Update_IsNotSelected(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        this.Update_IsNotSelected_Cast_IsNotSelected_To_Visibility(obj ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed, phase);
                }
            }
            /// <summary>
            /// Element 99 is hidden while the card is selected, assuming the card keeps
            /// IsNotSelected as the opposite of IsSelected.
            /// </summary>
            private void Update_IsNotSelected_Cast_IsNotSelected_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj99, obj);
                }
            }
            /// <summary>
            /// Pushes the four weekly-summary values from the nested Week object. When Week is
            /// null, every dependent target is reset to a placeholder so no value from the previous
            /// card stays on screen.
            /// </summary>
            private void Update_Week(global::AlriTra.Models.WeeklySummaryView obj, int phase)
            {
                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                            this.Update_Week_ScreenTotalText(obj.ScreenTotalText, phase);
                            this.Update_Week_RowChangeText(obj.RowChangeText, phase);
                            this.Update_Week_MiniBars(obj.MiniBars, phase);
                            this.Update_Week_RowCaption(obj.RowCaption, phase);
                    }
                }
                else
                {
                    // Each of the four fallbacks below repeats the same mask test and then calls
                    // the matching fallback writer.
                    if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                            this.UpdateFallback_Week_ScreenTotalText(phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                            this.UpdateFallback_Week_RowChangeText(phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                            this.UpdateFallback_Week_MiniBars(phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                    {
                            this.UpdateFallback_Week_RowCaption(phase);
                    }
                }
            }
            private void Update_Week_ScreenTotalText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj101, obj, null);
                }
            }
            private void Update_Week_RowChangeText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj102, obj, null);
                }
            }
            /// <summary>
            /// Each of the four DayRail values goes to element 103 as a plain double; this method
            /// passes the value unchanged, with no rounding or range check.
            /// </summary>
            private void Update_RailGamingMinutes(double obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_AlriTra_Views_Controls_DayRail_GamingMinutes(this.obj103, obj);
                }
            }
            private void Update_RailOtherMinutes(double obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_AlriTra_Views_Controls_DayRail_OtherMinutes(this.obj103, obj);
                }
            }
            private void Update_RailLeftMinutes(double obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_AlriTra_Views_Controls_DayRail_LeftMinutes(this.obj103, obj);
                }
            }
            /// <summary>
            /// The fraction is forwarded as received; this method clamps nothing to the range from
            /// 0 to 1.
            /// </summary>
            private void Update_RailGamingCapFraction(double obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_AlriTra_Views_Controls_DayRail_GamingCapFraction(this.obj103, obj);
                }
            }
            private void Update_UsedSummaryText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj104, obj, null);
                }
            }
            /// <summary>
            /// Setting ItemsSource to the card's list swaps the whole collection; a null list
            /// leaves the items control with no items.
            /// </summary>
            private void Update_Week_MiniBars(global::System.Collections.Generic.IReadOnlyList<global::AlriTra.Models.WeeklyMiniBar> obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(this.obj105, obj, null);
                }
            }
            private void Update_Week_RowCaption(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj106, obj, null);
                }
            }
            /// <summary>
            /// The same badge text is used as the automation name of element 112 and as the visible
            /// text of element 114.
            /// </summary>
            private void Update_TimeBankPausedBadgeText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Automation_AutomationProperties_Name(this.obj112, obj, null);
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj114, obj, null);
                }
            }
            private void Update_ShowTimeBankPausedBadge(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        this.Update_ShowTimeBankPausedBadge_Cast_ShowTimeBankPausedBadge_To_Visibility(obj ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed, phase);
                }
            }
            /// <summary>
            /// Element 112 carries both this visibility and the automation name set from the badge
            /// text.
            /// </summary>
            private void Update_ShowTimeBankPausedBadge_Cast_ShowTimeBankPausedBadge_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj112, obj);
                }
            }
            private void Update_Role(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj113, obj, null);
                }
            }
            /// <summary>
            /// One URL string feeds two converters found by resource key on each call: one decides
            /// element 116's visibility, the other builds element 117's image source.
            /// </summary>
            private void Update_ProfilePictureUrl(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        // The converter result is cast to Visibility, so a converter that returns
                        // any other type makes this cast throw.
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj116, (global::Microsoft.UI.Xaml.Visibility) LookupConverter("StringToVisibilityConverter").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Media_ImageBrush_ImageSource(this.obj117, (global::Microsoft.UI.Xaml.Media.ImageSource) LookupConverter("StringToImageSourceConverter").Convert(obj, typeof(global::Microsoft.UI.Xaml.Media.ImageSource), null, null), null);
                }
            }
            /// <summary>
            /// Element 118 can be absent while SelectedAvatar is unloaded, so the value then goes
            /// to the deferred field instead of being lost; element 119 is written in every case.
            /// </summary>
            private void Update_Initials(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        // A non-null reference means the avatar is loaded and its text can be set
                        // directly.
                        if (this.obj118 != null)
                        {
                            XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj118, obj, null);
                        }
                        else
                        {
                            // This stored value matches what DisconnectUnloadedObject saves,
                            // keeping the initials for the element once it exists again.
                            this.obj118TextDeferredValue = obj;
                        }
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj119, obj, null);
                }
            }
            /// <summary>
            /// Used when the card itself is null, so the Week targets still get placeholders. This
            /// method checks no phase itself; each callee applies its own mask test.
            /// </summary>
            private void UpdateFallback_Week(int phase)
            {
                    this.UpdateFallback_Week_ScreenTotalText(phase);
                    this.UpdateFallback_Week_RowChangeText(phase);
                    this.UpdateFallback_Week_MiniBars(phase);
                    this.UpdateFallback_Week_RowCaption(phase);
            }
            private void UpdateFallback_Week_ScreenTotalText(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        // The total text shows a dash placeholder rather than blank text, while
                        // the change text and caption below are cleared to empty strings.
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj101, "—", null);
                }
            }
            private void UpdateFallback_Week_RowChangeText(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj102, "", null);
                }
            }
            private void UpdateFallback_Week_MiniBars(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        // default of the list type is null, so the items control is left with no
                        // item source.
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(this.obj105, default(global::System.Collections.Generic.IReadOnlyList<global::AlriTra.Models.WeeklyMiniBar>), null);
                }
            }
            private void UpdateFallback_Week_RowCaption(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED)) != 0)
                {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj106, "", null);
                }
            }
            /// <summary>
            /// Holds the PropertyChanged subscription for the bound card apart from the binding
            /// object. It refers back to the binding object only through a weak reference, so the
            /// subscription on the card does not keep the binding object alive.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            private class OverviewPage_obj85_BindingsTracking
            {
                /// <summary>
                /// Reference to the binding object (the actual DataTemplate's binding object)
                /// on which the event handler is registered
                /// </summary>
                private global::System.WeakReference<OverviewPage.OverviewPage_obj85_Bindings> weakRefToBindingObj; 
                /// <summary>
                /// Only a weak reference is created, so this helper never decides how long the
                /// binding object lives.
                /// </summary>
                public OverviewPage_obj85_BindingsTracking(OverviewPage.OverviewPage_obj85_Bindings obj)
                {
                    this.weakRefToBindingObj = new global::System.WeakReference<OverviewPage.OverviewPage_obj85_Bindings>(obj);
                }
                /// <summary>
                /// Returns the binding object while it is still alive. Once it has been collected,
                /// the weak reference is cleared and null is returned on this and every later call.
                /// </summary>
                public OverviewPage.OverviewPage_obj85_Bindings TryGetBindingObject()
                {
                    OverviewPage.OverviewPage_obj85_Bindings bindingObject = null;
                    if(this.weakRefToBindingObj != null)
                    {
                        this.weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if(bindingObject == null)
                        {
                            // Clearing the reference lets later calls skip TryGetTarget and return
                            // null at once.
                            this.weakRefToBindingObj = null;
                            this.ReleaseAllListeners();
                        }
                    }
                    return bindingObject; 
                }
                /// <summary>
                /// Passing null to UpdateChildListeners_ unsubscribes from the current dataRoot and
                /// subscribes to nothing, while dataRoot itself keeps its last value.
                /// </summary>
                public void ReleaseAllListeners()
                {
                    UpdateChildListeners_(null);
                }
                /// <summary>
                /// Handles a change on the bound card: an empty or null property name refreshes
                /// every binding, a known name refreshes only its own binding, and an unknown name
                /// changes nothing. In each case, queued element loads and unloads are applied at
                /// the end.
                /// </summary>
                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    OverviewPage.OverviewPage_obj85_Bindings bindings = TryGetBindingObject();
                    if (bindings !=  null)
                    {
                        string propName = e.PropertyName;
                        // The sender is read as a FamilyMemberCard; any other sender gives null,
                        // which leaves only the Week fallback branches with anything to do.
                        AlriTra.Models.FamilyMemberCard obj = sender as AlriTra.Models.FamilyMemberCard;
                        // An empty or null name is taken to mean that all properties may have
                        // changed, so each bound property is pushed again in the same order
                        // Update_ uses.
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (obj != null)
                            {
                                bindings.Update_IsSelected(obj.IsSelected, DATA_CHANGED);
                                bindings.Update_Name(obj.Name, DATA_CHANGED);
                                bindings.Update_HasPendingTimeRequests(obj.HasPendingTimeRequests, DATA_CHANGED);
                                bindings.Update_HasPendingQuestApprovals(obj.HasPendingQuestApprovals, DATA_CHANGED);
                                bindings.Update_IsGamingNearlyOut(obj.IsGamingNearlyOut, DATA_CHANGED);
                                bindings.Update_ActiveElsewhereTooltip(obj.ActiveElsewhereTooltip, DATA_CHANGED);
                                bindings.Update_IsActiveInOtherFamily(obj.IsActiveInOtherFamily, DATA_CHANGED);
                                bindings.Update_PendingQuestApprovalText(obj.PendingQuestApprovalText, DATA_CHANGED);
                                bindings.Update_PendingTimeRequestText(obj.PendingTimeRequestText, DATA_CHANGED);
                                bindings.Update_ScreenTimeShortText(obj.ScreenTimeShortText, DATA_CHANGED);
                                bindings.Update_IsNotSelected(obj.IsNotSelected, DATA_CHANGED);
                                bindings.Update_Week(obj.Week, DATA_CHANGED);
                                bindings.Update_RailGamingMinutes(obj.RailGamingMinutes, DATA_CHANGED);
                                bindings.Update_RailOtherMinutes(obj.RailOtherMinutes, DATA_CHANGED);
                                bindings.Update_RailLeftMinutes(obj.RailLeftMinutes, DATA_CHANGED);
                                bindings.Update_RailGamingCapFraction(obj.RailGamingCapFraction, DATA_CHANGED);
                                bindings.Update_UsedSummaryText(obj.UsedSummaryText, DATA_CHANGED);
                                bindings.Update_TimeBankPausedBadgeText(obj.TimeBankPausedBadgeText, DATA_CHANGED);
                                bindings.Update_ShowTimeBankPausedBadge(obj.ShowTimeBankPausedBadge, DATA_CHANGED);
                                bindings.Update_Role(obj.Role, DATA_CHANGED);
                                bindings.Update_ProfilePictureUrl(obj.ProfilePictureUrl, DATA_CHANGED);
                                bindings.Update_Initials(obj.Initials, DATA_CHANGED);
                            }
                            else
                            {
                                // Without a card only the Week placeholders are written, matching
                                // the null branch of Update_.
                                bindings.UpdateFallback_Week( DATA_CHANGED);
                            }
                        }
                        else
                        {
                            // Each case name must match the card's property name exactly, because
                            // any property name without a case here updates nothing.
                            switch(propName)
                            {
                                case "IsSelected":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_IsSelected(obj.IsSelected, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "Name":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_Name(obj.Name, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasPendingTimeRequests":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_HasPendingTimeRequests(obj.HasPendingTimeRequests, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "HasPendingQuestApprovals":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_HasPendingQuestApprovals(obj.HasPendingQuestApprovals, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "IsGamingNearlyOut":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_IsGamingNearlyOut(obj.IsGamingNearlyOut, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ActiveElsewhereTooltip":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_ActiveElsewhereTooltip(obj.ActiveElsewhereTooltip, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "IsActiveInOtherFamily":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_IsActiveInOtherFamily(obj.IsActiveInOtherFamily, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "PendingQuestApprovalText":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_PendingQuestApprovalText(obj.PendingQuestApprovalText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "PendingTimeRequestText":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_PendingTimeRequestText(obj.PendingTimeRequestText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ScreenTimeShortText":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_ScreenTimeShortText(obj.ScreenTimeShortText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "IsNotSelected":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_IsNotSelected(obj.IsNotSelected, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                // Week is the only case with an else branch: a sender that is not
                                // a card resets the weekly-summary placeholders, while every other
                                // case then does nothing.
                                case "Week":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_Week(obj.Week, DATA_CHANGED);
                                        }
                                        else
                                        {
                                            bindings.UpdateFallback_Week( DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "RailGamingMinutes":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_RailGamingMinutes(obj.RailGamingMinutes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "RailOtherMinutes":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_RailOtherMinutes(obj.RailOtherMinutes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "RailLeftMinutes":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_RailLeftMinutes(obj.RailLeftMinutes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "RailGamingCapFraction":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_RailGamingCapFraction(obj.RailGamingCapFraction, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "UsedSummaryText":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_UsedSummaryText(obj.UsedSummaryText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "TimeBankPausedBadgeText":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_TimeBankPausedBadgeText(obj.TimeBankPausedBadgeText, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ShowTimeBankPausedBadge":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_ShowTimeBankPausedBadge(obj.ShowTimeBankPausedBadge, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "Role":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_Role(obj.Role, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ProfilePictureUrl":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_ProfilePictureUrl(obj.ProfilePictureUrl, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "Initials":
                                    {
                                        if (obj != null)
                                        {
                                            bindings.Update_Initials(obj.Initials, DATA_CHANGED);
                                        }
                                    }
                                    break;
                            }
                        }
                            // Runs even when the property name matched no case, so queued element
                            // loads and unloads are never left waiting.
                            bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                /// <summary>
                /// Moves the single PropertyChanged subscription onto obj and stores obj as
                /// dataRoot. The order matters: unsubscribing from the old card first prevents a
                /// stale card from driving updates and avoids a second handler when obj is the same
                /// card. If the binding object has been collected, nothing changes.
                /// </summary>
                public void UpdateChildListeners_(AlriTra.Models.FamilyMemberCard obj)
                {
                    OverviewPage.OverviewPage_obj85_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        // The cast assumes the card type implements INotifyPropertyChanged; the
                        // cast throws if it does not.
                        if (bindings.dataRoot != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged) bindings.dataRoot).PropertyChanged -= PropertyChanged_;
                        }
                        if (obj != null)
                        {
                            // dataRoot is written here as well as in SetDataRoot, so after any
                            // Update_ with a non-null card, dataRoot is that card and the
                            // subscription belongs to it.
                            bindings.dataRoot = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged) obj).PropertyChanged += PropertyChanged_;
                        }
                    }
                }
            }
        }
    }
}
