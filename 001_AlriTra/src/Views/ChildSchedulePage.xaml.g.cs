#pragma warning disable 1591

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
                public void UpdateChildListeners_ViewModel(global::AlriTra.ViewModels.ChildScheduleViewModel obj)
                {
                    if (obj != cache_ViewModel)
                    {
                        if (cache_ViewModel != null)
                        {
                            cache_ViewModel.PropertyChanged -= PropertyChanged_ViewModel;
                            cache_ViewModel = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel = obj;
                            obj.PropertyChanged += PropertyChanged_ViewModel;
                        }
                    }
                }
                
                public void PropertyChanged_ViewModel_ScheduledBreakRows(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void CollectionChanged_ViewModel_ScheduledBreakRows(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void UpdateChildListeners_ViewModel_ScheduledBreakRows(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.ScheduledBreakRow> obj)
                {
                    if (obj != cache_ViewModel_ScheduledBreakRows)
                    {
                        if (cache_ViewModel_ScheduledBreakRows != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel_ScheduledBreakRows).PropertyChanged -= PropertyChanged_ViewModel_ScheduledBreakRows;
                            cache_ViewModel_ScheduledBreakRows.CollectionChanged -= CollectionChanged_ViewModel_ScheduledBreakRows;
                            cache_ViewModel_ScheduledBreakRows = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_ScheduledBreakRows = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel_ScheduledBreakRows;
                            obj.CollectionChanged += CollectionChanged_ViewModel_ScheduledBreakRows;
                        }
                    }
                }
                
                public void PropertyChanged_ViewModel_Days(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void CollectionChanged_ViewModel_Days(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void UpdateChildListeners_ViewModel_Days(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.DayScheduleItem> obj)
                {
                    if (obj != cache_ViewModel_Days)
                    {
                        if (cache_ViewModel_Days != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel_Days).PropertyChanged -= PropertyChanged_ViewModel_Days;
                            cache_ViewModel_Days.CollectionChanged -= CollectionChanged_ViewModel_Days;
                            cache_ViewModel_Days = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_Days = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel_Days;
                            obj.CollectionChanged += CollectionChanged_ViewModel_Days;
                        }
                    }
                }
                
                public void PropertyChanged_ViewModel_WeekLanes(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void CollectionChanged_ViewModel_WeekLanes(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void UpdateChildListeners_ViewModel_WeekLanes(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.ScheduleDayLane> obj)
                {
                    if (obj != cache_ViewModel_WeekLanes)
                    {
                        if (cache_ViewModel_WeekLanes != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel_WeekLanes).PropertyChanged -= PropertyChanged_ViewModel_WeekLanes;
                            cache_ViewModel_WeekLanes.CollectionChanged -= CollectionChanged_ViewModel_WeekLanes;
                            cache_ViewModel_WeekLanes = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_WeekLanes = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel_WeekLanes;
                            obj.CollectionChanged += CollectionChanged_ViewModel_WeekLanes;
                        }
                    }
                }
                
                public void PropertyChanged_ViewModel_SetAllDaysTemplate(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string propName = e.PropertyName;
                        global::AlriTra.Models.DayScheduleItem obj = sender as global::AlriTra.Models.DayScheduleItem;
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (obj != null)
                            {
                                bindings.Update_ViewModel_SetAllDaysTemplate_GameTimeLimitMinutes(obj.GameTimeLimitMinutes, DATA_CHANGED);
                                bindings.Update_ViewModel_SetAllDaysTemplate_ScreenTimeLimitMinutes(obj.ScreenTimeLimitMinutes, DATA_CHANGED);
                                bindings.Update_ViewModel_SetAllDaysTemplate_GameTimeWindowStart(obj.GameTimeWindowStart, DATA_CHANGED);
                                bindings.Update_ViewModel_SetAllDaysTemplate_GameTimeWindowEnd(obj.GameTimeWindowEnd, DATA_CHANGED);
                                bindings.Update_ViewModel_SetAllDaysTemplate_GameTimeLimitOption(obj.GameTimeLimitOption, DATA_CHANGED);
                                bindings.Update_ViewModel_SetAllDaysTemplate_ScreenTimeWindowStart(obj.ScreenTimeWindowStart, DATA_CHANGED);
                                bindings.Update_ViewModel_SetAllDaysTemplate_ScreenTimeWindowEnd(obj.ScreenTimeWindowEnd, DATA_CHANGED);
                                bindings.Update_ViewModel_SetAllDaysTemplate_ScreenTimeLimitOption(obj.ScreenTimeLimitOption, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            switch(propName)
                            {
                                case "GameTimeLimitMinutes":
                                {
                                    if (obj != null)
                                    {
                                        bindings.Update_ViewModel_SetAllDaysTemplate_GameTimeLimitMinutes(obj.GameTimeLimitMinutes, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "ScreenTimeLimitMinutes":
                                {
                                    if (obj != null)
                                    {
                                        bindings.Update_ViewModel_SetAllDaysTemplate_ScreenTimeLimitMinutes(obj.ScreenTimeLimitMinutes, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "GameTimeWindowStart":
                                {
                                    if (obj != null)
                                    {
                                        bindings.Update_ViewModel_SetAllDaysTemplate_GameTimeWindowStart(obj.GameTimeWindowStart, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "GameTimeWindowEnd":
                                {
                                    if (obj != null)
                                    {
                                        bindings.Update_ViewModel_SetAllDaysTemplate_GameTimeWindowEnd(obj.GameTimeWindowEnd, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "GameTimeLimitOption":
                                {
                                    if (obj != null)
                                    {
                                        bindings.Update_ViewModel_SetAllDaysTemplate_GameTimeLimitOption(obj.GameTimeLimitOption, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "ScreenTimeWindowStart":
                                {
                                    if (obj != null)
                                    {
                                        bindings.Update_ViewModel_SetAllDaysTemplate_ScreenTimeWindowStart(obj.ScreenTimeWindowStart, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "ScreenTimeWindowEnd":
                                {
                                    if (obj != null)
                                    {
                                        bindings.Update_ViewModel_SetAllDaysTemplate_ScreenTimeWindowEnd(obj.ScreenTimeWindowEnd, DATA_CHANGED);
                                    }
                                }
                                break;
                                case "ScreenTimeLimitOption":
                                {
                                    if (obj != null)
                                    {
                                        bindings.Update_ViewModel_SetAllDaysTemplate_ScreenTimeLimitOption(obj.ScreenTimeLimitOption, DATA_CHANGED);
                                    }
                                }
                                break;
                            }
                        }
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void UpdateChildListeners_ViewModel_SetAllDaysTemplate(global::AlriTra.Models.DayScheduleItem obj)
                {
                    if (obj != cache_ViewModel_SetAllDaysTemplate)
                    {
                        if (cache_ViewModel_SetAllDaysTemplate != null)
                        {
                            cache_ViewModel_SetAllDaysTemplate.PropertyChanged -= PropertyChanged_ViewModel_SetAllDaysTemplate;
                            cache_ViewModel_SetAllDaysTemplate = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_SetAllDaysTemplate = obj;
                            obj.PropertyChanged += PropertyChanged_ViewModel_SetAllDaysTemplate;
                        }
                    }
                }
                
                public void PropertyChanged_ViewModel_NextUpToday(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void CollectionChanged_ViewModel_NextUpToday(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void UpdateChildListeners_ViewModel_NextUpToday(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.UpcomingBreakItem> obj)
                {
                    if (obj != cache_ViewModel_NextUpToday)
                    {
                        if (cache_ViewModel_NextUpToday != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel_NextUpToday).PropertyChanged -= PropertyChanged_ViewModel_NextUpToday;
                            cache_ViewModel_NextUpToday.CollectionChanged -= CollectionChanged_ViewModel_NextUpToday;
                            cache_ViewModel_NextUpToday = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_NextUpToday = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel_NextUpToday;
                            obj.CollectionChanged += CollectionChanged_ViewModel_NextUpToday;
                        }
                    }
                }
                
                public void PropertyChanged_ViewModel_EnforcementSummary(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void CollectionChanged_ViewModel_EnforcementSummary(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void UpdateChildListeners_ViewModel_EnforcementSummary(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.EnforcementSummaryItem> obj)
                {
                    if (obj != cache_ViewModel_EnforcementSummary)
                    {
                        if (cache_ViewModel_EnforcementSummary != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel_EnforcementSummary).PropertyChanged -= PropertyChanged_ViewModel_EnforcementSummary;
                            cache_ViewModel_EnforcementSummary.CollectionChanged -= CollectionChanged_ViewModel_EnforcementSummary;
                            cache_ViewModel_EnforcementSummary = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_EnforcementSummary = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel_EnforcementSummary;
                            obj.CollectionChanged += CollectionChanged_ViewModel_EnforcementSummary;
                        }
                    }
                }
                
                public void PropertyChanged_ViewModel_DraftBreaks(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void CollectionChanged_ViewModel_DraftBreaks(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void UpdateChildListeners_ViewModel_DraftBreaks(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.ScheduledBreakRow> obj)
                {
                    if (obj != cache_ViewModel_DraftBreaks)
                    {
                        if (cache_ViewModel_DraftBreaks != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel_DraftBreaks).PropertyChanged -= PropertyChanged_ViewModel_DraftBreaks;
                            cache_ViewModel_DraftBreaks.CollectionChanged -= CollectionChanged_ViewModel_DraftBreaks;
                            cache_ViewModel_DraftBreaks = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_DraftBreaks = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel_DraftBreaks;
                            obj.CollectionChanged += CollectionChanged_ViewModel_DraftBreaks;
                        }
                    }
                }
                
                public void PropertyChanged_ViewModel_MemberCard(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void UpdateChildListeners_ViewModel_MemberCard(global::AlriTra.Models.FamilyMemberCard obj)
                {
                    if (obj != cache_ViewModel_MemberCard)
                    {
                        if (cache_ViewModel_MemberCard != null)
                        {
                            cache_ViewModel_MemberCard.PropertyChanged -= PropertyChanged_ViewModel_MemberCard;
                            cache_ViewModel_MemberCard = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_MemberCard = obj;
                            obj.PropertyChanged += PropertyChanged_ViewModel_MemberCard;
                        }
                    }
                }
                
                public void PropertyChanged_ViewModel_FamilyMembers(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void CollectionChanged_ViewModel_FamilyMembers(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                {
                    ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                
                public void UpdateChildListeners_ViewModel_FamilyMembers(global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.FamilyMemberCard> obj)
                {
                    if (obj != cache_ViewModel_FamilyMembers)
                    {
                        if (cache_ViewModel_FamilyMembers != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_ViewModel_FamilyMembers).PropertyChanged -= PropertyChanged_ViewModel_FamilyMembers;
                            cache_ViewModel_FamilyMembers.CollectionChanged -= CollectionChanged_ViewModel_FamilyMembers;
                            cache_ViewModel_FamilyMembers = null;
                        }
                        if (obj != null)
                        {
                            cache_ViewModel_FamilyMembers = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_ViewModel_FamilyMembers;
                            obj.CollectionChanged += CollectionChanged_ViewModel_FamilyMembers;
                        }
                    }
                }
                
                public void RegisterTwoWayListener_78(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedValueProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_78_SelectedValue();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_79(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedValueProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_79_SelectedValue();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_80(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedValueProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_80_SelectedValue();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_81(global::Microsoft.UI.Xaml.Controls.ToggleSwitch sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.ToggleSwitch.IsOnProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_81_IsOn();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_116(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_116_SelectedItem();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_117(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_117_SelectedItem();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_118(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_118_SelectedItem();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_119(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_119_SelectedItem();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_120(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_120_SelectedItem();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_121(global::Microsoft.UI.Xaml.Controls.ComboBox sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.Selector.SelectedItemProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_121_SelectedItem();
                        }
                    });
                }
 
                public void RegisterTwoWayListener_136(global::Microsoft.UI.Xaml.Controls.ToggleSwitch sourceObject)
                {
                    sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.ToggleSwitch.IsOnProperty, (sender, prop)=>
                    {
                        ChildSchedulePage.ChildSchedulePage_obj1_Bindings bindings = TryGetBindingObject();
                        if (bindings != null)
                        {
                            bindings.UpdateTwoWay_136_IsOn();
                        }
                    });
                }
            }
        }
    }
}

#pragma warning restore 1591
