#pragma warning disable 1591

namespace AlriTra.Views
{
    public sealed partial class FamilyManagementPage : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class FamilyManagementPage_obj1_Bindings : global::Microsoft.UI.Xaml.Markup.IComponentConnector, IFamilyManagementPage_Bindings
        {
            private void Update_ViewModel_CanDeleteFamily(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj79, (global::Microsoft.UI.Xaml.Visibility) (this.LookupConverter("BooleanToVisibilityConverter").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null)));
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj80, (global::Microsoft.UI.Xaml.Visibility) (this.LookupConverter("BooleanToVisibilityConverter").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null)));
                }
            }

            private void Update_ViewModel_ManageFamilySwitchingLabel(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj81, obj, null);
                }
            }

            private void Update_ViewModel_FamilyNameTitle(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj82, obj, null);
                }
            }

            private void Update_ViewModel_HasFamily_Cast_HasFamily_To_Visibility(global::Microsoft.UI.Xaml.Visibility obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj82, obj);
                }
            }

            private void Update_ViewModel_FamilyTimeZoneDisplay(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ToolTipService_ToolTip(this.obj83, obj, null);
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj88, obj, null);
                }
            }

            private void Update_ViewModel_FamilyTimeZoneCityLabel(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj84, obj, null);
                }
            }

            private void Update_ViewModel_FamilyTimeZoneLocalTime(string obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj85, obj, null);
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Documents_Run_Text(this.obj93, obj, null);
                }
            }

            private void Update_ViewModel_SelectedFamilyTimeZone(global::AlriTra.Core.Helpers.Time.TimeZonePresetOption obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_Selector_SelectedItem(this.obj87, obj, null);
                }
            }

            private void Update_ViewModel_CanEditFamilyTimeZone(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj87, obj);
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj87, (global::Microsoft.UI.Xaml.Visibility) (this.LookupConverter("BooleanToVisibilityConverter").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null)));
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj88, (global::Microsoft.UI.Xaml.Visibility) (this.LookupConverter("BooleanToVisibilityConverter").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), "Invert", null)));
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj90, (global::Microsoft.UI.Xaml.Visibility) (this.LookupConverter("BooleanToVisibilityConverter").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null)));
                }
            }

            private void Update_ViewModel_IsFamilyTimeZoneDetected(bool obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj89, (global::Microsoft.UI.Xaml.Visibility) (this.LookupConverter("BooleanToVisibilityConverter").Convert(obj, typeof(global::Microsoft.UI.Xaml.Visibility), null, null)));
                }
            }

            private void Update_ViewModel_CancelFamilyTimeZoneEditCommand(global::CommunityToolkit.Mvvm.Input.IRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj91, obj, null);
                }
            }

            private void Update_ViewModel_SaveFamilyTimeZoneCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & ((1 << 0) | NOT_PHASED)) != 0)
                {
                    global::AlriTra.Views.FamilyManagementPage.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(this.obj92, obj, null);
                }
            }

            private void UpdateTwoWay_9_SelectedItem()
            {
                if (initialized && this.dataRoot != null && this.dataRoot.ViewModel != null)
                {
                    this.dataRoot.ViewModel.SelectedCreateFamilyTimeZone = (global::AlriTra.Core.Helpers.Time.TimeZonePresetOption) ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj9).SelectedItem;
                }
            }

            private void UpdateTwoWay_10_Text()
            {
                if (initialized && this.dataRoot != null && this.dataRoot.ViewModel != null)
                {
                    this.dataRoot.ViewModel.FamilyName = this.obj10.Text;
                }
            }

            private void UpdateTwoWay_12_Text()
            {
                if (initialized && this.dataRoot != null && this.dataRoot.ViewModel != null)
                {
                    this.dataRoot.ViewModel.FirstName = this.obj12.Text;
                }
            }

            private void UpdateTwoWay_15_SelectedItem()
            {
                if (initialized && this.dataRoot != null && this.dataRoot.ViewModel != null)
                {
                    this.dataRoot.ViewModel.SelectedRole = (global::AlriTra.Models.SelectableRole) ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj15).SelectedItem;
                }
            }

            private void UpdateTwoWay_21_Text()
            {
                if (initialized && this.dataRoot != null && this.dataRoot.ViewModel != null)
                {
                    this.dataRoot.ViewModel.Email = this.obj21.Text;
                }
            }

            private void UpdateTwoWay_23_Text()
            {
                if (initialized && this.dataRoot != null && this.dataRoot.ViewModel != null)
                {
                    this.dataRoot.ViewModel.Name = this.obj23.Text;
                }
            }

            private void UpdateTwoWay_87_SelectedItem()
            {
                if (initialized && this.dataRoot != null && this.dataRoot.ViewModel != null)
                {
                    this.dataRoot.ViewModel.SelectedFamilyTimeZone = (global::AlriTra.Core.Helpers.Time.TimeZonePresetOption) ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.obj87).SelectedItem;
                }
            }

            // FamilyManagementPage_obj1_Bindings

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            private partial class FamilyManagementPage_obj1_BindingsTracking
            {
                global::System.WeakReference<global::AlriTra.Views.FamilyManagementPage.FamilyManagementPage_obj1_Bindings> weakRefToBindingObj; 

                private global::AlriTra.ViewModels.FamilyManagementViewModel cache_ViewModel = null;
                private global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Core.Helpers.Time.TimeZonePresetOption> cache_ViewModel_TimeZonePresets = null;
                private global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Core.Services.DTO.V2.Family.InvitationDTO> cache_ViewModel_PendingInvitations = null;

                public FamilyManagementPage_obj1_BindingsTracking(global::AlriTra.Views.FamilyManagementPage.FamilyManagementPage_obj1_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<global::AlriTra.Views.FamilyManagementPage.FamilyManagementPage_obj1_Bindings>(obj);
                }

                public FamilyManagementPage_obj1_Bindings TryGetBindingObject()
                {
                    global::AlriTra.Views.FamilyManagementPage.FamilyManagementPage_obj1_Bindings bindingObject = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if (bindingObject == null)
                        {
                            weakRefToBindingObj = null;
                            this.ReleaseAllListeners();
                        }
                    }
                    return bindingObject;
                }

                public void ReleaseAllListeners()
                {
                    this.UpdateChildListeners_ViewModel(null);
                    this.UpdateChildListeners_ViewModel_TimeZonePresets(null);
                    this.UpdateChildListeners_ViewModel_PendingInvitations(null);
                }

                public void PropertyChanged_ViewModel(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    global::AlriTra.Views.FamilyManagementPage.FamilyManagementPage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string propName = e.PropertyName;
                        global::AlriTra.ViewModels.FamilyManagementViewModel typedSender = sender as global::AlriTra.ViewModels.FamilyManagementViewModel;
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (typedSender != null)
                            {
                                bindings.Update_ViewModel_IsSubmitButtonEnabled(typedSender.IsSubmitButtonEnabled, DATA_CHANGED);
                                bindings.Update_ViewModel_IsLoading(typedSender.IsLoading, DATA_CHANGED);
                                bindings.Update_ViewModel_IsRefreshing(typedSender.IsRefreshing, DATA_CHANGED);
                                bindings.Update_ViewModel_TimeZonePresets(typedSender.TimeZonePresets, DATA_CHANGED);
                                bindings.Update_ViewModel_SelectedCreateFamilyTimeZone(typedSender.SelectedCreateFamilyTimeZone, DATA_CHANGED);
                                bindings.Update_ViewModel_FamilyName(typedSender.FamilyName, DATA_CHANGED);
                                bindings.Update_ViewModel_FamilyNameError(typedSender.FamilyNameError, DATA_CHANGED);
                                bindings.Update_ViewModel_FirstName(typedSender.FirstName, DATA_CHANGED);
                                bindings.Update_ViewModel_FirstNameError(typedSender.FirstNameError, DATA_CHANGED);
                                bindings.Update_ViewModel_SubmitError(typedSender.SubmitError, DATA_CHANGED);
                                bindings.Update_ViewModel_SelectedRole(typedSender.SelectedRole, DATA_CHANGED);
                                bindings.Update_ViewModel_Email(typedSender.Email, DATA_CHANGED);
                                bindings.Update_ViewModel_EmailError(typedSender.EmailError, DATA_CHANGED);
                                bindings.Update_ViewModel_Name(typedSender.Name, DATA_CHANGED);
                                bindings.Update_ViewModel_NameError(typedSender.NameError, DATA_CHANGED);
                                bindings.Update_ViewModel_ShowChildMemberCardsSection(typedSender.ShowChildMemberCardsSection, DATA_CHANGED);
                                bindings.Update_ViewModel_HasAdultMembers(typedSender.HasAdultMembers, DATA_CHANGED);
                                bindings.Update_ViewModel_CanInviteMembers(typedSender.CanInviteMembers, DATA_CHANGED);
                                bindings.Update_ViewModel_HasFamily(typedSender.HasFamily, DATA_CHANGED);
                                bindings.Update_ViewModel_ShowNoChildrenEmptyState(typedSender.ShowNoChildrenEmptyState, DATA_CHANGED);
                                bindings.Update_ViewModel_NoFamilyDescriptionText(typedSender.NoFamilyDescriptionText, DATA_CHANGED);
                                bindings.Update_ViewModel_ActionButtonText(typedSender.ActionButtonText, DATA_CHANGED);
                                bindings.Update_ViewModel_CanCreateFamilyFromEmptyState(typedSender.CanCreateFamilyFromEmptyState, DATA_CHANGED);
                                bindings.Update_ViewModel_HasPendingInvitations(typedSender.HasPendingInvitations, DATA_CHANGED);
                                bindings.Update_ViewModel_PendingInvitations(typedSender.PendingInvitations, DATA_CHANGED);
                                bindings.Update_ViewModel_CanManageFamilySwitching(typedSender.CanManageFamilySwitching, DATA_CHANGED);
                                bindings.Update_ViewModel_HasFamilyActions(typedSender.HasFamilyActions, DATA_CHANGED);
                                bindings.Update_ViewModel_CanLeaveFamily(typedSender.CanLeaveFamily, DATA_CHANGED);
                                bindings.Update_ViewModel_CanDeleteFamily(typedSender.CanDeleteFamily, DATA_CHANGED);
                                bindings.Update_ViewModel_ManageFamilySwitchingLabel(typedSender.ManageFamilySwitchingLabel, DATA_CHANGED);
                                bindings.Update_ViewModel_FamilyNameTitle(typedSender.FamilyNameTitle, DATA_CHANGED);
                                bindings.Update_ViewModel_FamilyTimeZoneDisplay(typedSender.FamilyTimeZoneDisplay, DATA_CHANGED);
                                bindings.Update_ViewModel_FamilyTimeZoneCityLabel(typedSender.FamilyTimeZoneCityLabel, DATA_CHANGED);
                                bindings.Update_ViewModel_FamilyTimeZoneLocalTime(typedSender.FamilyTimeZoneLocalTime, DATA_CHANGED);
                                bindings.Update_ViewModel_SelectedFamilyTimeZone(typedSender.SelectedFamilyTimeZone, DATA_CHANGED);
                                bindings.Update_ViewModel_CanEditFamilyTimeZone(typedSender.CanEditFamilyTimeZone, DATA_CHANGED);
                                bindings.Update_ViewModel_IsFamilyTimeZoneDetected(typedSender.IsFamilyTimeZoneDetected, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            switch(propName)
                            {
                                case "IsSubmitButtonEnabled":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_IsSubmitButtonEnabled(typedSender.IsSubmitButtonEnabled, DATA_CHANGED);
                                    }
                                    break;
                                case "IsLoading":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_IsLoading(typedSender.IsLoading, DATA_CHANGED);
                                    }
                                    break;
                                case "IsRefreshing":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_IsRefreshing(typedSender.IsRefreshing, DATA_CHANGED);
                                    }
                                    break;
                                case "TimeZonePresets":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_TimeZonePresets(typedSender.TimeZonePresets, DATA_CHANGED);
                                    }
                                    break;
                                case "SelectedCreateFamilyTimeZone":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_SelectedCreateFamilyTimeZone(typedSender.SelectedCreateFamilyTimeZone, DATA_CHANGED);
                                    }
                                    break;
                                case "FamilyName":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_FamilyName(typedSender.FamilyName, DATA_CHANGED);
                                    }
                                    break;
                                case "FamilyNameError":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_FamilyNameError(typedSender.FamilyNameError, DATA_CHANGED);
                                    }
                                    break;
                                case "FirstName":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_FirstName(typedSender.FirstName, DATA_CHANGED);
                                    }
                                    break;
                                case "FirstNameError":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_FirstNameError(typedSender.FirstNameError, DATA_CHANGED);
                                    }
                                    break;
                                case "SubmitError":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_SubmitError(typedSender.SubmitError, DATA_CHANGED);
                                    }
                                    break;
                                case "SelectedRole":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_SelectedRole(typedSender.SelectedRole, DATA_CHANGED);
                                    }
                                    break;
                                case "Email":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_Email(typedSender.Email, DATA_CHANGED);
                                    }
                                    break;
                                case "EmailError":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_EmailError(typedSender.EmailError, DATA_CHANGED);
                                    }
                                    break;
                                case "Name":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_Name(typedSender.Name, DATA_CHANGED);
                                    }
                                    break;
                                case "NameError":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_NameError(typedSender.NameError, DATA_CHANGED);
                                    }
                                    break;
                                case "ShowChildMemberCardsSection":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_ShowChildMemberCardsSection(typedSender.ShowChildMemberCardsSection, DATA_CHANGED);
                                    }
                                    break;
                                case "HasAdultMembers":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_HasAdultMembers(typedSender.HasAdultMembers, DATA_CHANGED);
                                    }
                                    break;
                                case "CanInviteMembers":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_CanInviteMembers(typedSender.CanInviteMembers, DATA_CHANGED);
                                    }
                                    break;
                                case "HasFamily":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_HasFamily(typedSender.HasFamily, DATA_CHANGED);
                                    }
                                    break;
                                case "ShowNoChildrenEmptyState":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_ShowNoChildrenEmptyState(typedSender.ShowNoChildrenEmptyState, DATA_CHANGED);
                                    }
                                    break;
                                case "NoFamilyDescriptionText":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_NoFamilyDescriptionText(typedSender.NoFamilyDescriptionText, DATA_CHANGED);
                                    }
                                    break;
                                case "ActionButtonText":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_ActionButtonText(typedSender.ActionButtonText, DATA_CHANGED);
                                    }
                                    break;
                                case "CanCreateFamilyFromEmptyState":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_CanCreateFamilyFromEmptyState(typedSender.CanCreateFamilyFromEmptyState, DATA_CHANGED);
                                    }
                                    break;
                                case "HasPendingInvitations":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_HasPendingInvitations(typedSender.HasPendingInvitations, DATA_CHANGED);
                                    }
                                    break;
                                case "PendingInvitations":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_PendingInvitations(typedSender.PendingInvitations, DATA_CHANGED);
                                    }
                                    break;
                                case "CanManageFamilySwitching":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_CanManageFamilySwitching(typedSender.CanManageFamilySwitching, DATA_CHANGED);
                                    }
                                    break;
                                case "HasFamilyActions":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_HasFamilyActions(typedSender.HasFamilyActions, DATA_CHANGED);
                                    }
                                    break;
                                case "CanLeaveFamily":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_CanLeaveFamily(typedSender.CanLeaveFamily, DATA_CHANGED);
                                    }
                                    break;
                                case "CanDeleteFamily":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_CanDeleteFamily(typedSender.CanDeleteFamily, DATA_CHANGED);
                                    }
                                    break;
                                case "ManageFamilySwitchingLabel":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_ManageFamilySwitchingLabel(typedSender.ManageFamilySwitchingLabel, DATA_CHANGED);
                                    }
                                    break;
                                case "FamilyNameTitle":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_FamilyNameTitle(typedSender.FamilyNameTitle, DATA_CHANGED);
                                    }
                                    break;
                                case "FamilyTimeZoneDisplay":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_FamilyTimeZoneDisplay(typedSender.FamilyTimeZoneDisplay, DATA_CHANGED);
                                    }
                                    break;
                                case "FamilyTimeZoneCityLabel":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_FamilyTimeZoneCityLabel(typedSender.FamilyTimeZoneCityLabel, DATA_CHANGED);
                                    }
                                    break;
                                case "FamilyTimeZoneLocalTime":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_FamilyTimeZoneLocalTime(typedSender.FamilyTimeZoneLocalTime, DATA_CHANGED);
                                    }
                                    break;
                                case "SelectedFamilyTimeZone":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_SelectedFamilyTimeZone(typedSender.SelectedFamilyTimeZone, DATA_CHANGED);
                                    }
                                    break;
                                case "CanEditFamilyTimeZone":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_CanEditFamilyTimeZone(typedSender.CanEditFamilyTimeZone, DATA_CHANGED);
                                    }
                                    break;
                                case "IsFamilyTimeZoneDetected":
                                    if (typedSender != null)
                                    {
                                        bindings.Update_ViewModel_IsFamilyTimeZoneDetected(typedSender.IsFamilyTimeZoneDetected, DATA_CHANGED);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                public void UpdateChildListeners_ViewModel(global::AlriTra.ViewModels.FamilyManagementViewModel obj)
                {
                    if (obj != cache_ViewModel)
                    {
                        if (cache_ViewModel != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel).PropertyChanged -= PropertyChanged_ViewModel;
                            cache_ViewModel = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel;
                        }
                    }
                }

                public void PropertyChanged_ViewModel_TimeZonePresets(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    TryGetBindingObject();
                }

                public void CollectionChanged_ViewModel_TimeZonePresets(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                {
                    TryGetBindingObject();
                }
                public void UpdateChildListeners_ViewModel_TimeZonePresets(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Core.Helpers.Time.TimeZonePresetOption> obj)
                {
                    if (obj != cache_ViewModel_TimeZonePresets)
                    {
                        if (cache_ViewModel_TimeZonePresets != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel_TimeZonePresets).PropertyChanged -= PropertyChanged_ViewModel_TimeZonePresets;
                            ((global::System.Collections.Specialized.INotifyCollectionChanged)cache_ViewModel_TimeZonePresets).CollectionChanged -= CollectionChanged_ViewModel_TimeZonePresets;
                            cache_ViewModel_TimeZonePresets = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_TimeZonePresets = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel_TimeZonePresets;
                            ((global::System.Collections.Specialized.INotifyCollectionChanged)obj).CollectionChanged += CollectionChanged_ViewModel_TimeZonePresets;
                        }
                    }
                }

                public void PropertyChanged_ViewModel_PendingInvitations(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    TryGetBindingObject();
                }

                public void CollectionChanged_ViewModel_PendingInvitations(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                {
                    TryGetBindingObject();
                }
                public void UpdateChildListeners_ViewModel_PendingInvitations(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Core.Services.DTO.V2.Family.InvitationDTO> obj)
                {
                    if (obj != cache_ViewModel_PendingInvitations)
                    {
                        if (cache_ViewModel_PendingInvitations != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel_PendingInvitations).PropertyChanged -= PropertyChanged_ViewModel_PendingInvitations;
                            ((global::System.Collections.Specialized.INotifyCollectionChanged)cache_ViewModel_PendingInvitations).CollectionChanged -= CollectionChanged_ViewModel_PendingInvitations;
                            cache_ViewModel_PendingInvitations = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_PendingInvitations = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel_PendingInvitations;
                            ((global::System.Collections.Specialized.INotifyCollectionChanged)obj).CollectionChanged += CollectionChanged_ViewModel_PendingInvitations;
                        }
                    }
                }
                public void RegisterTwoWayListener_9(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (global::Microsoft.UI.Xaml.DependencyObject sender, global::Microsoft.UI.Xaml.DependencyProperty prop) =>
                    {
                        global::AlriTra.Views.FamilyManagementPage.FamilyManagementPage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_9_SelectedItem();
                        }
                    });
                }
                public void RegisterTwoWayListener_10(global::Microsoft.UI.Xaml.Controls.TextBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.TextBox.TextProperty, (global::Microsoft.UI.Xaml.DependencyObject sender, global::Microsoft.UI.Xaml.DependencyProperty prop) =>
                    {
                        global::AlriTra.Views.FamilyManagementPage.FamilyManagementPage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_10_Text();
                        }
                    });
                }
                public void RegisterTwoWayListener_12(global::Microsoft.UI.Xaml.Controls.TextBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.TextBox.TextProperty, (global::Microsoft.UI.Xaml.DependencyObject sender, global::Microsoft.UI.Xaml.DependencyProperty prop) =>
                    {
                        global::AlriTra.Views.FamilyManagementPage.FamilyManagementPage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_12_Text();
                        }
                    });
                }
                public void RegisterTwoWayListener_15(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (global::Microsoft.UI.Xaml.DependencyObject sender, global::Microsoft.UI.Xaml.DependencyProperty prop) =>
                    {
                        global::AlriTra.Views.FamilyManagementPage.FamilyManagementPage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_15_SelectedItem();
                        }
                    });
                }
            }
        }
    }
}

#pragma warning restore 1591
