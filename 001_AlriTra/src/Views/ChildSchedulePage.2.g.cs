#pragma warning disable 1591

namespace AlriTra.Views
{
    public sealed partial class ChildSchedulePage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        /// <summary>
        /// Binding support for the pages where one or more elements are virtualized
        /// </summary>
        private partial class ChildSchedulePage_obj10_Bindings : global::Microsoft.UI.Xaml.IDataTemplateExtension, global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IComponentConnector, ChildSchedulePage.IChildSchedulePage_Bindings
        {
            /// <summary>
            /// ChildSchedulePage_obj10_BindingsTracking class to keep track of the binding
            /// expressions that are attached to an element that is getting a new data context.
            /// This tracking class will detach all the binding that are attached when for an
            /// instance of an element when a new data context is set.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            private class ChildSchedulePage_obj10_BindingsTracking
            {
                private global::System.WeakReference<ChildSchedulePage.ChildSchedulePage_obj10_Bindings> weakRefToBindingObj; 

                public ChildSchedulePage_obj10_BindingsTracking(ChildSchedulePage.ChildSchedulePage_obj10_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<ChildSchedulePage.ChildSchedulePage_obj10_Bindings>(obj);
                }

                public ChildSchedulePage.ChildSchedulePage_obj10_Bindings TryGetBindingObject()
                {
                    ChildSchedulePage.ChildSchedulePage_obj10_Bindings bindingObject = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if (bindingObject == null)
                        {
                            weakRefToBindingObj = null;
                            ReleaseAllListeners();
                        }
                    }

                    return bindingObject;
                }

