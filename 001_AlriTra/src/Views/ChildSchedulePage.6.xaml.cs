/*
 * Keeps the controls of one day row in the child schedule list in step with a DayScheduleItem, and
 * also holds the page-level binding object that references the page's own elements. A row pass
 * starts in Update_, reached from Update, from DataContextChangedHandler or from ProcessBindings
 * as the list realizes a container. That pass pushes plain values straight to controls and queues
 * helper-computed values in PendingFunctionBindings, and CompleteUpdate then runs each queued
 * helper once. The tracking object listens to the item's PropertyChanged and replays
 * single-property updates with DATA_CHANGED, while two ComboBox callbacks write the chosen
 * duration options back to the item.
 */
#pragma warning disable CS1591

namespace AlriTra.Views
{
    public sealed partial class ChildSchedulePage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class ChildSchedulePage_obj171_Bindings: 
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector
            , global::AlriTra.Views.ChildSchedulePage.IChildSchedulePage_Bindings
        {
            /// <summary>
            /// Bit 30, separate from the per-phase bits 1 &lt;&lt; phase. It marks passes that come
            /// from a PropertyChanged notification rather than from a full or phased refresh.
            /// </summary>
            private const int DATA_CHANGED = 1073741824;
            
            // Update methods for each path node used in binding steps.
            private void Update_(global::AlriTra.Models.DayScheduleItem obj, int phase)
            {
                // Moves the PropertyChanged subscription from the current dataRoot to obj and
                // makes obj the new dataRoot. With null it only unsubscribes and leaves dataRoot
                // as it was, and the helper queues at the end of this method still read dataRoot
                // through TryGet_, not obj.
                bindingsTracking.UpdateChildListeners_(obj);
                if (obj != null)
                {
                    // Values that can change at runtime are refreshed on a full pass, on phase 0
                    // and on DATA_CHANGED. Example: ProcessBindings with phase 1 gives 1 << 1 = 2,
                    // which matches none of these masks, so that pass sets nothing here.
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        // Several of these child updates queue the same helper. The keyed queue
                        // keeps one entry per helper, so GetTodayRowBackground, queued by IsToday,
                        // by ScheduleRowRenderTick and again below, still runs only once in
                        // CompleteUpdate.
                        Update_IsToday(obj.IsToday, phase);
                        Update_ScheduleRowRenderTick(obj.ScheduleRowRenderTick, phase);
                        Update_ScreenLimitOptions(obj.ScreenLimitOptions, phase);
                        Update_ScreenTimeLimitOption(obj.ScreenTimeLimitOption, phase);
                        Update_GameLimitOptions(obj.GameLimitOptions, phase);
                        Update_GameTimeLimitOption(obj.GameTimeLimitOption, phase);
                        Update_GameTimeLimitMinutes(obj.GameTimeLimitMinutes, phase);
                        Update_ScreenTimeLimitMinutes(obj.ScreenTimeLimitMinutes, phase);
                    }
                    // DayName is pushed only on a full pass or phase 0. DATA_CHANGED is left out
                    // here and the property-change switch has no DayName case, so a later change
                    // to the name shows only after the next full or phase-0 pass.
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_DayName(obj.DayName, phase);
                    }
                }
                // These are queued even when obj is null, so the helpers are still evaluated
                // against whatever dataRoot holds. Each Invoke_ method returns without setting
                // anything when TryGet_ finds no item.
                Update_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayRowBackground_577204557(phase);
                Update_AlriTra_Helpers_DayScheduleHelper_M_GetValidationVisibility_47433944(phase);
                Update_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayDotFill_3853536509(phase);
                // The queued helpers run only now, after every direct setter above, so each one
                // reads its inputs from the item once per pass.
                CompleteUpdate(phase);
            }
            /// <summary>
            /// IsToday feeds two helpers, so a change queues both. The value itself is not stored
            /// here, because the Invoke_ methods re-read it through TryGet_IsToday.
            /// </summary>
            private void Update_IsToday(bool obj, int phase)
            {
                Update_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayRowBackground_577204557(phase);
                Update_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayDotFill_3853536509(phase);
            }
            /// <summary>
            /// The tick is only an input to the row background helper. A change notification for it
            /// recomputes and re-applies the background even when IsToday has not changed.
            /// </summary>
            private void Update_ScheduleRowRenderTick(int obj, int phase)
            {
                Update_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayRowBackground_577204557(phase);
            }
            /// <summary>
            /// Queues the helper rather than running it, keyed by helper name. Repeated calls in
            /// one pass overwrite the same entry instead of running the helper several times.
            /// </summary>
            private void Update_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayRowBackground_577204557(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                PendingFunctionBindings["AlriTra_Helpers_ScheduleUiHelper_M_GetTodayRowBackground_577204557"] = new InvokeFunctionDelegate(Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayRowBackground_577204557);
                }
            }
            /// <summary>
            /// Replaces the option list of obj172. Update_ calls this before
            /// Update_ScreenTimeLimitOption, so the selection is applied against the new items.
            /// </summary>
            private void Update_ScreenLimitOptions(global::System.Collections.Generic.IReadOnlyList<global::AlriTra.Models.SchedulePresets.DurationOption> obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // Binding => ItemsSource => on_property_changed/update_element_property
                    ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(obj172, obj, null);
                }
            }
            /// <summary>
            /// Sets SelectedItem on obj172. The SelectedItem callback registered by
            /// RegisterTwoWayListener_172 may then write the same value back through
            /// UpdateTwoWay_172_SelectedItem when initialized is true.
            /// </summary>
            private void Update_ScreenTimeLimitOption(global::AlriTra.Models.SchedulePresets.DurationOption obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // Binding => SelectedItem => on_property_changed/update_element_property
                    ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_Selector_SelectedItem(obj172, obj, null);
                }
            }
            /// <summary>
            /// Same as the screen pair, but for obj173. Its list is likewise set before its
            /// selection in Update_.
            /// </summary>
            private void Update_GameLimitOptions(global::System.Collections.Generic.IReadOnlyList<global::AlriTra.Models.SchedulePresets.DurationOption> obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // Binding => ItemsSource => on_property_changed/update_element_property
                    ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(obj173, obj, null);
                }
            }
            /// <summary>
            /// Selection push for obj173, which writes back through UpdateTwoWay_173_SelectedItem
            /// in the same way as the screen option.
            /// </summary>
            private void Update_GameTimeLimitOption(global::AlriTra.Models.SchedulePresets.DurationOption obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // Binding => SelectedItem => on_property_changed/update_element_property
                    ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_Selector_SelectedItem(obj173, obj, null);
                }
            }
            /// <summary>
            /// Both minute values feed one validation helper. Either change re-queues it, and when
            /// it runs it reads both current values.
            /// </summary>
            private void Update_GameTimeLimitMinutes(int obj, int phase)
            {
                Update_AlriTra_Helpers_DayScheduleHelper_M_GetValidationVisibility_47433944(phase);
            }
            private void Update_ScreenTimeLimitMinutes(int obj, int phase)
            {
                Update_AlriTra_Helpers_DayScheduleHelper_M_GetValidationVisibility_47433944(phase);
            }
            /// <summary>
            /// Queued on full, phase-0 and DATA_CHANGED passes, so the validation element follows
            /// edits to either limit.
            /// </summary>
            private void Update_AlriTra_Helpers_DayScheduleHelper_M_GetValidationVisibility_47433944(int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                PendingFunctionBindings["AlriTra_Helpers_DayScheduleHelper_M_GetValidationVisibility_47433944"] = new InvokeFunctionDelegate(Invoke_AlriTra_Helpers_DayScheduleHelper_M_GetValidationVisibility_47433944);
                }
            }
            /// <summary>
            /// Unlike the row background, the dot fill is queued only on full or phase-0 passes. An
            /// IsToday notification carrying DATA_CHANGED queues the background but not this, so
            /// the dot keeps its earlier fill until the next full or phase-0 pass.
            /// </summary>
            private void Update_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayDotFill_3853536509(int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                PendingFunctionBindings["AlriTra_Helpers_ScheduleUiHelper_M_GetTodayDotFill_3853536509"] = new InvokeFunctionDelegate(Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayDotFill_3853536509);
                }
            }
            private void Update_DayName(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    // Binding => Text => on_property_changed/update_element_property
                    ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj176, obj, null);
                }
            }
            /// <summary>
            /// Writes the screen ComboBox selection back to the item. The initialized guard keeps
            /// selection changes made during setup from reaching the item, and the null guard
            /// covers a container with no item yet. SelectedItem must be a DurationOption or null,
            /// because the direct cast throws InvalidCastException for anything else.
            /// </summary>
            private void UpdateTwoWay_172_SelectedItem()
            {
                if (initialized && dataRoot != null)
                {
                    dataRoot.ScreenTimeLimitOption = (global::AlriTra.Models.SchedulePresets.DurationOption)obj172.SelectedItem;
                }
            }
            /// <summary>
            /// Game-limit counterpart of the method above. It writes obj173's selection to
            /// GameTimeLimitOption under the same guards and cast rule.
            /// </summary>
            private void UpdateTwoWay_173_SelectedItem()
            {
                if (initialized && dataRoot != null)
                {
                    dataRoot.GameTimeLimitOption = (global::AlriTra.Models.SchedulePresets.DurationOption)obj173.SelectedItem;
                }
            }
            /// <summary>
            /// These TryGet_ helpers supply arguments to the Invoke_ methods. Each returns false
            /// with the default value when there is no item, and the caller then skips its helper
            /// and leaves the control untouched.
            /// </summary>
            private bool TryGet_IsToday(out bool val)
            {
                global::AlriTra.Models.DayScheduleItem val_gen = default;
                if (TryGet_(out val_gen) && val_gen != null)
                {
                    val = val_gen.IsToday;
                    return true;
                }
                val = default;
                return false;
            }
            /// <summary>
            /// Always succeeds and returns dataRoot as is, possibly null. Each caller does its own
            /// null check, so every read goes through the current root, not through the item passed
            /// to Update_.
            /// </summary>
            private bool TryGet_(out global::AlriTra.Models.DayScheduleItem val)
            {
                val = dataRoot;
                return true;
            }
            private bool TryGet_ScheduleRowRenderTick(out int val)
            {
                global::AlriTra.Models.DayScheduleItem val_gen = default;
                if (TryGet_(out val_gen) && val_gen != null)
                {
                    val = val_gen.ScheduleRowRenderTick;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_GameTimeLimitMinutes(out int val)
            {
                global::AlriTra.Models.DayScheduleItem val_gen = default;
                if (TryGet_(out val_gen) && val_gen != null)
                {
                    val = val_gen.GameTimeLimitMinutes;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_ScreenTimeLimitMinutes(out int val)
            {
                global::AlriTra.Models.DayScheduleItem val_gen = default;
                if (TryGet_(out val_gen) && val_gen != null)
                {
                    val = val_gen.ScreenTimeLimitMinutes;
                    return true;
                }
                val = default;
                return false;
            }
            /// <summary>
            /// Computes the row background from IsToday and ScheduleRowRenderTick. If either input
            /// is unavailable it returns before calling the helper, so the Border keeps its
            /// previous background.
            /// </summary>
            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayRowBackground_577204557(int phase)
            {
                bool p0;
                if (!TryGet_IsToday(out p0))
                {
                    return;
                }
                int p1;
                if (!TryGet_ScheduleRowRenderTick(out p1))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Media.Brush obj = global::AlriTra.Helpers.ScheduleUiHelper.GetTodayRowBackground(p0, p1);
                // The phase is checked again because the delegate is invoked with the phase of the
                // pass that queued it.
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // BackgroundBinding => Background => update_property_element/update_element_property
                    if (obj171.Target as global::Microsoft.UI.Xaml.Controls.Border != null)
                    {
                        ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Border_Background(obj171.Target as global::Microsoft.UI.Xaml.Controls.Border, obj, null);
                    }
                }
            }
            /// <summary>
            /// Validation visibility depends on game minutes and screen minutes, passed in that
            /// order. With no item there is no helper call and obj174 is left as it was.
            /// </summary>
            private void Invoke_AlriTra_Helpers_DayScheduleHelper_M_GetValidationVisibility_47433944(int phase)
            {
                int p0;
                if (!TryGet_GameTimeLimitMinutes(out p0))
                {
                    return;
                }
                int p1;
                if (!TryGet_ScreenTimeLimitMinutes(out p1))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility obj = global::AlriTra.Helpers.DayScheduleHelper.GetValidationVisibility(p0, p1);
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // Binding => Visibility => on_property_changed/update_element_property
                    ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj174, obj);
                }
            }
            /// <summary>
            /// The dot fill depends on IsToday alone and is set on obj175, a Shape, through Fill.
            /// </summary>
            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTodayDotFill_3853536509(int phase)
            {
                bool p0;
                if (!TryGet_IsToday(out p0))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Media.Brush obj = global::AlriTra.Helpers.ScheduleUiHelper.GetTodayDotFill(p0);
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    // Binding => Fill => on_property_changed/update_element_property
                    ChildSchedulePage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Shapes_Shape_Fill(obj175, obj, null);
                }
            }
            /// <summary>
            /// Swaps in a fresh dictionary before running the queued helpers. Anything queued while
            /// they run goes into the new queue for a later pass instead of changing the collection
            /// being enumerated, which would throw. An empty queue, as after an unknown property
            /// name, runs nothing.
            /// </summary>
            private void CompleteUpdate(int phase)
            {
                var concreteFunctionBindings = PendingFunctionBindings;
                PendingFunctionBindings = new global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate>();
                foreach (var invokeFunctionDelegate in concreteFunctionBindings.Values)
                {
                    invokeFunctionDelegate.Invoke(phase);
                }
            }
            /// <summary>
            /// Signature of the queued helpers. Each gets the phase of the pass that queued it and
            /// checks that phase again before setting its control.
            /// </summary>
            private delegate void InvokeFunctionDelegate(int phase);
            // DataContextChangedHandler for x:Bind of x:DataType.
            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {
                // A null new context is ignored: SetDataRoot returns false, the old item stays as
                // dataRoot and no update runs. ProcessBindings detaches this handler the first
                // time it handles phase 0.
                if (SetDataRoot(args.NewValue))
                {
                    Update();
                }
            }
            
            /// <summary>
            /// Only the ContainerContentChanging overloads below drive this row; this uint overload
            /// always throws.
            /// </summary>
            public bool ProcessBinding(uint phase)
            {
                throw new global::System.NotSupportedException();
            }
            /// <summary>
            /// Adapter for the list's ContainerContentChanging event. It passes the item, index and
            /// phase through and returns the next phase wanted, which is always -1 here, so no
            /// later phased call is requested.
            /// </summary>
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)args.Phase, out nextPhase);
                return nextPhase;
            }
            /// <summary>
            /// Runs when the container is reset for reuse and drops the item subscription, so the
            /// old item no longer drives this row.
            /// </summary>
            public void ResetTemplate()
            {
                Recycle();
            }
            public void ProcessBindings(global::System.Object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                // Phase 0 is the first call for a realized container. The item becomes dataRoot
                // and the DataContextChanged handler is removed once, since items now arrive
                // through this method. initialized is also set, which allows two-way write-back.
                if (phase == 0)
                {
                    nextPhase = -1;
                    SetDataRoot(item);
                    if (!removedDataContextHandler)
                    {
                        removedDataContextHandler = true;
                        var frameworkElement = obj171.Target as global::Microsoft.UI.Xaml.Controls.Border;
                        if (frameworkElement != null)
                        {
                            frameworkElement.DataContextChanged -= DataContextChangedHandler;
                        }
                    }
                    initialized = true;
                }
                // 1 << phase turns the phase into the bit that Update_'s masks test; phase 0 gives
                // 1, so everything masked with (1 << 0) is updated. The item passed here also
                // becomes dataRoot through UpdateChildListeners_.
                Update_(global::WinRT.CastExtensions.As<global::AlriTra.Models.DayScheduleItem>(item), 1 << (int)phase);
            }
            
            /// <summary>
            /// Releases the PropertyChanged subscription but leaves dataRoot and initialized as
            /// they are. The next phase-0 ProcessBindings call replaces the root.
            /// </summary>
            public void Recycle()
            {
                bindingsTracking.ReleaseAllListeners();
            }
            // IChildSchedulePage_Bindings
            public void Initialize()
            {
                // Runs a full pass only when the bindings are not yet initialized. Because
                // StopTracking clears initialized, a later Initialize refreshes again.
                if (!initialized)
                {
                    Update();
                }
            }
            /// <summary>
            /// NOT_PHASED is part of every mask in Update_, so this pass sets every binding,
            /// including DayName and the dot fill. On a first pass initialized is still false while
            /// Update_ runs, so selection callbacks raised during it are not written back to the
            /// item.
            /// </summary>
            public void Update()
            {
                this.Update_(dataRoot, NOT_PHASED);
                initialized = true;
            }
            
            /// <summary>
            /// Unsubscribes and clears initialized. This also stops UpdateTwoWay_ write-back until
            /// the next Initialize or Update.
            /// </summary>
            public void StopTracking()
            {
                bindingsTracking.ReleaseAllListeners();
                initialized = false;
            }
            /// <summary>
            /// Any call throws ArgumentException, as stated in the message.
            /// </summary>
            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }
            /// <summary>
            /// Always releases the current subscription first, even for null. A non-null value
            /// becomes dataRoot through a WinRT cast and the method returns true. Null returns
            /// false and leaves dataRoot unchanged, but now without a PropertyChanged listener.
            /// </summary>
            public bool SetDataRoot(object newDataRoot)
            {
                bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    dataRoot = global::WinRT.CastExtensions.As<global::AlriTra.Models.DayScheduleItem>(newDataRoot);
                    return true;
                }
                return false;
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            private class ChildSchedulePage_obj171_BindingsTracking
            {
                /// <summary>
                /// Held weakly so that the item's PropertyChanged event, which reaches this
                /// tracking object through its handler, does not keep the binding object and its
                /// controls alive.
                /// </summary>
                global::System.WeakReference<ChildSchedulePage_obj171_Bindings> weakRefToBindingObj; 
                public ChildSchedulePage_obj171_BindingsTracking(ChildSchedulePage_obj171_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<ChildSchedulePage_obj171_Bindings>(obj);
                }
                
                /// <summary>
                /// Returns the binding object while it is alive. Once it has been collected, the
                /// weak reference is cleared so later calls return null at once, and every handler
                /// here then does nothing.
                /// </summary>
                public ChildSchedulePage_obj171_Bindings TryGetBindingObject()
                {
                    ChildSchedulePage_obj171_Bindings bindings = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindings);
                        if (bindings == null)
                        {
                            weakRefToBindingObj = null;
                            ReleaseAllListeners();
                        }
                    }
                    return bindings;
                }
                public void ReleaseAllListeners()
                {
                    // Passing null only unsubscribes from the current dataRoot and does not change
                    // the root.
                    UpdateChildListeners_(null);
                 }
                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage_obj171_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string propName = e.PropertyName;
                        // sender must be the DayScheduleItem. A notification from any other sender
                        // updates nothing, though CompleteUpdate still runs.
                        global::AlriTra.Models.DayScheduleItem data_context = sender as global::AlriTra.Models.DayScheduleItem;
                        // A null or empty property name means all properties changed, so all eight
                        // tracked values are refreshed; DayName is not among them.
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (data_context != null)
                            {
                                bindings.Update_IsToday(data_context.IsToday, DATA_CHANGED);
                                bindings.Update_ScheduleRowRenderTick(data_context.ScheduleRowRenderTick, DATA_CHANGED);
                                bindings.Update_ScreenLimitOptions(data_context.ScreenLimitOptions, DATA_CHANGED);
                                bindings.Update_ScreenTimeLimitOption(data_context.ScreenTimeLimitOption, DATA_CHANGED);
                                bindings.Update_GameLimitOptions(data_context.GameLimitOptions, DATA_CHANGED);
                                bindings.Update_GameTimeLimitOption(data_context.GameTimeLimitOption, DATA_CHANGED);
                                bindings.Update_GameTimeLimitMinutes(data_context.GameTimeLimitMinutes, DATA_CHANGED);
                                bindings.Update_ScreenTimeLimitMinutes(data_context.ScreenTimeLimitMinutes, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            // Only the listed names trigger work, and each passes DATA_CHANGED, so
                            // DayName and the dot fill are never refreshed from here. Unrecognized
                            // names fall to the default and change nothing.
                            switch (propName)
                            {
                                case "IsToday":
                                    {
                                        if (data_context != null)
                                        {
                                            bindings.Update_IsToday(data_context.IsToday, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ScheduleRowRenderTick":
                                    {
                                        if (data_context != null)
                                        {
                                            bindings.Update_ScheduleRowRenderTick(data_context.ScheduleRowRenderTick, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ScreenLimitOptions":
                                    {
                                        if (data_context != null)
                                        {
                                            bindings.Update_ScreenLimitOptions(data_context.ScreenLimitOptions, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ScreenTimeLimitOption":
                                    {
                                        if (data_context != null)
                                        {
                                            bindings.Update_ScreenTimeLimitOption(data_context.ScreenTimeLimitOption, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "GameLimitOptions":
                                    {
                                        if (data_context != null)
                                        {
                                            bindings.Update_GameLimitOptions(data_context.GameLimitOptions, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "GameTimeLimitOption":
                                    {
                                        if (data_context != null)
                                        {
                                            bindings.Update_GameTimeLimitOption(data_context.GameTimeLimitOption, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "GameTimeLimitMinutes":
                                    {
                                        if (data_context != null)
                                        {
                                            bindings.Update_GameTimeLimitMinutes(data_context.GameTimeLimitMinutes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                case "ScreenTimeLimitMinutes":
                                    {
                                        if (data_context != null)
                                        {
                                            bindings.Update_ScreenTimeLimitMinutes(data_context.ScreenTimeLimitMinutes, DATA_CHANGED);
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Runs every helper queued by the cases above in one go. For example, a
                        // ScreenTimeLimitMinutes change queues validation visibility, and this
                        // call recomputes and applies it to obj174.
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                /// <summary>
                /// Unsubscribes from the old dataRoot before subscribing to obj, so the same item
                /// is never subscribed twice, even when obj is already the root. Both casts to
                /// INotifyPropertyChanged throw unless the item implements it.
                /// </summary>
                public void UpdateChildListeners_(global::AlriTra.Models.DayScheduleItem obj)
                {
                    ChildSchedulePage_obj171_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        if (bindings.dataRoot != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)bindings.dataRoot).PropertyChanged -= PropertyChanged_;
                        }
                        if (obj != null)
                        {
                            // The root is replaced only when obj is non-null; with null, dataRoot
                            // keeps the old item.
                            bindings.dataRoot = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_;
                        }
                    }
                }
                /// <summary>
                /// Hooks obj172's SelectedItem changes to the screen write-back. The callback looks
                /// up the binding object through the weak reference on each call, so it does
                /// nothing once that object is gone. The returned token is not kept, so the
                /// callback is not unregistered here.
                /// </summary>
                public void RegisterTwoWayListener_172(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop) =>
                    {
                        ChildSchedulePage_obj171_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_172_SelectedItem();
                        }
                    });
                }
                /// <summary>
                /// Game-limit counterpart, wiring obj173's SelectedItem changes to
                /// UpdateTwoWay_173_SelectedItem in the same way.
                /// </summary>
                public void RegisterTwoWayListener_173(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop) =>
                    {
                        ChildSchedulePage_obj171_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_173_SelectedItem();
                        }
                    });
                }
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.Markup.IComponentConnector")]
        [global::WinRT.WinRTExposedTypeAttribute(typeof(global::WinRT.AlriTraVtableClasses.AlriTra_Views_Controls_HeaderBar_HeaderBar_obj1_BindingsWinRTTypeDetails))]
        private partial class ChildSchedulePage_obj1_Bindings: 
            global::Microsoft.UI.Xaml.Markup.IComponentConnector
            , global::AlriTra.Views.ChildSchedulePage.IChildSchedulePage_Bindings
        {
            /// <summary>
            /// The page itself is the root of these bindings, whereas the row bindings above use a
            /// DayScheduleItem as their root.
            /// </summary>
            private global::AlriTra.Views.ChildSchedulePage dataRoot;
            private bool initialized = false;
            /// <summary>
            /// Bit 31, the int minimum value. It is distinct from DATA_CHANGED at bit 30 and from
            /// the low per-phase bits.
            /// </summary>
            private const int NOT_PHASED = (int)-2147483648;
            private const int DATA_CHANGED = 1073741824;
            private Microsoft.UI.Xaml.ResourceDictionary localResources = null;
            /// <summary>
            /// Held weakly, so this binding object does not keep the element used for converter
            /// lookup alive.
            /// </summary>
            private System.WeakReference<Microsoft.UI.Xaml.FrameworkElement> converterLookupRoot = null;
            /// <summary>
            /// Typed references to the page elements these bindings target, so setters can write to
            /// each element directly.
            /// </summary>
            private Microsoft.UI.Xaml.Controls.Grid obj59 {get; set;}
            private Microsoft.UI.Xaml.Controls.Border obj60 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj61 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj62 {get; set;}
            private Microsoft.UI.Xaml.Controls.Border obj64 {get; set;}
            private Microsoft.UI.Xaml.Controls.Border obj65 {get; set;}
            private Microsoft.UI.Xaml.Controls.StackPanel obj66 {get; set;}
            private Microsoft.UI.Xaml.Controls.Grid obj67 {get; set;}
            private Microsoft.UI.Xaml.Controls.StackPanel obj68 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj70 {get; set;}
            private Microsoft.UI.Xaml.Controls.Border obj73 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj74 {get; set;}
            private Microsoft.UI.Xaml.Controls.ItemsControl obj75 {get; set;}
            private Microsoft.UI.Xaml.Controls.Button obj76 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj77 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj78 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj79 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj80 {get; set;}
            private Microsoft.UI.Xaml.Controls.ToggleSwitch obj81 {get; set;}
            private Microsoft.UI.Xaml.Controls.ItemsControl obj82 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj83 {get; set;}
            private AlriTra.Views.Controls.ChildWeekDayPicker obj90 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj91 {get; set;}
            private Microsoft.UI.Xaml.Controls.Border obj92 {get; set;}
            private Microsoft.UI.Xaml.Documents.Run obj93 {get; set;}
            private Microsoft.UI.Xaml.Documents.Run obj94 {get; set;}
            private Microsoft.UI.Xaml.Controls.ProgressBar obj95 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj96 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj97 {get; set;}
            private Microsoft.UI.Xaml.Controls.ProgressBar obj98 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj99 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj100 {get; set;}
            private Microsoft.UI.Xaml.Controls.Border obj102 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj103 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj104 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj106 {get; set;}
            private Microsoft.UI.Xaml.Controls.Button obj107 {get; set;}
            private Microsoft.UI.Xaml.Controls.Button obj108 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj113 {get; set;}
            private Microsoft.UI.Xaml.Controls.Button obj115 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj116 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj117 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj118 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj119 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj120 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj121 {get; set;}
            private Microsoft.UI.Xaml.Documents.Run obj122 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj123 {get; set;}
            private Microsoft.UI.Xaml.Controls.ItemsControl obj124 {get; set;}
            private Microsoft.UI.Xaml.Controls.ItemsControl obj130 {get; set;}
            private Microsoft.UI.Xaml.Controls.ToggleSwitch obj136 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj137 {get; set;}
            private Microsoft.UI.Xaml.Controls.StackPanel obj138 {get; set;}
            private Microsoft.UI.Xaml.Controls.StackPanel obj139 {get; set;}
            private Microsoft.UI.Xaml.Controls.StackPanel obj140 {get; set;}
            private Microsoft.UI.Xaml.Controls.StackPanel obj141 {get; set;}
            private Microsoft.UI.Xaml.Controls.ItemsControl obj142 {get; set;}
            private Microsoft.UI.Xaml.Controls.ItemsControl obj143 {get; set;}
            private Microsoft.UI.Xaml.Controls.StackPanel obj144 {get; set;}
            private Microsoft.UI.Xaml.Controls.Grid obj145 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj146 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj149 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj150 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj151 {get; set;}
            private Microsoft.UI.Xaml.Controls.Button obj152 {get; set;}
            private Microsoft.UI.Xaml.Controls.ToggleSwitch obj153 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj154 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj155 {get; set;}
            private AlriTra.Views.Controls.AllowedHoursTimeline obj166 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj167 {get; set;}
            private Microsoft.UI.Xaml.Controls.ToggleSwitch obj168 {get; set;}
            private Microsoft.UI.Xaml.Controls.ItemsControl obj169 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj177 {get; set;}
            private Microsoft.UI.Xaml.Controls.ToggleSwitch obj178 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj180 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj182 {get; set;}
            private Microsoft.UI.Xaml.Controls.ComboBox obj183 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj184 {get; set;}
            private Microsoft.UI.Xaml.Controls.ToggleSwitch obj185 {get; set;}
            private Microsoft.UI.Xaml.Shapes.Rectangle obj187 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj188 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj189 {get; set;}
            private Microsoft.UI.Xaml.Shapes.Rectangle obj191 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj192 {get; set;}
            private Microsoft.UI.Xaml.Shapes.Rectangle obj194 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj195 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj196 {get; set;}
            private Microsoft.UI.Xaml.Controls.Button obj197 {get; set;}
            private AlriTra.Views.Controls.ScheduleWeekOverview obj198 {get; set;}
            private Microsoft.UI.Xaml.Controls.Border obj199 {get; set;}
            private Microsoft.UI.Xaml.Controls.Button obj200 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj202 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj203 {get; set;}
            private Microsoft.UI.Xaml.Controls.Button obj204 {get; set;}
            private Microsoft.UI.Xaml.Controls.Button obj205 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj206 {get; set;}
            private AlriTra.Views.Controls.ChildPageNavigator obj207 {get; set;}
            private Microsoft.UI.Xaml.Controls.Border obj208 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj209 {get; set;}
            private Microsoft.UI.Xaml.Controls.TextBlock obj210 {get; set;}
        
            /// <summary>
            /// Created in the constructor. It holds this object only through a weak reference.
            /// </summary>
            private ChildSchedulePage_obj1_BindingsTracking bindingsTracking;
            /// <summary>
            /// Starts empty. It is keyed by helper name, so a helper queued several times in one
            /// pass has a single entry.
            /// </summary>
            private global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate> PendingFunctionBindings = new global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate>();
            public ChildSchedulePage_obj1_Bindings()
            {
                // The tracking object receives this instance weakly, so its event handlers do not
                // on their own keep the page bindings alive.
                this.bindingsTracking = new ChildSchedulePage_obj1_BindingsTracking(this);
            }
        }
    }
}
