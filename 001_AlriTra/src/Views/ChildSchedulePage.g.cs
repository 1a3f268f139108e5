#pragma warning disable 1591

namespace AlriTra.Views
{
    partial class ChildSchedulePage : 
        global::Microsoft.UI.Xaml.Controls.Page, 
        global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target)
        {
            switch(connectionId)
            {
            case 1:
                {
                    #line 29 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    RootPage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Page>(target);
                    #line default
                }
                break;
            case 11:
                {
                    #line 95 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Grid)target).Tapped += this.BreakRowHeader_Tapped;
                    #line default
                }
                break;
            case 16:
                {
                    #line 140 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakEditCancel_Click;
                    #line default
                }
                break;
            case 17:
                {
                    #line 149 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakEditSave_Click;
                    #line default
                }
                break;
            case 23:
                {
                    #line 194 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakWindowAdd_Click;
                    #line default
                }
                break;
            case 25:
                {
                    #line 210 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakDayPreset_Click;
                    #line default
                }
                break;
            case 26:
                {
                    #line 211 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakDayPreset_Click;
                    #line default
                }
                break;
            case 27:
                {
                    #line 212 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakDayPreset_Click;
                    #line default
                }
                break;
            case 30:
                {
                    #line 225 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakRowEdit_Click;
                    #line default
                }
                break;
            case 31:
                {
                    #line 251 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakRowDuplicate_Click;
                    #line default
                }
                break;
            case 32:
                {
                    #line 244 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakRowDelete_Click;
                    #line default
                }
                break;
            case 36:
                {
                    #line 262 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakRowExpand_Click;
                    #line default
                }
                break;
            case 39:
                {
                    #line 311 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.ToggleSwitch)target).Toggled += this.ScheduledInterruptionToggle_Toggled;
                    #line default
                }
                break;
            case 49:
                {
                    #line 213 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakWindowRemove_Click;
                    #line default
                }
                break;
            case 51:
                {
                    #line 202 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.BreakDayToggle_Click;
                    #line default
                }
                break;
            case 55:
                {
                    #line 74 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.AdaptiveStates = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.VisualStateGroup>(target);
                    #line default
                }
                break;
            case 56:
                {
                    #line 79 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.WideState = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.VisualState>(target);
                    #line default
                }
                break;
            case 57:
                {
                    #line 85 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.MediumState = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.VisualState>(target);
                    #line default
                }
                break;
            case 58:
                {
                    #line 90 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.NarrowState = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.VisualState>(target);
                    #line default
                }
                break;
            case 60:
                {
                    #line 32 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.ScheduleToastHost = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    #line default
                }
                break;
            case 63:
                {
                    #line 36 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.MainStack = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    #line default
                }
                break;
            case 67:
                {
                    #line 45 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.ParentColumns = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    #line default
                }
                break;
            case 69:
                {
                    #line 49 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.ChildHeaderGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    #line default
                }
                break;
            case 71:
                {
                    #line 57 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.ChildColumns = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    #line default
                }
                break;
            case 72:
                {
                    #line 68 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.ChildRail = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    #line default
                }
                break;
            case 101:
                {
                    #line 80 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.ChildTimeBankHost = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    #line default
                }
                break;
            case 105:
                {
                    #line 106 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.ParentRail = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    #line default
                }
                break;
            case 109:
                {
                    #line 202 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.SetAllDaysButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    #line default
                }
                break;
            case 110:
                {
                    #line 206 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.ApplyPresetButton = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    #line default
                }
                break;
            case 111:
                {
                    #line 209 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.WeeklyPresetMenuFlyout = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)this.WeeklyPresetMenuFlyout).Opening += this.WeeklyPresetFlyout_Opening;
                    #line default
                }
                break;
            case 112:
                {
                    #line 218 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.SetAllDaysFlyout = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Flyout>(target);
                    #line default
                }
                break;
            case 114:
                {
                    #line 222 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.SetAllDaysFlyoutCancel_Click;
                    #line default
                }
                break;
            case 115:
                {
                    #line 223 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.SetAllDaysFlyoutApply_Click;
                    #line default
                }
                break;
            case 132:
                {
                    #line 276 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.EnforcementSummaryLine_Click;
                    #line default
                }
                break;
            case 143:
                {
                    #line 220 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.BreakRowsHost = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>(target);
                    #line default
                }
                break;
            case 145:
                {
                    #line 270 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.BreakTimerGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    #line default
                }
                break;
            case 147:
                {
                    #line 278 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.BreakTimerStartAfter = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    #line default
                }
                break;
            case 148:
                {
                    #line 295 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.BreakTimerDuration = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    #line default
                }
                break;
            case 156:
                {
                    #line 305 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.BreakKindGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    #line default
                }
                break;
            case 157:
                {
                    #line 309 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.BreakKindMeal = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.BreakKindMeal).Click += this.AddScheduledBreakOfKind_Click;
                    #line default
                }
                break;
            case 158:
                {
                    #line 317 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.BreakKindHomework = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.BreakKindHomework).Click += this.AddScheduledBreakOfKind_Click;
                    #line default
                }
                break;
            case 159:
                {
                    #line 325 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.BreakKindBedtime = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.BreakKindBedtime).Click += this.AddScheduledBreakOfKind_Click;
                    #line default
                }
                break;
            case 160:
                {
                    #line 333 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.BreakKindCustom = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.BreakKindCustom).Click += this.AddScheduledBreakOfKind_Click;
                    #line default
                }
                break;
            case 161:
                {
                    #line 342 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.AddBreakPrimary_Click;
                    #line default
                }
                break;
            case 162:
                {
                    #line 314 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)target).Click += this.AddScheduledBreakOfKind_Click;
                    #line default
                }
                break;
            case 163:
                {
                    #line 323 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)target).Click += this.AddScheduledBreakOfKind_Click;
                    #line default
                }
                break;
            case 164:
                {
                    #line 331 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)target).Click += this.AddScheduledBreakOfKind_Click;
                    #line default
                }
                break;
            case 165:
                {
                    #line 341 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)target).Click += this.AddScheduledBreakOfKind_Click;
                    #line default
                }
                break;
            case 166:
                {
                    #line 359 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.AllowedHoursEditor = global::WinRT.CastExtensions.As<global::AlriTra.Views.Controls.AllowedHoursTimeline>(target);
                    this.AllowedHoursEditor.WindowsChanged += this.AllowedHoursEditor_WindowsChanged;
                    #line default
                }
                break;
            case 169:
                {
                    #line 396 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.DailyLimitRows = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>(target);
                    #line default
                }
                break;
            case 179:
                {
                    #line 467 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.WeeklyFieldsGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    #line default
                }
                break;
            case 181:
                {
                    #line 471 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.WeeklyGameField = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    #line default
                }
                break;
            case 186:
                {
                    #line 478 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.RulesTab_Click;
                    #line default
                }
                break;
            case 190:
                {
                    #line 501 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.RulesTab_Click;
                    #line default
                }
                break;
            case 193:
                {
                    #line 524 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.RulesTab_Click;
                    #line default
                }
                break;
            case 198:
                {
                    #line 553 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    this.WeekOverview = global::WinRT.CastExtensions.As<global::AlriTra.Views.Controls.ScheduleWeekOverview>(target);
                    this.WeekOverview.BreakSelected += this.WeekOverview_BreakSelected;
                    this.WeekOverview.AllowedBandSelected += this.WeekOverview_AllowedBandSelected;
                    #line default
                }
                break;
            case 201:
                {
                    #line 579 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)target).Click += this.ReviewBreaks_Click;
                    #line default
                }
                break;
            }
            this._contentLoaded = true;
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
        {
            global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
            ChildSchedulePage_obj1_Bindings bindings;
            ChildSchedulePage_obj3_Bindings bindings3;
            ChildSchedulePage_obj10_Bindings bindings10;
            ChildSchedulePage_obj45_Bindings bindings45;
            ChildSchedulePage_obj51_Bindings bindings51;
            ChildSchedulePage_obj53_Bindings bindings53;
            ChildSchedulePage_obj85_Bindings bindings85;
            ChildSchedulePage_obj126_Bindings bindings126;
            ChildSchedulePage_obj132_Bindings bindings132;
            ChildSchedulePage_obj171_Bindings bindings171;

            switch(connectionId)
            {
            case 1:
                {
                    #line 29 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Page element1 = (global::Microsoft.UI.Xaml.Controls.Page)target;
                    bindings = new ChildSchedulePage_obj1_Bindings();
                    returnValue = bindings;
                    bindings.SetDataRoot(this);
                    bindings.SetConverterLookupRoot(this);
                    this.Bindings = bindings;
                    element1.Loading += bindings.Loading;
                    #line default
                }
                break;
            case 3:
                {
                    #line 85 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Grid element2 = (global::Microsoft.UI.Xaml.Controls.Grid)target;
                    bindings3 = new ChildSchedulePage_obj3_Bindings();
                    returnValue = bindings3;
                    bindings3.SetDataRoot(element2.DataContext);
                    element2.DataContextChanged += bindings3.DataContextChangedHandler;
                    global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element2, bindings3);
                    global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element2, bindings3);
                    #line default
                }
                break;
            case 10:
                {
                    #line 126 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Border element3 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                    bindings10 = new ChildSchedulePage_obj10_Bindings();
                    returnValue = bindings10;
                    bindings10.SetDataRoot(element3.DataContext);
                    element3.DataContextChanged += bindings10.DataContextChangedHandler;
                    global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element3, bindings10);
                    global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element3, bindings10);
                    #line default
                }
                break;
            case 45:
                {
                    #line 230 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Grid element4 = (global::Microsoft.UI.Xaml.Controls.Grid)target;
                    bindings45 = new ChildSchedulePage_obj45_Bindings();
                    returnValue = bindings45;
                    bindings45.SetDataRoot(element4.DataContext);
                    element4.DataContextChanged += bindings45.DataContextChangedHandler;
                    global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element4, bindings45);
                    global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element4, bindings45);
                    #line default
                }
                break;
            case 51:
                {
                    #line 213 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Button element5 = (global::Microsoft.UI.Xaml.Controls.Button)target;
                    bindings51 = new ChildSchedulePage_obj51_Bindings();
                    returnValue = bindings51;
                    bindings51.SetDataRoot(element5.DataContext);
                    element5.DataContextChanged += bindings51.DataContextChangedHandler;
                    global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element5, bindings51);
                    global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element5, bindings51);
                    #line default
                }
                break;
            case 53:
                {
                    #line 248 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Border element6 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                    bindings53 = new ChildSchedulePage_obj53_Bindings();
                    returnValue = bindings53;
                    bindings53.SetDataRoot(element6.DataContext);
                    element6.DataContextChanged += bindings53.DataContextChangedHandler;
                    global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element6, bindings53);
                    global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element6, bindings53);
                    #line default
                }
                break;
            case 85:
                {
                    #line 246 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Border element7 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                    bindings85 = new ChildSchedulePage_obj85_Bindings();
                    returnValue = bindings85;
                    bindings85.SetDataRoot(element7.DataContext);
                    element7.DataContextChanged += bindings85.DataContextChangedHandler;
                    global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element7, bindings85);
                    global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element7, bindings85);
                    #line default
                }
                break;
            case 126:
                {
                    #line 172 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Grid element8 = (global::Microsoft.UI.Xaml.Controls.Grid)target;
                    bindings126 = new ChildSchedulePage_obj126_Bindings();
                    returnValue = bindings126;
                    bindings126.SetDataRoot(element8.DataContext);
                    element8.DataContextChanged += bindings126.DataContextChangedHandler;
                    global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element8, bindings126);
                    global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element8, bindings126);
                    #line default
                }
                break;
            case 132:
                {
                    #line 132 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Button element9 = (global::Microsoft.UI.Xaml.Controls.Button)target;
                    bindings132 = new ChildSchedulePage_obj132_Bindings();
                    returnValue = bindings132;
                    bindings132.SetDataRoot(element9.DataContext);
                    element9.DataContextChanged += bindings132.DataContextChangedHandler;
                    global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element9, bindings132);
                    global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element9, bindings132);
                    #line default
                }
                break;
            case 171:
                {
                    #line 373 "Controls\..\..\..\..\Views\ChildSchedulePage.xaml"
                    global::Microsoft.UI.Xaml.Controls.Border element10 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                    bindings171 = new ChildSchedulePage_obj171_Bindings();
                    returnValue = bindings171;
                    bindings171.SetDataRoot(element10.DataContext);
                    element10.DataContextChanged += bindings171.DataContextChangedHandler;
                    global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element10, bindings171);
                    global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element10, bindings171);
                    #line default
                }
                break;
            }
            return returnValue;
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private static class XamlBindingSetters
        {
        
            public static void Set_Microsoft_UI_Xaml_UIElement_Visibility(global::Microsoft.UI.Xaml.UIElement obj, global::Microsoft.UI.Xaml.Visibility value)
            {
                obj.Visibility = value;
            }
            public static void Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(global::Microsoft.UI.Xaml.Controls.TextBlock obj, global::System.String value, global::System.String targetNullValue)
            {
                if (value == null && targetNullValue != null)
                {
                    value = targetNullValue;
                }
                obj.Text = value ?? global::System.String.Empty;
            }
            public static void Set_AlriTra_Views_Controls_ChildPageNavigator_IsChildMode(global::AlriTra.Views.Controls.ChildPageNavigator obj, global::System.Boolean value)
            {
                obj.IsChildMode = value;
            }
            public static void Set_Microsoft_UI_Xaml_Controls_ItemsControl_ItemsSource(global::Microsoft.UI.Xaml.Controls.ItemsControl obj, global::System.Object value, global::System.String targetNullValue)
            {
                if (value == null && targetNullValue != null)
                {
                    value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Object), targetNullValue);
                }
                obj.ItemsSource = value;
            }
            public static void Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase obj, global::System.Windows.Input.ICommand value, global::System.String targetNullValue)
            {
                if (value == null && targetNullValue != null)
                {
                    value = (global::System.Windows.Input.ICommand) global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Windows.Input.ICommand), targetNullValue);
                }
                obj.Command = value;
            }
            public static void Set_Microsoft_UI_Xaml_Controls_Primitives_Selector_SelectedValue(global::Microsoft.UI.Xaml.Controls.Primitives.Selector obj, global::System.Object value, global::System.String targetNullValue)
            {
                if (value == null && targetNullValue != null)
                {
                    value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Object), targetNullValue);
                }
                obj.SelectedValue = value;
            }
            public static void Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(global::Microsoft.UI.Xaml.Controls.Control obj, global::System.Boolean value)
            {
                obj.IsEnabled = value;
            }
            public static void Set_Microsoft_UI_Xaml_Controls_ToggleSwitch_IsOn(global::Microsoft.UI.Xaml.Controls.ToggleSwitch obj, global::System.Boolean value)
            {
                obj.IsOn = value;
            }
            public static void Set_AlriTra_Views_Controls_AllowedHoursTimeline_Days(global::AlriTra.Views.Controls.AllowedHoursTimeline obj, global::System.Object value, global::System.String targetNullValue)
            {
                if (value == null && targetNullValue != null)
                {
                    value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Object), targetNullValue);
                }
                obj.Days = value;
            }
            public static void Set_AlriTra_Views_Controls_ChildWeekDayPicker_Lanes(global::AlriTra.Views.Controls.ChildWeekDayPicker obj, global::System.Object value, global::System.String targetNullValue)
            {
                if (value == null && targetNullValue != null)
                {
                    value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Object), targetNullValue);
                }
                obj.Lanes = value;
            }
            public static void Set_AlriTra_Views_Controls_ScheduleWeekOverview_Lanes(global::AlriTra.Views.Controls.ScheduleWeekOverview obj, global::System.Object value, global::System.String targetNullValue)
            {
                if (value == null && targetNullValue != null)
                {
                    value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Object), targetNullValue);
                }
                obj.Lanes = value;
            }
            public static void Set_AlriTra_Views_Controls_ChildWeekDayPicker_NowMinutes(global::AlriTra.Views.Controls.ChildWeekDayPicker obj, global::System.Int32 value)
            {
                obj.NowMinutes = value;
            }
            public static void Set_AlriTra_Views_Controls_ScheduleWeekOverview_NowMinutes(global::AlriTra.Views.Controls.ScheduleWeekOverview obj, global::System.Int32 value)
            {
                obj.NowMinutes = value;
            }
            public static void Set_Microsoft_UI_Xaml_Documents_Run_Text(global::Microsoft.UI.Xaml.Documents.Run obj, global::System.String value, global::System.String targetNullValue)
            {
                if (value == null && targetNullValue != null)
                {
                    value = targetNullValue;
                }
                obj.Text = value ?? global::System.String.Empty;
            }
            public static void Set_Microsoft_UI_Xaml_Controls_Primitives_RangeBase_Value(global::Microsoft.UI.Xaml.Controls.Primitives.RangeBase obj, global::System.Double value)
            {
                obj.Value = value;
            }
            public static void Set_Microsoft_UI_Xaml_Controls_Primitives_Selector_SelectedItem(global::Microsoft.UI.Xaml.Controls.Primitives.Selector obj, global::System.Object value, global::System.String targetNullValue)
            {
                if (value == null && targetNullValue != null)
                {
                    value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.Object), targetNullValue);
                }
                obj.SelectedItem = value;
            }
            public static void Set_AlriTra_Views_Controls_AllowedHoursTimeline_IsEditable(global::AlriTra.Views.Controls.AllowedHoursTimeline obj, global::System.Boolean value)
            {
                obj.IsEditable = value;
            }
            public static void Set_AlriTra_Views_Controls_AllowedHoursTimeline_WindowCap(global::AlriTra.Views.Controls.AllowedHoursTimeline obj, global::System.Int32 value)
            {
                obj.WindowCap = value;
            }
            public static void Set_AlriTra_Views_Controls_AllowedHoursTimeline_Today(global::AlriTra.Views.Controls.AllowedHoursTimeline obj, global::System.Nullable<global::System.DayOfWeek> value, global::System.String targetNullValue)
            {
                if (!value.HasValue && targetNullValue != null)
                {
                    value = (global::System.DayOfWeek?)(global::System.DayOfWeek) global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::System.DayOfWeek), targetNullValue);
                }
                obj.Today = value;
            }
        }
    }
}

#pragma warning restore 1591