                public void ReleaseAllListeners()
                {
                    UpdateChildListeners_(null);
                }

                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj10_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string propName = e.PropertyName;
                        global::AlriTra.Models.ScheduledBreakRow dataSource = sender as global::AlriTra.Models.ScheduledBreakRow;
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (dataSource != null)
                            {
                                bindings.Update_IsEditing(dataSource.IsEditing, DATA_CHANGED);
                                bindings.Update_ShowsRowActionButtons(dataSource.ShowsRowActionButtons, DATA_CHANGED);
                                bindings.Update_IsEditorVisible(dataSource.IsEditorVisible, DATA_CHANGED);
                                bindings.Update_EditError(dataSource.EditError, DATA_CHANGED);
                                bindings.Update_HasEditError(dataSource.HasEditError, DATA_CHANGED);
                                bindings.Update_EditConsequenceText(dataSource.EditConsequenceText, DATA_CHANGED);
                                bindings.Update_EditReminderMinutes(dataSource.EditReminderMinutes, DATA_CHANGED);
                                bindings.Update_PreviewLane(dataSource.PreviewLane, DATA_CHANGED);
                                bindings.Update_PreviewDayLabel(dataSource.PreviewDayLabel, DATA_CHANGED);
                                bindings.Update_PreviewAllowedText(dataSource.PreviewAllowedText, DATA_CHANGED);
                                bindings.Update_IsEveryDayPreset(dataSource.IsEveryDayPreset, DATA_CHANGED);
                                bindings.Update_IsWeekdaysPreset(dataSource.IsWeekdaysPreset, DATA_CHANGED);
                                bindings.Update_IsWeekendPreset(dataSource.IsWeekendPreset, DATA_CHANGED);
                                bindings.Update_EditTitle(dataSource.EditTitle, DATA_CHANGED);
                                bindings.Update_EditKind(dataSource.EditKind, DATA_CHANGED);
                                bindings.Update_ShowsExpandToggle(dataSource.ShowsExpandToggle, DATA_CHANGED);
                                bindings.Update_ExpandToggleLabel(dataSource.ExpandToggleLabel, DATA_CHANGED);
                                bindings.Update_HeaderTime(dataSource.HeaderTime, DATA_CHANGED);
                                bindings.Update_Enabled(dataSource.Enabled, DATA_CHANGED);
                                bindings.Update_ShowsEnabledToggle(dataSource.ShowsEnabledToggle, DATA_CHANGED);
                                bindings.Update_HeaderTitle(dataSource.HeaderTitle, DATA_CHANGED);
                                bindings.Update_HeaderSummary(dataSource.HeaderSummary, DATA_CHANGED);
                                bindings.Update_HeaderGlyph(dataSource.HeaderGlyph, DATA_CHANGED);
                                bindings.Update_ChevronGlyph(dataSource.ChevronGlyph, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            switch (propName)
                            {
                                case "IsEditing":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_IsEditing(dataSource.IsEditing, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "ShowsRowActionButtons":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_ShowsRowActionButtons(dataSource.ShowsRowActionButtons, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "IsEditorVisible":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_IsEditorVisible(dataSource.IsEditorVisible, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "EditError":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_EditError(dataSource.EditError, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "HasEditError":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_HasEditError(dataSource.HasEditError, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "EditConsequenceText":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_EditConsequenceText(dataSource.EditConsequenceText, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "EditReminderMinutes":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_EditReminderMinutes(dataSource.EditReminderMinutes, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "PreviewLane":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_PreviewLane(dataSource.PreviewLane, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "PreviewDayLabel":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_PreviewDayLabel(dataSource.PreviewDayLabel, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "PreviewAllowedText":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_PreviewAllowedText(dataSource.PreviewAllowedText, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "IsEveryDayPreset":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_IsEveryDayPreset(dataSource.IsEveryDayPreset, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "IsWeekdaysPreset":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_IsWeekdaysPreset(dataSource.IsWeekdaysPreset, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "IsWeekendPreset":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_IsWeekendPreset(dataSource.IsWeekendPreset, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "EditTitle":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_EditTitle(dataSource.EditTitle, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "EditKind":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_EditKind(dataSource.EditKind, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "ShowsExpandToggle":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_ShowsExpandToggle(dataSource.ShowsExpandToggle, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "ExpandToggleLabel":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_ExpandToggleLabel(dataSource.ExpandToggleLabel, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "HeaderTime":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_HeaderTime(dataSource.HeaderTime, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "Enabled":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_Enabled(dataSource.Enabled, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "ShowsEnabledToggle":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_ShowsEnabledToggle(dataSource.ShowsEnabledToggle, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "HeaderTitle":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_HeaderTitle(dataSource.HeaderTitle, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "HeaderSummary":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_HeaderSummary(dataSource.HeaderSummary, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "HeaderGlyph":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_HeaderGlyph(dataSource.HeaderGlyph, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "ChevronGlyph":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_ChevronGlyph(dataSource.ChevronGlyph, DATA_CHANGED);
                                    }
                                }
                                break;
                            }
                        }
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }

                public void UpdateChildListeners_(global::AlriTra.Models.ScheduledBreakRow obj)
                {
                    ChildSchedulePage.ChildSchedulePage_obj10_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        if (bindings.dataRoot != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)bindings.dataRoot).PropertyChanged -= PropertyChanged_;
                        }
                        if (obj != null)
                        {
                            bindings.dataRoot = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_;
                        }
                    }
                }

                public void RegisterTwoWayListener_18(global::Microsoft.UI.Xaml.Controls.NumberBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.NumberBox.ValueProperty, (sender, prop) => { 
                         ChildSchedulePage.ChildSchedulePage_obj10_Bindings bindings = TryGetBindingObject();
                         if (bindings != null)
                         {
                            bindings.UpdateTwoWay_18_Value();
                         }
                    });
                }

                public void RegisterTwoWayListener_28(global::Microsoft.UI.Xaml.Controls.TextBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.TextBox.TextProperty, (sender, prop) => { 
                         ChildSchedulePage.ChildSchedulePage_obj10_Bindings bindings = TryGetBindingObject();
                         if (bindings != null)
                         {
                            bindings.UpdateTwoWay_28_Text();
                         }
                    });
                }

                public void RegisterTwoWayListener_29(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop) => { 
                         ChildSchedulePage.ChildSchedulePage_obj10_Bindings bindings = TryGetBindingObject();
                         if (bindings != null)
                         {
                            bindings.UpdateTwoWay_29_SelectedItem();
                         }
                    });
                }
            }
            private void Update_ShowsEnabledToggle_Cast_ShowsEnabledToggle_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj39, obj);
                }
            }
            private void Update_Rule(global::AlriTra.Core.Services.DTO.V2.Settings.HouseRuleDTO obj, int phase)
            {
                if((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj39, obj, null);
                }
            }
            private void Update_HeaderTitle(string obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj40, obj, null);
                }
            }
            private void Update_HeaderSummary(string obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj41, obj, null);
                }
            }
            private void Update_HeaderGlyph(string obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_FontIcon_Glyph(this.obj42, obj, null);
                }
            }
            private void Update_ChevronGlyph(string obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_FontIcon_Glyph(this.obj43, obj, null);
                }
            }
            private void UpdateTwoWay_18_Value()
            {
                if (initialized && dataRoot != null)
                {
                    this.dataRoot.EditReminderMinutes = this.obj18.Value;
                }
            }
            private void UpdateTwoWay_28_Text()
            {
                if (initialized && dataRoot != null)
                {
                    this.dataRoot.EditTitle = (string)this.obj28.Text;
                }
            }
            private void UpdateTwoWay_29_SelectedItem()
            {
                if (initialized && dataRoot != null)
                {
                    this.dataRoot.EditKind = (string)this.obj29.SelectedItem;
                }
            }
            private delegate void InvokeFunctionDelegate(int phase);
        }
    }
}


namespace AlriTra.Views
{
    public sealed partial class ChildSchedulePage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        /// <summary>
        /// Binding support for the pages where one or more elements are virtualized
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedTypeAttribute(typeof(WinRT.AlriTraVtableClasses.AlriTra_Views_NotificationCenterPage_NotificationCenterPage_obj45_BindingsWinRTTypeDetails))]
        private class ChildSchedulePage_obj45_Bindings : global::Microsoft.UI.Xaml.IDataTemplateExtension, global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IComponentConnector, ChildSchedulePage.IChildSchedulePage_Bindings
        {
            private global::AlriTra.Models.ScheduledBreakWindowDraft dataRoot;
            private bool initialized = false;
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);
            private bool removedDataContextHandler = false;
            private global::System.WeakReference obj45;
            private global::Microsoft.UI.Xaml.Controls.ComboBox obj46;
            private global::Microsoft.UI.Xaml.Controls.ComboBox obj47;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj48;
            private global::Microsoft.UI.Xaml.Controls.Button obj49;
            private ChildSchedulePage.ChildSchedulePage_obj45_Bindings.ChildSchedulePage_obj45_BindingsTracking bindingsTracking;

            public ChildSchedulePage_obj45_Bindings()
            {
                this.bindingsTracking = new ChildSchedulePage.ChildSchedulePage_obj45_Bindings.ChildSchedulePage_obj45_BindingsTracking(this);
            }

            /// <summary>
            /// ChildSchedulePage_obj45_BindingsTracking class to keep track of the binding
            /// expressions that are attached to an element that is getting a new data context.
            /// This tracking class will detach all the binding that are attached when for an
            /// instance of an element when a new data context is set.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            private class ChildSchedulePage_obj45_BindingsTracking
            {
                private global::System.WeakReference<ChildSchedulePage.ChildSchedulePage_obj45_Bindings> weakRefToBindingObj; 

                public ChildSchedulePage_obj45_BindingsTracking(ChildSchedulePage.ChildSchedulePage_obj45_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<ChildSchedulePage.ChildSchedulePage_obj45_Bindings>(obj);
                }

                public ChildSchedulePage.ChildSchedulePage_obj45_Bindings TryGetBindingObject()
                {
                    ChildSchedulePage.ChildSchedulePage_obj45_Bindings bindingObject = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if (bindingObject == null)
                        {
                            weakRefToBindingObj = null;
                            ReleaseAllListeners();
                        }
                    }

                    return bindingObject;
                }

                public void ReleaseAllListeners()
                {
                    UpdateChildListeners_(null);
                }

                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj45_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string propName = e.PropertyName;
                        global::AlriTra.Models.ScheduledBreakWindowDraft dataSource = sender as global::AlriTra.Models.ScheduledBreakWindowDraft;
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (dataSource != null)
                            {
                                bindings.Update_From(dataSource.From, DATA_CHANGED);
                                bindings.Update_To(dataSource.To, DATA_CHANGED);
                                bindings.Update_Note(dataSource.Note, DATA_CHANGED);
                                bindings.Update_CanRemove(dataSource.CanRemove, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            switch (propName)
                            {
                                case "From":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_From(dataSource.From, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "To":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_To(dataSource.To, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "Note":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_Note(dataSource.Note, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "CanRemove":
                                {
                                    if (dataSource != null)
                                    {
                                        bindings.Update_CanRemove(dataSource.CanRemove, DATA_CHANGED);
                                    }
                                }
                                break;
                            }
                        }
                    }
                }

                public void UpdateChildListeners_(global::AlriTra.Models.ScheduledBreakWindowDraft obj)
                {
                    ChildSchedulePage.ChildSchedulePage_obj45_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        if (bindings.dataRoot != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)bindings.dataRoot).PropertyChanged -= PropertyChanged_;
                        }
                        if (obj != null)
                        {
                            bindings.dataRoot = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_;
                        }
                    }
                }

