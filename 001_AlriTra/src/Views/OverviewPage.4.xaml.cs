/*
 * Binds data template items on the overview page to their model objects: PendingRequestCard items
 * in obj39 and obj54, WeeklyMiniBar items in obj108, and FamilyMemberCard items in obj85. A
 * binding class keeps fields for the template's named elements, which Connect fills by connection
 * id. It stores the current item in dataRoot and pushes the item's values into those elements
 * through the page's XamlBindingSetters. Items arrive either through ProcessBindings, which a list
 * calls with a container phase, or through DataContextChangedHandler; the first phase-0 call
 * unhooks the DataContext handler so that only the list drives updates from then on. A tracking
 * helper holds its binding object weakly and subscribes to the item's PropertyChanged, so that a
 * single property change refreshes only the elements that depend on it. A phase mask picks which
 * updates run: NOT_PHASED for a full refresh, DATA_CHANGED for change notifications, and 1 <<
 * phase for list phases.
 */
#pragma warning disable 1591

namespace AlriTra.Views
{
    /// <summary>
    /// OverviewPage
    /// </summary>
    public sealed partial class OverviewPage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class OverviewPage_obj39_Bindings:
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IOverviewPage_Bindings
        {
            private partial class OverviewPage_obj39_BindingsTracking
            {
                /// <summary>
                /// Routes one PropertyChanged notification from a PendingRequestCard to the
                /// matching Update_ method. A null or empty property name is the convention for
                /// "anything may have changed", so all eleven tracked properties are read again in
                /// one pass.
                /// </summary>
                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    // When no binding object comes back, the notification is dropped without
                    // touching any element.
                    global::AlriTra.Views.OverviewPage.OverviewPage_obj39_Bindings bindingsWithTracking = 
                        TryGetBindingObject();
                    if (bindingsWithTracking != null)
                    {
                        string propertyName = e.PropertyName;
                        // If the sender is not a PendingRequestCard, source is null and every
                        // branch below skips its update.
                        global::AlriTra.Models.PendingRequestCard source = sender as global::AlriTra.Models.PendingRequestCard
                        ;
                        if (string.IsNullOrEmpty(propertyName))
                        {
                            if (source != null)
                            {
                                // Each value goes out with DATA_CHANGED as its phase flag, which
                                // marks it as a change notification rather than a list phase.
                                bindingsWithTracking.Update_HasReason(source.HasReason, DATA_CHANGED);
                                bindingsWithTracking.Update_GrantScopeFallbackText(source.GrantScopeFallbackText,
                                    DATA_CHANGED);
                                bindingsWithTracking.Update_HasGrantScopeFallback(
                                    source.HasGrantScopeFallback, DATA_CHANGED);
                                bindingsWithTracking.Update_CanApprove(source.CanApprove, DATA_CHANGED);
                                bindingsWithTracking.Update_RequestedMinutes(source.RequestedMinutes,
                                    DATA_CHANGED);
                                bindingsWithTracking.Update_CanGrantDaily(source.CanGrantDaily, DATA_CHANGED);
                                bindingsWithTracking.Update_IsGrantScopeDaily(source.IsGrantScopeDaily,
                                    DATA_CHANGED);
                                bindingsWithTracking.Update_CanGrantWeekly(source.CanGrantWeekly,
                                    DATA_CHANGED);
                                bindingsWithTracking.Update_IsGrantScopeWeekly(
                                    source.IsGrantScopeWeekly, DATA_CHANGED);
                                bindingsWithTracking.Update_CanGrantBoth(source.CanGrantBoth, DATA_CHANGED);
                                bindingsWithTracking.Update_IsGrantScopeBoth(source.IsGrantScopeBoth,
                                    DATA_CHANGED);
                            }

                        }
                        else
                        {
                            // Names are matched exactly and case-sensitively. Any property name
                            // that is not listed falls through the switch with no work done.
                            switch (propertyName)
                            {
                                case "HasReason":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_HasReason(source.HasReason, DATA_CHANGED);
                                    }

                                    break;
                                case "GrantScopeFallbackText":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_GrantScopeFallbackText(source.GrantScopeFallbackText,
                                            DATA_CHANGED);
                                    }

                                    break;
                                case "HasGrantScopeFallback":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_HasGrantScopeFallback(source.HasGrantScopeFallback,
                                            DATA_CHANGED);
                                    }

                                    break;
                                case "CanApprove":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_CanApprove(source.CanApprove, DATA_CHANGED);
                                    }

                                    break;
                                case "RequestedMinutes":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_RequestedMinutes(source.RequestedMinutes,
                                            DATA_CHANGED);
                                    }

                                    break;
                                case "CanGrantDaily":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_CanGrantDaily(source.CanGrantDaily, DATA_CHANGED);
                                    }

                                    break;
                                case "IsGrantScopeDaily":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_IsGrantScopeDaily(source.IsGrantScopeDaily,
                                            DATA_CHANGED);
                                    }

                                    break;
                                case "CanGrantWeekly":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_CanGrantWeekly(source.CanGrantWeekly, DATA_CHANGED);
                                    }

                                    break;
                                case "IsGrantScopeWeekly":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_IsGrantScopeWeekly(source.IsGrantScopeWeekly,
                                            DATA_CHANGED);
                                    }

                                    break;
                                case "CanGrantBoth":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_CanGrantBoth(source.CanGrantBoth, DATA_CHANGED);
                                    }

                                    break;
                                case "IsGrantScopeBoth":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_IsGrantScopeBoth(source.IsGrantScopeBoth,
                                            DATA_CHANGED);
                                    }

                                    break;
                            }
                        }
                    }
                }

                /// <summary>
                /// Moves the PropertyChanged subscription from the previous dataRoot to obj. The
                /// old card is always unsubscribed first, so a card that is bound again does not
                /// end up with two handlers. Passing null only unsubscribes, and dataRoot keeps its
                /// earlier value.
                /// </summary>
                public void UpdateChildListeners_(global::AlriTra.Models.PendingRequestCard obj)
                {
                    global::AlriTra.Views.OverviewPage.OverviewPage_obj39_Bindings bindingsWithTracking = 
                        TryGetBindingObject();
                    if (bindingsWithTracking != null)
                    {
                        if (bindingsWithTracking.dataRoot != null)
                        {
                            (bindingsWithTracking.dataRoot as global::System.ComponentModel.INotifyPropertyChanged)
                                .PropertyChanged -= PropertyChanged_;
                        }

                        if (obj != null)
                        {
                            // dataRoot is set before subscribing, so that the next call knows
                            // which card to detach from.
                            bindingsWithTracking.dataRoot = obj;
                            (obj as global::System.ComponentModel.INotifyPropertyChanged).PropertyChanged +=
                                PropertyChanged_;
                        }
                    }
                }

            }
            
        }
        /// <summary>
        /// Binds one PendingRequestCard template. It shows the Approved or the Denied border
        /// according to DisplayState, writes ActionSummaryText into two text blocks, and re-applies
        /// either value when the card raises PropertyChanged for it.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedType(
        typeof(global::WinRT.AlriTraVtableClasses.AlriTra_Views_NotificationCenterPage_NotificationCenterPage_obj45_BindingsWinRTTypeDetails))]
        private class OverviewPage_obj54_Bindings:
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IOverviewPage_Bindings
        {
            /// <summary>
            /// Holds the card currently shown. SetDataRoot sets it on a new item, and the tracking
            /// helper sets it again when it subscribes.
            /// </summary>
            private global::AlriTra.Models.PendingRequestCard dataRoot;

            /// <summary>
            /// Becomes true after a phase-0 pass or a full Update. Initialize reads it to skip a
            /// second full refresh, and StopTracking clears it so the next Initialize refreshes
            /// again.
            /// </summary>
            private bool initialized = false;

            /// <summary>
            /// Bit 31, the int sign bit. It can't collide with the list masks 1 &lt;&lt; phase for
            /// phases 0 to 29: phase 0 gives 1, and phase 2 gives 4.
            /// </summary>
            private const int NOT_PHASED = (1 << 31);

            /// <summary>
            /// Bit 30. It tags updates that come from property change notifications, so they pass
            /// the same mask checks as phase 0.
            /// </summary>
            private const int DATA_CHANGED = (1 << 30);

            /// <summary>
            /// Cached on the first LookupConverter call, so the element tree is read only once.
            /// </summary>
            private global::Microsoft.UI.Xaml.ResourceDictionary localResources;

            /// <summary>
            /// The element whose Resources are searched before the application's. It is held weakly
            /// and dropped after the first lookup, once localResources is cached.
            /// </summary>
            private global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement> converterLookupRoot;

            /// <summary>
            /// Makes sure the DataContextChanged handler is removed only once, at the first phase-0
            /// pass.
            /// </summary>
            private bool removedDataContextHandler = false;

            /// <summary>
            /// The template's root Grid. It is held weakly because it is needed only to unhook
            /// DataContextChanged, and a strong field would keep it alive for as long as this
            /// binding object lives.
            /// </summary>
            private global::System.WeakReference obj54;
            /// <summary>
            /// obj55 and obj56 are the borders toggled by DisplayState; obj57 and obj58 receive
            /// ActionSummaryText.
            /// </summary>
            private global::Microsoft.UI.Xaml.Controls.Border obj55;
            private global::Microsoft.UI.Xaml.Controls.Border obj56;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj57;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj58;

            /// <summary>
            /// Listens to the bound card's PropertyChanged. It references the binding object only
            /// weakly, so a long-lived card that holds this handler does not keep the template's
            /// binding object alive.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private class OverviewPage_obj54_BindingsTracking
            {
                /// <summary>
                /// Becomes null once the target has been found collected, and from then on
                /// TryGetBindingObject returns null at once.
                /// </summary>
                private global::System.WeakReference<global::AlriTra.Views.OverviewPage.OverviewPage_obj54_Bindings> weakRefToBindingObj;

                public OverviewPage_obj54_BindingsTracking(global::AlriTra.Views.OverviewPage.OverviewPage_obj54_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<global::AlriTra.Views.OverviewPage.OverviewPage_obj54_Bindings>(obj);
                }

                /// <summary>
                /// Returns the live binding object, or null. The first time it finds that the
                /// target was collected, it drops the weak reference and releases the card
                /// subscription.
                /// </summary>
                public global::AlriTra.Views.OverviewPage.OverviewPage_obj54_Bindings TryGetBindingObject()
                {
                    global::AlriTra.Views.OverviewPage.OverviewPage_obj54_Bindings bindingObject = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);        
                        if (bindingObject == null)
                        {
                            // The binding object has been collected; remove the 
                            // weak reference
                            weakRefToBindingObj = null;
                            // The weak reference is cleared first because ReleaseAllListeners
                            // calls back into TryGetBindingObject. With the field already null,
                            // that nested call returns null straight away instead of recursing.
                            ReleaseAllListeners();
                        }
                    }
                    return bindingObject;
                }

                /// <summary>
                /// Passing null to UpdateChildListeners_ detaches from the current card without
                /// binding a new one.
                /// </summary>
                public void ReleaseAllListeners()
                {
                    UpdateChildListeners_(null);
                }

                /// <summary>
                /// Handles the two card properties this template shows. An empty name re-reads both
                /// DisplayState and ActionSummaryText, while any other unknown name changes
                /// nothing.
                /// </summary>
                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    global::AlriTra.Views.OverviewPage.OverviewPage_obj54_Bindings bindingsWithTracking = 
                        TryGetBindingObject();
                    if (bindingsWithTracking != null)
                    {
                        string propertyName = e.PropertyName;
                        global::AlriTra.Models.PendingRequestCard source = sender as global::
                AlriTra.Models.PendingRequestCard
                        ;
                        if (string.IsNullOrEmpty(propertyName))
                        {
                            if (source != null)
                            {
                                bindingsWithTracking.Update_DisplayState(source.DisplayState, DATA_CHANGED);
                                bindingsWithTracking.Update_ActionSummaryText(source.ActionSummaryText,
                                    DATA_CHANGED);
                            }

                        }
                        else
                        {
                            switch (propertyName)
                            {
                                case "DisplayState":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_DisplayState(source.DisplayState, DATA_CHANGED);
                                    }

                                    break;
                                case "ActionSummaryText":
                                    if (source != null)
                                    {
                                        bindingsWithTracking.Update_ActionSummaryText(source.ActionSummaryText,
                                            DATA_CHANGED);
                                    }

                                    break;
                            }
                        }
                    }
                }

                /// <summary>
                /// Works the same way as the obj39 version: it unsubscribes from the old dataRoot,
                /// then stores obj and subscribes to it. It does nothing when the binding object is
                /// gone.
                /// </summary>
                public void UpdateChildListeners_(global::AlriTra.Models.PendingRequestCard obj)
                {
                    global::AlriTra.Views.OverviewPage.OverviewPage_obj54_Bindings bindingsWithTracking = 
                        TryGetBindingObject();
                    if (bindingsWithTracking != null)
                    {
                        if (bindingsWithTracking.dataRoot != null)
                        {
                            (bindingsWithTracking.dataRoot as global::System.ComponentModel.INotifyPropertyChanged)
                                .PropertyChanged -= PropertyChanged_;
                        }

                        if (obj != null)
                        {
                            bindingsWithTracking.dataRoot = obj;
                            (obj as global::System.ComponentModel.INotifyPropertyChanged).PropertyChanged +=
                                PropertyChanged_;
                        }
                    }
                }
            }

            /// <summary>
            /// One tracking helper per binding object, created in the constructor so that every
            /// method here can use it without a null check.
            /// </summary>
            private OverviewPage_obj54_BindingsTracking bindingsTracking;

            public OverviewPage_obj54_Bindings()
            {
                bindingsTracking = new OverviewPage_obj54_BindingsTracking(this);
            }
            /// <summary>
            /// Stores the template elements by their connection ids, 54 to 58; other ids are
            /// ignored. Only the root Grid is wrapped in a WeakReference.
            /// </summary>
            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                    case 54:
                        obj54 = new global::System.WeakReference(global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target));
                        break;
                    case 55:
                        obj55 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 56:
                        obj56 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 57:
                        obj57 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 58:
                        obj58 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    default:
                        break;
                }
            }
            /// <summary>
            /// Returning null means no connection id gets a separate connector; Connect alone
            /// handles them.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                return null;
            }
            /// <summary>
            /// Used while the DataContext still drives the template. A null DataContext makes
            /// SetDataRoot return false, so no update runs, although the old card's listener has
            /// already been released.
            /// </summary>
            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {
                if (SetDataRoot(args.NewValue))
                {
                      Update();
                }
            }

            /// <summary>
            /// Only the ProcessBindings path is supported; this overload always throws.
            /// </summary>
            public bool ProcessBinding(uint phase)
            {
                throw new global::System.NotSupportedException();
            }

            /// <summary>
            /// Adapts the list's ContainerContentChanging arguments to the four-argument overload.
            /// nextPhase always comes back as -1, so the list is never asked for a later phase.
            /// </summary>
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)args.Phase, out nextPhase);
                return nextPhase;
            }

            /// <summary>
            /// Resetting the template just recycles it, which detaches from the card.
            /// </summary>
            public void ResetTemplate()
            {
                Recycle();
            }

            /// <summary>
            /// On phase 0 it sets the item as dataRoot, unhooks DataContextChanged the first time,
            /// and marks the bindings initialized. Every phase then calls Update_ with mask 1
            /// &lt;&lt; phase. For example, phase 0 gives mask 1, which sets both elements; phase 1
            /// gives mask 2, which re-subscribes but writes nothing.
            /// </summary>
            public void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                if (phase == (0))
                {
                    nextPhase = -1;
                    SetDataRoot(item);
                    // Once the list drives the bindings, DataContext changes on the root Grid no
                    // longer trigger an Update for the same item.
                    if (!removedDataContextHandler) {
                        removedDataContextHandler = true;
                        // If the Grid has already been collected, Target is null and there is no
                        // handler left to remove.
                        var element = obj54.Target as global::Microsoft.UI.Xaml.Controls.Grid;
                        if (element != null) {
                            element.DataContextChanged -= DataContextChangedHandler;
                        }
                    }
                    initialized = true;
 
                }

                Update_(global::WinRT.CastExtensions.As<global::AlriTra.Models.PendingRequestCard>(item), 1 << (int)phase);
            }

            /// <summary>
            /// Only releases the card subscription. The elements keep their current values until
            /// the next ProcessBindings call writes new ones.
            /// </summary>
            public void Recycle()
            {
                bindingsTracking.ReleaseAllListeners();
            }

            /// <summary>
            /// A full update runs only if neither a phase-0 pass nor Update has happened yet. With
            /// dataRoot null, Update_ just releases listeners, writes nothing, and initialized
            /// still becomes true.
            /// </summary>
            public void Initialize()
            {
                if (!initialized)
                {
                    Update();
                }
            }
            
            /// <summary>
            /// NOT_PHASED passes every mask check, so all bound elements are written from dataRoot.
            /// </summary>
            public void Update()
            {
                Update_(this.dataRoot, NOT_PHASED);
                initialized = true;
            }

            /// <summary>
            /// Detaches from the card and clears initialized, so that a later Initialize performs a
            /// full refresh again.
            /// </summary>
            public void StopTracking()
            {
                bindingsTracking.ReleaseAllListeners();
                initialized = false;
            }

            /// <summary>
            /// No element in this template can be loaded on demand, so every call throws.
            /// </summary>
            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            /// <summary>
            /// Always releases the old card subscription first. A null item leaves dataRoot
            /// unchanged and returns false. The new card is subscribed later, when Update_ calls
            /// UpdateChildListeners_.
            /// </summary>
            public bool SetDataRoot(object newDataRoot)
            {
                bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    dataRoot = global::WinRT.CastExtensions.As<global::AlriTra.Models.PendingRequestCard>(newDataRoot);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Held weakly, and read only once by LookupConverter.
            /// </summary>
            public void SetConverterLookupRoot(global::Microsoft.UI.Xaml.FrameworkElement rootElement)
            {
                this.converterLookupRoot = 
                    new global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement>(rootElement);
            }

            /// <summary>
            /// Precondition: SetConverterLookupRoot must have been called, and its element must
            /// still be alive at the first lookup, because that call caches the element's
            /// Resources.
            /// </summary>
            public global::Microsoft.UI.Xaml.Data.IValueConverter LookupConverter(string key)
            {
                if (this.localResources == null)
                {
                    global::Microsoft.UI.Xaml.FrameworkElement root;
                    this.converterLookupRoot.TryGetTarget(out root);
                    this.localResources = root.Resources;
                    this.converterLookupRoot = null;
                }
                // Local resources win. If a key exists both there and in
                // Application.Current.Resources, the local converter is returned; a key found in
                // neither falls through to the application indexer.
                return (this.localResources.ContainsKey(key)) ? 
                    (global::Microsoft.UI.Xaml.Data.IValueConverter)this.localResources[key] :
                    (global::Microsoft.UI.Xaml.Data.IValueConverter)global::Microsoft.UI.Xaml.Application.Current.Resources[key];
            }

            /// <summary>
            /// Re-subscribes to obj before writing any element, even when obj is null; in that case
            /// it only detaches from the old card.
            /// </summary>
            private void Update_(global::AlriTra.Models.PendingRequestCard obj, int phase)
            {
                    bindingsTracking.UpdateChildListeners_(obj);
                if (obj != null)
                {

                    // Elements are written for a full refresh, a change notification or phase 0.
                    // Any later phase, such as 1 << 1 = 2, writes nothing.
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                            Update_DisplayState(obj.DisplayState, phase);
                            Update_ActionSummaryText(obj.ActionSummaryText, phase);
                    }
                }
            }
            /// <summary>
            /// The same converter is called twice with different parameters, "Approved" for obj55
            /// and "Denied" for obj56, so the state decides which of the two borders is visible.
            /// Each result is cast to Visibility.
            /// </summary>
            private void Update_DisplayState(global::AlriTra.Models.PendingRequestCardState obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    AlriTra.Views.OverviewPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj55, (global::Microsoft.UI.Xaml.Visibility)(((global::Microsoft.UI.Xaml.Data.IValueConverter)LookupConverter("PendingRequestCardStateToVisibilityConverter")).Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), "Approved", null)));
                    AlriTra.Views.OverviewPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj56, (global::Microsoft.UI.Xaml.Visibility)(((global::Microsoft.UI.Xaml.Data.IValueConverter)LookupConverter("PendingRequestCardStateToVisibilityConverter")).Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), "Denied", null)));
                }
            }
            /// <summary>
            /// The same string goes to both text blocks, so they always show identical text.
            /// </summary>
            private void Update_ActionSummaryText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    AlriTra.Views.OverviewPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj57, obj, null);
                    AlriTra.Views.OverviewPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj58, obj, null);
                }
            }
        }
        /// <summary>
        /// Binds one WeeklyMiniBar template by setting the heights of two borders from OtherHeight
        /// and GamingHeight. This class has no tracking helper, so the heights are read only when
        /// an update runs, not when the bar's properties change.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedType(
        typeof(global::WinRT.AlriTraVtableClasses.AlriTra_Views_NotificationCenterPage_NotificationCenterPage_obj45_BindingsWinRTTypeDetails))]
        private class OverviewPage_obj108_Bindings:
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IOverviewPage_Bindings
        {
            /// <summary>
            /// The bar currently shown. SetDataRoot replaces it only with a non-null item.
            /// </summary>
            private global::AlriTra.Models.WeeklyMiniBar dataRoot;

            private bool initialized = false;

            /// <summary>
            /// These bits have the same layout as in the other binding classes on this page.
            /// </summary>
            private const int NOT_PHASED = (1 << 31);

            private const int DATA_CHANGED = (1 << 30);

            /// <summary>
            /// Makes sure the DataContextChanged handler is removed only once, at the first phase-0
            /// pass.
            /// </summary>
            private bool removedDataContextHandler = false;
            /// <summary>
            /// The root StackPanel, held weakly because it is needed only to unhook
            /// DataContextChanged. obj109 and obj110 are the two borders whose heights are set.
            /// </summary>
            private global::System.WeakReference obj108;
            private global::Microsoft.UI.Xaml.Controls.Border obj109;
            private global::Microsoft.UI.Xaml.Controls.Border obj110;
            public OverviewPage_obj108_Bindings()
            {
            }
            /// <summary>
            /// Stores the elements for connection ids 108 to 110; other ids are ignored.
            /// </summary>
            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                    case 108:
                        obj108 = new global::System.WeakReference(global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target));
                        break;
                    case 109:
                        obj109 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 110:
                        obj110 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    default:
                        break;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                return null;
            }
            /// <summary>
            /// SetDataRoot returns false for a null DataContext, so the borders keep their current
            /// heights.
            /// </summary>
            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {
                if (SetDataRoot(args.NewValue))
                {
                      Update();
                }
            }

            public bool ProcessBinding(uint phase)
            {
                throw new global::System.NotSupportedException();
            }

            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)args.Phase, out nextPhase);
                return nextPhase;
            }

            public void ResetTemplate()
            {
                Recycle();
            }

            /// <summary>
            /// Phase 0 stores the item, unhooks DataContextChanged once, and marks the bindings
            /// initialized. Update_ then runs with mask 1 &lt;&lt; phase.
            /// </summary>
            public void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                if (phase == (0))
                {
                    nextPhase = -1;
                    SetDataRoot(item);
                    if (!removedDataContextHandler) {
                        removedDataContextHandler = true;
                        var element = obj108.Target as global::Microsoft.UI.Xaml.Controls.StackPanel;
                        if (element != null) {
                            element.DataContextChanged -= DataContextChangedHandler;
                        }
                    }
                    initialized = true;
 
                }

                // Phase 0 gives mask 1, which sets both heights; phase 1 gives mask 2, which
                // leaves them as they are.
                Update_(global::WinRT.CastExtensions.As<global::AlriTra.Models.WeeklyMiniBar>(item), 1 << (int)phase);
            }

            /// <summary>
            /// No PropertyChanged subscription is ever made in this class, so nothing needs
            /// releasing here.
            /// </summary>
            public void Recycle()
            {
            }

            /// <summary>
            /// A full update runs only if no phase-0 pass or Update has happened yet.
            /// </summary>
            public void Initialize()
            {
                if (!initialized)
                {
                    Update();
                }
            }
            
            public void Update()
            {
                Update_(this.dataRoot, NOT_PHASED);
                initialized = true;
            }

            public void StopTracking()
            {
            }

            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            /// <summary>
            /// Unlike the tracked classes, this one releases no listeners first; it only swaps
            /// dataRoot when the item is non-null.
            /// </summary>
            public bool SetDataRoot(object newDataRoot)
            {
                if (newDataRoot != null)
                {
                    dataRoot = global::WinRT.CastExtensions.As<global::AlriTra.Models.WeeklyMiniBar>(newDataRoot);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Only NOT_PHASED and phase 0 pass this check. For example, Update() sets both
            /// heights, while a phase-2 call with mask 4 sets nothing.
            /// </summary>
            private void Update_(global::AlriTra.Models.WeeklyMiniBar obj, int phase)
            {
                if (obj != (null))
                {
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                            Update_OtherHeight(obj.OtherHeight, phase);
                            Update_GamingHeight(obj.GamingHeight, phase);
                    }
                }
            }
            /// <summary>
            /// The height is passed through as a double with no conversion.
            /// </summary>
            private void Update_OtherHeight(double obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    AlriTra.Views.OverviewPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Height(this.obj109, obj);
                }
            }
            private void Update_GamingHeight(double obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    AlriTra.Views.OverviewPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Height(this.obj110, obj);
                }
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedType(
        typeof(global::WinRT.AlriTraVtableClasses.AlriTra_Views_NotificationCenterPage_NotificationCenterPage_obj45_BindingsWinRTTypeDetails))]
        private partial class OverviewPage_obj85_Bindings:
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IOverviewPage_Bindings
        {
            /// <summary>
            /// The FamilyMemberCard shown by the family member template. The tracking helper
            /// created in the constructor follows its changes.
            /// </summary>
            private global::AlriTra.Models.FamilyMemberCard dataRoot;

            /// <summary>
            /// Becomes true after a full or phase-0 update, and lets Initialize skip a repeated
            /// full refresh.
            /// </summary>
            private bool initialized = false;

            /// <summary>
            /// Bit 31 marks a full refresh, and bit 30 below marks a change notification. Neither
            /// can collide with 1 &lt;&lt; phase for an early list phase.
            /// </summary>
            private const int NOT_PHASED = (1 << 31);

            private const int DATA_CHANGED = (1 << 30);

            /// <summary>
            /// Cached on the first converter lookup, so the element tree is read only once.
            /// </summary>
            private global::Microsoft.UI.Xaml.ResourceDictionary localResources;

            /// <summary>
            /// The element whose Resources are searched for converters, held weakly until the first
            /// lookup.
            /// </summary>
            private global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement> converterLookupRoot;

            /// <summary>
            /// Makes sure DataContextChanged is unhooked only once.
            /// </summary>
            private bool removedDataContextHandler = false;

            /// <summary>
            /// The template's root Grid, held weakly because it is needed only to remove the
            /// DataContextChanged handler.
            /// </summary>
            private global::System.WeakReference obj85;
            private global::Microsoft.UI.Xaml.Controls.RadioButton obj86;
            private global::Microsoft.UI.Xaml.Controls.Border obj87;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj90;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj91;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj92;
            private global::Microsoft.UI.Xaml.Controls.Border obj93;
            private global::Microsoft.UI.Xaml.Controls.Button obj94;
            private global::Microsoft.UI.Xaml.Controls.Border obj95;
            private global::Microsoft.UI.Xaml.Controls.Border obj96;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj97;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj98;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj99;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj100;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj101;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj102;
            private global::AlriTra.Views.Controls.DayRail obj103;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj104;
            private global::Microsoft.UI.Xaml.Controls.ItemsControl obj105;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj106;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj111;
            private global::Microsoft.UI.Xaml.Controls.Border obj112;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj113;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj114;
            private global::Microsoft.UI.Xaml.Controls.Border obj115;
            private bool obj115LoadDeferredValue;
            private global::Microsoft.UI.Xaml.Controls.Border obj116;
            private global::Microsoft.UI.Xaml.Media.ImageBrush obj117;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj118;
            /// <summary>
            /// Holds text for obj118, so that Connect can apply it as soon as that element is
            /// connected, even if the value was ready before the element existed.
            /// </summary>
            private string obj118TextDeferredValue;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj119;

            private OverviewPage_obj85_BindingsTracking bindingsTracking;

            private global::System.Collections.Generic.Queue<int> UnloadedElementsToUpdate = new global::System.Collections.Generic.Queue<int>();
            public OverviewPage_obj85_Bindings()
            {
                bindingsTracking = new OverviewPage_obj85_BindingsTracking(this);
            }
            /// <summary>
            /// Stores the template elements by connection id. Ids 88, 89 and 107 to 110 are
            /// accepted without storing anything; 108 to 110 are the ids that obj108's binding
            /// class stores in its own Connect.
            /// </summary>
            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                    case 85:
                        obj85 = new global::System.WeakReference(global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target));
                        break;
                    case 86:
                        obj86 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioButton>(target);
                        break;
                    case 87:
                        obj87 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 90:
                        obj90 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                        break;
                    case 91:
                        obj91 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                        break;
                    case 92:
                        obj92 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                        break;
                    case 93:
                        obj93 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 94:
                        obj94 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                        break;
                    case 95:
                        obj95 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 96:
                        obj96 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 97:
                        obj97 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 98:
                        obj98 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 99:
                        obj99 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 100:
                        obj100 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 101:
                        obj101 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 102:
                        obj102 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 103:
                        obj103 = global::WinRT.CastExtensions.As<global::AlriTra.Views.Controls.DayRail>(target);
                        break;
                    case 104:
                        obj104 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 105:
                        obj105 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>(target);
                        break;
                    case 106:
                        obj106 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 111:
                        obj111 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 112:
                        obj112 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 113:
                        obj113 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 114:
                        obj114 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 115:
                        obj115 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 116:
                        obj116 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 117:
                        obj117 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Media.ImageBrush>(target);
                        break;
                    case 118:
                        obj118 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        // If the cast gives an element, the stored text is applied at once. A null
                        // stored value is passed through as it is.
                        if (obj118 != (null))
                        {
                            AlriTra.Views.OverviewPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj118, obj118TextDeferredValue, null);
                        }
                        break;
                    case 119:
                        obj119 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 88:
                    case 89:
                    case 107:
                    case 108:
                    case 109:
                    case 110:
                        break;
                    default:
                        break;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                return null;
            }
            /// <summary>
            /// A null DataContext makes SetDataRoot return false, so Update does not run for it.
            /// </summary>
            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {
                if (SetDataRoot(args.NewValue))
                {
                      Update();
                }
            }

            /// <summary>
            /// Only the ProcessBindings path is supported; this overload always throws.
            /// </summary>
            public bool ProcessBinding(uint phase)
            {
                throw new global::System.NotSupportedException();
            }

            /// <summary>
            /// Adapts the list's ContainerContentChanging arguments to the four-argument overload
            /// and returns the phase that overload reports.
            /// </summary>
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)args.Phase, out nextPhase);
                return nextPhase;
            }

            /// <summary>
            /// Resetting the template delegates to Recycle.
            /// </summary>
            public void ResetTemplate()
            {
                Recycle();
            }
        }
    }
}

#pragma warning restore 1591