                public void RegisterTwoWayListener_46(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop) => { 
                         ChildSchedulePage.ChildSchedulePage_obj45_Bindings bindings = TryGetBindingObject();
                         if (bindings != null)
                         {
                            bindings.UpdateTwoWay_46_SelectedItem();
                         }
                    });
                }

                public void RegisterTwoWayListener_47(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop) => { 
                         ChildSchedulePage.ChildSchedulePage_obj45_Bindings bindings = TryGetBindingObject();
                         if (bindings != null)
                         {
                            bindings.UpdateTwoWay_47_SelectedItem();
                         }
                    });
                }
            }

            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                    case 45:
                        this.obj45 = new global::System.WeakReference(((global::Microsoft.UI.Xaml.Controls.Grid)target));
                        break;
                    case 46:
                        this.obj46 = (global::Microsoft.UI.Xaml.Controls.ComboBox)target;
                        this.bindingsTracking.RegisterTwoWayListener_46(this.obj46);
                        break;
                    case 47:
                        this.obj47 = (global::Microsoft.UI.Xaml.Controls.ComboBox)target;
                        this.bindingsTracking.RegisterTwoWayListener_47(this.obj47);
                        break;
                    case 48:
                        this.obj48 = (global::Microsoft.UI.Xaml.Controls.TextBlock)target;
                        break;
                    case 49:
                        this.obj49 = (global::Microsoft.UI.Xaml.Controls.Button)target;
                        break;
                    default:
                        break;
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
                return returnValue;
            }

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
            public void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                if (phase == 0)
                {
                    nextPhase = -1;
                    SetDataRoot(item);
                    if (!removedDataContextHandler)
                    {
                        removedDataContextHandler = true;
                        global::Microsoft.UI.Xaml.Controls.Grid element45 = (global::Microsoft.UI.Xaml.Controls.Grid)obj45.Target;
                        if (element45 != null)
                        {
                            element45.DataContextChanged -= DataContextChangedHandler;
                        }
                    }
                    this.initialized = true;
                }
                Update_((global::AlriTra.Models.ScheduledBreakWindowDraft) item, 1 << (int)phase);
            }
            public void Recycle()
            {
                bindingsTracking.ReleaseAllListeners();
            }

            public void Initialize()
            {
                if (!this.initialized)
                {
                    Update();
                }
            }
            
            public void Update()
            {
                Update_(this.dataRoot, ChildSchedulePage_obj45_Bindings.NOT_PHASED);
                this.initialized = true;
            }

            public void StopTracking()
            {
                this.bindingsTracking.ReleaseAllListeners();
                this.initialized = false;
            }
            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            public bool SetDataRoot(object newDataRoot)
            {
                this.bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    this.dataRoot = (global::AlriTra.Models.ScheduledBreakWindowDraft) newDataRoot;
                    return true;
                }
                return false;
            }
            


            // Update methods for each path node used in binding steps.
            private void Update_(global::AlriTra.Models.ScheduledBreakWindowDraft obj, int phase)
            {
                this.bindingsTracking.UpdateChildListeners_(obj);
                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_From(obj.From, phase);
                        Update_To(obj.To, phase);
                        Update_Note(obj.Note, phase);
                        Update_CanRemove(obj.CanRemove, phase);
                    }
                }
                if((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj49, obj, null);
                }
                Update_AlriTra_Models_DayScheduleItem_TimeWindowOptions(global::AlriTra.Models.DayScheduleItem.TimeWindowOptions, phase);
            }
            private void Update_AlriTra_Models_DayScheduleItem_TimeWindowOptions(global::System.Collections.Generic.List<string> obj, int phase)
            {
                if((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(this.obj46, obj, null);
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(this.obj47, obj, null);
                }
            }
            private void Update_From(string obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_Selector_SelectedItem(this.obj46, obj, null);
                }
            }
            private void Update_To(string obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_Selector_SelectedItem(this.obj47, obj, null);
                }
            }
            private void Update_Note(string obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj48, obj, null);
                }
            }
            private void Update_CanRemove(bool obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    Update_CanRemove_Cast_CanRemove_To_Visibility(obj ? global::Microsoft.UI.Xaml.Visibility.Visible : global::Microsoft.UI.Xaml.Visibility.Collapsed, phase);
                }
            }
            private void Update_CanRemove_Cast_CanRemove_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj49, obj);
                }
            }
            private void UpdateTwoWay_46_SelectedItem()
            {
                if (initialized && dataRoot != null)
                {
                    this.dataRoot.From = (string)this.obj46.SelectedItem;
                }
            }
            private void UpdateTwoWay_47_SelectedItem()
            {
                if (initialized && dataRoot != null)
                {
                    this.dataRoot.To = (string)this.obj47.SelectedItem;
                }
            }
        }
    }
}


namespace AlriTra.Views
{
    public sealed partial class ChildSchedulePage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        /// <summary>
        /// Binding support for the pages where one or more elements are virtualized
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedTypeAttribute(typeof(WinRT.AlriTraVtableClasses.AlriTra_Views_NotificationCenterPage_NotificationCenterPage_obj45_BindingsWinRTTypeDetails))]
        private partial class ChildSchedulePage_obj51_Bindings : global::Microsoft.UI.Xaml.IDataTemplateExtension, global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IComponentConnector, ChildSchedulePage.IChildSchedulePage_Bindings
        {
            private global::AlriTra.Models.ScheduledBreakDayToggle dataRoot;
            private bool initialized = false;
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);
            private bool removedDataContextHandler = false;
            private global::System.WeakReference obj51;
            private ChildSchedulePage.ChildSchedulePage_obj51_Bindings.ChildSchedulePage_obj51_BindingsTracking bindingsTracking;
            private global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate> PendingFunctionBindings = new global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate>();

            public ChildSchedulePage_obj51_Bindings()
            {
                this.bindingsTracking = new ChildSchedulePage.ChildSchedulePage_obj51_Bindings.ChildSchedulePage_obj51_BindingsTracking(this);
            }

            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                    case 51:
                        this.obj51 = new global::System.WeakReference(((global::Microsoft.UI.Xaml.Controls.Button)target));
                        break;
                    default:
                        break;
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
                return returnValue;
            }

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
        }
    }
}

#pragma warning restore 1591
