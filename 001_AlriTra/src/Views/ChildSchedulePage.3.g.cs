#pragma warning disable 1591

namespace AlriTra.Views
{
    [global::WinRT.WinRTExposedType(typeof(global::WinRT.AlriTraVtableClasses.AlriTra_Views_LogoutPageWinRTTypeDetails))]
    [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IUIElementOverrides")]
    public sealed partial class ChildSchedulePage : 
        global::Microsoft.UI.Xaml.Controls.Page, 
        global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2409")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.AlriTraVtableClasses.AlriTra_Views_Controls_HeaderBar_HeaderBar_obj1_BindingsWinRTTypeDetails))]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.Markup.IComponentConnector")]
        private class ChildSchedulePage_obj1_Bindings :
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IChildSchedulePage_Bindings
        {
            public void Connect(int connectionId, object target)
            {
                switch(connectionId)
                {
                    case 59:
                        this.obj59 = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                        break;
                    case 60:
                        this.obj60 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                        break;
                    case 61:
                        this.obj61 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 62:
                        this.obj62 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 63:
                        break;
                    case 64:
                        this.obj64 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                        break;
                    case 65:
                        this.obj65 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                        break;
                    case 66:
                        this.obj66 = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                        break;
                    case 67:
                        this.obj67 = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                        break;
                    case 68:
                        this.obj68 = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                        break;
                    case 69:
                        break;
                    case 70:
                        this.obj70 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 71:
                        break;
                    case 72:
                        break;
                    case 73:
                        this.obj73 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                        break;
                    case 74:
                        this.obj74 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 75:
                        this.obj75 = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                        break;
                    case 76:
                        this.obj76 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                        break;
                    case 77:
                        this.obj77 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 78:
                        this.obj78 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_78(this.obj78);
                        break;
                    case 79:
                        this.obj79 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_79(this.obj79);
                        break;
                    case 80:
                        this.obj80 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_80(this.obj80);
                        break;
                    case 81:
                        this.obj81 = target.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>();
                        this.bindingsTracking.RegisterTwoWayListener_81(this.obj81);
                        break;
                    case 82:
                        this.obj82 = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                        break;
                    case 83:
                        this.obj83 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 84:
                        break;
                    case 85:
                        break;
                    case 86:
                        break;
                    case 87:
                        break;
                    case 88:
                        break;
                    case 89:
                        break;
                    case 90:
                        this.obj90 = target.As<global::AlriTra.Views.Controls.ChildWeekDayPicker>();
                        break;
                    case 91:
                        this.obj91 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 92:
                        this.obj92 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                        break;
                    case 93:
                        this.obj93 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                        break;
                    case 94:
                        this.obj94 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                        break;
                    case 95:
                        this.obj95 = target.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>();
                        break;
                    case 96:
                        this.obj96 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 97:
                        this.obj97 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 98:
                        this.obj98 = target.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>();
                        break;
                    case 99:
                        this.obj99 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 100:
                        this.obj100 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 101:
                        break;
                    case 102:
                        this.obj102 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                        break;
                    case 103:
                        this.obj103 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 104:
                        this.obj104 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 105:
                        break;
                    case 106:
                        this.obj106 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 107:
                        this.obj107 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                        break;
                    case 108:
                        this.obj108 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                        break;
                    case 109:
                        break;
                    case 110:
                        break;
                    case 111:
                        break;
                    case 112:
                        break;
                    case 113:
                        this.obj113 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 114:
                        break;
                    case 115:
                        this.obj115 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                        break;
                    case 116:
                        this.obj116 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_116(this.obj116);
                        break;
                    case 117:
                        this.obj117 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_117(this.obj117);
                        break;
                    case 118:
                        this.obj118 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_118(this.obj118);
                        break;
                    case 119:
                        this.obj119 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_119(this.obj119);
                        break;
                    case 120:
                        this.obj120 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_120(this.obj120);
                        break;
                    case 121:
                        this.obj121 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_121(this.obj121);
                        break;
                    case 122:
                        this.obj122 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                        break;
                    case 123:
                        this.obj123 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 124:
                        this.obj124 = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                        break;
                    case 125:
                        break;
                    case 126:
                        break;
                    case 127:
                        break;
                    case 128:
                        break;
                    case 129:
                        break;
                    case 130:
                        this.obj130 = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                        break;
                    case 131:
                        break;
                    case 132:
                        break;
                    case 133:
                        break;
                    case 134:
                        break;
                    case 135:
                        break;
                    case 136:
                        this.obj136 = target.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>();
                        this.bindingsTracking.RegisterTwoWayListener_136(this.obj136);
                        break;
                    case 137:
                        this.obj137 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 138:
                        this.obj138 = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                        break;
                    case 139:
                        this.obj139 = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                        break;
                    case 140:
                        this.obj140 = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                        break;
                    case 141:
                        this.obj141 = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                        break;
                    case 142:
                        this.obj142 = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                        break;
                    case 143:
                        this.obj143 = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                        break;
                    case 144:
                        this.obj144 = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                        break;
                    case 145:
                        this.obj145 = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                        break;
                    case 146:
                        this.obj146 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 147:
                        break;
                    case 148:
                        break;
                    case 149:
                        this.obj149 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_149(this.obj149);
                        break;
                    case 150:
                        this.obj150 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_150(this.obj150);
                        break;
                    case 151:
                        this.obj151 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_151(this.obj151);
                        break;
                    case 152:
                        this.obj152 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                        break;
                    case 153:
                        this.obj153 = target.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>();
                        this.bindingsTracking.RegisterTwoWayListener_153(this.obj153);
                        break;
                    case 154:
                        this.obj154 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 155:
                        this.obj155 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 156:
                        break;
                    case 157:
                        break;
                    case 158:
                        break;
                    case 159:
                        break;
                    case 160:
                        break;
                    case 161:
                        break;
                    case 162:
                        break;
                    case 163:
                        break;
                    case 164:
                        break;
                    case 165:
                        break;
                    case 166:
                        this.obj166 = target.As<global::AlriTra.Views.Controls.AllowedHoursTimeline>();
                        break;
                    case 167:
                        this.obj167 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 168:
                        this.obj168 = target.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>();
                        this.bindingsTracking.RegisterTwoWayListener_168(this.obj168);
                        break;
                    case 169:
                        this.obj169 = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                        break;
                    case 170:
                        break;
                    case 171:
                        break;
                    case 172:
                        break;
                    case 173:
                        break;
                    case 174:
                        break;
                    case 175:
                        break;
                    case 176:
                        break;
                    case 177:
                        this.obj177 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 178:
                        this.obj178 = target.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>();
                        this.bindingsTracking.RegisterTwoWayListener_178(this.obj178);
                        break;
                    case 179:
                        break;
                    case 180:
                        this.obj180 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 181:
                        break;
                    case 182:
                        this.obj182 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_182(this.obj182);
                        break;
                    case 183:
                        this.obj183 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                        this.bindingsTracking.RegisterTwoWayListener_183(this.obj183);
                        break;
                    case 184:
                        this.obj184 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 185:
                        this.obj185 = target.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>();
                        this.bindingsTracking.RegisterTwoWayListener_185(this.obj185);
                        break;
                    case 186:
                        break;
                    case 187:
                        this.obj187 = target.As<global::Microsoft.UI.Xaml.Shapes.Rectangle>();
                        break;
                    case 188:
                        this.obj188 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 189:
                        this.obj189 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 190:
                        break;
                    case 191:
                        this.obj191 = target.As<global::Microsoft.UI.Xaml.Shapes.Rectangle>();
                        break;
                    case 192:
                        this.obj192 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 193:
                        break;
                    case 194:
                        this.obj194 = target.As<global::Microsoft.UI.Xaml.Shapes.Rectangle>();
                        break;
                    case 195:
                        this.obj195 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 196:
                        this.obj196 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 197:
                        this.obj197 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                        break;
                    case 198:
                        this.obj198 = target.As<global::AlriTra.Views.Controls.ScheduleWeekOverview>();
                        break;
                    case 199:
                        this.obj199 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                        break;
                    case 200:
                        this.obj200 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                        break;
                    case 201:
                        break;
                    case 202:
                        this.obj202 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 203:
                        this.obj203 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 204:
                        this.obj204 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                        break;
                    case 205:
                        this.obj205 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                        break;
                    case 206:
                        this.obj206 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 207:
                        this.obj207 = target.As<global::AlriTra.Views.Controls.ChildPageNavigator>();
                        break;
                    case 208:
                        this.obj208 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                        break;
                    case 209:
                        this.obj209 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                        break;
                    case 210:
                        this.obj210 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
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

            public void Initialize()
            {
                if (!this.initialized)
                {
                    this.Update();
                }
            }
            
            public void Update()
            {
                this.Update_(this.dataRoot, NOT_PHASED);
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
                    this.dataRoot = newDataRoot.As<global::AlriTra.Views.ChildSchedulePage>();
                    return true;
                }
                return false;
            }

            public void Activated(object obj, global::Microsoft.UI.Xaml.WindowActivatedEventArgs data)
            {
                this.Initialize();
            }
            
            public void Loading(global::Microsoft.UI.Xaml.FrameworkElement src, object data)
            {
                this.Initialize();
            }

            public void SetConverterLookupRoot(global::Microsoft.UI.Xaml.FrameworkElement rootElement)
            {
                this.converterLookupRoot = new global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement>(rootElement);
            }

            public global::Microsoft.UI.Xaml.Data.IValueConverter LookupConverter(string key)
            {
                if (this.localResources == null)
                {
                    global::Microsoft.UI.Xaml.FrameworkElement fe;
                    this.converterLookupRoot.TryGetTarget(out fe);
                    this.localResources = fe.Resources;
                    this.converterLookupRoot = null;
                }
                return this.localResources.ContainsKey(key) ? (global::Microsoft.UI.Xaml.Data.IValueConverter) this.localResources[key] : (global::Microsoft.UI.Xaml.Data.IValueConverter) global::Microsoft.UI.Xaml.Application.Current.Resources[key];
            }

            private bool TryGet_ViewModel_UnsavedChangeCount(out int val)
            {
                global::AlriTra.ViewModels.ChildScheduleViewModel staticValue;
                if (this.TryGet_ViewModel(out staticValue) && staticValue is not null)
                {
                    val = staticValue.UnsavedChangeCount;
                    return true;
                }
                val = (int) default;
                return false;
            }

            private bool TryGet_ViewModel(out global::AlriTra.ViewModels.ChildScheduleViewModel val)
            {
                global::AlriTra.Views.ChildSchedulePage staticValue;
                if (this.TryGet_(out staticValue) && staticValue is not null)
                {
                    val = staticValue.ViewModel;
                    return true;
                }
                val = (global::AlriTra.ViewModels.ChildScheduleViewModel) default;
                return false;
            }

            private bool TryGet_(out global::AlriTra.Views.ChildSchedulePage val)
            {
                val = this.dataRoot;
                return true;
            }

            private bool TryGet_ViewModel_SetAllDaysTemplate_GameTimeLimitMinutes(out int val)
            {
                global::AlriTra.Models.DayScheduleItem staticValue;
                if (this.TryGet_ViewModel_SetAllDaysTemplate(out staticValue) && staticValue is not null)
                {
                    val = staticValue.GameTimeLimitMinutes;
                    return true;
                }
                val = (int) default;
                return false;
            }

            private bool TryGet_ViewModel_SetAllDaysTemplate(out global::AlriTra.Models.DayScheduleItem val)
            {
                global::AlriTra.ViewModels.ChildScheduleViewModel staticValue;
                if (this.TryGet_ViewModel(out staticValue) && staticValue is not null)
                {
                    val = staticValue.SetAllDaysTemplate;
                    return true;
                }
                val = (global::AlriTra.Models.DayScheduleItem) default;
                return false;
            }

            private bool TryGet_ViewModel_SetAllDaysTemplate_ScreenTimeLimitMinutes(out int val)
            {
                global::AlriTra.Models.DayScheduleItem staticValue;
                if (this.TryGet_ViewModel_SetAllDaysTemplate(out staticValue) && staticValue is not null)
                {
                    val = staticValue.ScreenTimeLimitMinutes;
                    return true;
                }
                val = (int) default;
                return false;
            }

            private bool TryGet_ViewModel_MasterLimitsEnabled(out bool val)
            {
                global::AlriTra.ViewModels.ChildScheduleViewModel staticValue;
                if (this.TryGet_ViewModel(out staticValue) && staticValue is not null)
                {
                    val = staticValue.MasterLimitsEnabled;
                    return true;
                }
                val = (bool) default;
                return false;
            }

            private bool TryGet_ViewModel_IsBreaksTabSelected(out bool val)
            {
                global::AlriTra.ViewModels.ChildScheduleViewModel staticValue;
                if (this.TryGet_ViewModel(out staticValue) && staticValue is not null)
                {
                    val = staticValue.IsBreaksTabSelected;
                    return true;
                }
                val = (bool) default;
                return false;
            }

            private bool TryGet_ViewModel_IsAllowedHoursTabSelected(out bool val)
            {
                global::AlriTra.ViewModels.ChildScheduleViewModel staticValue;
                if (this.TryGet_ViewModel(out staticValue) && staticValue is not null)
                {
                    val = staticValue.IsAllowedHoursTabSelected;
                    return true;
                }
                val = (bool) default;
                return false;
            }

            private bool TryGet_ViewModel_IsLimitsTabSelected(out bool val)
            {
                global::AlriTra.ViewModels.ChildScheduleViewModel staticValue;
                if (this.TryGet_ViewModel(out staticValue) && staticValue is not null)
                {
                    val = staticValue.IsLimitsTabSelected;
                    return true;
                }
                val = (bool) default;
                return false;
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_FormatUnsavedChanges_1220552244(global::System.Int32 phase)
            {
                int __AlriTra_Helpers_ScheduleUiHelper_FormatUnsavedChanges_1220552244_x;

                if (this.TryGet_ViewModel_UnsavedChangeCount(out __AlriTra_Helpers_ScheduleUiHelper_FormatUnsavedChanges_1220552244_x) is not true)
                {
                    return;
                }

                string __AlriTra_Helpers_ScheduleUiHelper_FormatUnsavedChanges_1220552244_return = global::AlriTra.Helpers.ScheduleUiHelper.FormatUnsavedChanges(__AlriTra_Helpers_ScheduleUiHelper_FormatUnsavedChanges_1220552244_x);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj106, __AlriTra_Helpers_ScheduleUiHelper_FormatUnsavedChanges_1220552244_return, null);
                }
            }

            private void Invoke_AlriTra_Helpers_DayScheduleHelper_M_GetValidationVisibility_1539731962(global::System.Int32 phase)
            {
                int __AlriTra_Helpers_DayScheduleHelper_GetValidationVisibility_1539731962_x;
                if (this.TryGet_ViewModel_SetAllDaysTemplate_GameTimeLimitMinutes(out __AlriTra_Helpers_DayScheduleHelper_GetValidationVisibility_1539731962_x) is not true)
                {
                    return;
                }

                int __AlriTra_Helpers_DayScheduleHelper_GetValidationVisibility_1539731962_y;
                if (this.TryGet_ViewModel_SetAllDaysTemplate_ScreenTimeLimitMinutes(out __AlriTra_Helpers_DayScheduleHelper_GetValidationVisibility_1539731962_y) is not true)
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility __AlriTra_Helpers_DayScheduleHelper_GetValidationVisibility_1539731962_return = global::AlriTra.Helpers.DayScheduleHelper.GetValidationVisibility(__AlriTra_Helpers_DayScheduleHelper_GetValidationVisibility_1539731962_x, __AlriTra_Helpers_DayScheduleHelper_GetValidationVisibility_1539731962_y);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj113, __AlriTra_Helpers_DayScheduleHelper_GetValidationVisibility_1539731962_return);
                }
            }

            private void Invoke_AlriTra_ViewModels_ChildScheduleViewModel_M_ValidateDaySchedule_1539731962(global::System.Int32 phase)
            {
                int __AlriTra_ViewModels_ChildScheduleViewModel_ValidateDaySchedule_1539731962_x;
                if (this.TryGet_ViewModel_SetAllDaysTemplate_GameTimeLimitMinutes(out __AlriTra_ViewModels_ChildScheduleViewModel_ValidateDaySchedule_1539731962_x) is not true)
                {
                    return;
                }

                int __AlriTra_ViewModels_ChildScheduleViewModel_ValidateDaySchedule_1539731962_y;
                if (this.TryGet_ViewModel_SetAllDaysTemplate_ScreenTimeLimitMinutes(out __AlriTra_ViewModels_ChildScheduleViewModel_ValidateDaySchedule_1539731962_y) is not true)
                {
                    return;
                }

                bool __AlriTra_ViewModels_ChildScheduleViewModel_ValidateDaySchedule_1539731962_return = global::AlriTra.ViewModels.ChildScheduleViewModel.ValidateDaySchedule(__AlriTra_ViewModels_ChildScheduleViewModel_ValidateDaySchedule_1539731962_x, __AlriTra_ViewModels_ChildScheduleViewModel_ValidateDaySchedule_1539731962_y);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj115, __AlriTra_ViewModels_ChildScheduleViewModel_ValidateDaySchedule_1539731962_return);
                }
            }

            private void Invoke_AlriTra_Helpers_DayScheduleHelper_M_GetMasterSwitchTitle_375885072(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_DayScheduleHelper_GetMasterSwitchTitle_375885072_isEnabled;
                if (this.TryGet_ViewModel_MasterLimitsEnabled(out __AlriTra_Helpers_DayScheduleHelper_GetMasterSwitchTitle_375885072_isEnabled) is not true)
                {
                    return;
                }

                string __AlriTra_Helpers_DayScheduleHelper_GetMasterSwitchTitle_375885072_return = global::AlriTra.Helpers.DayScheduleHelper.GetMasterSwitchTitle(__AlriTra_Helpers_DayScheduleHelper_GetMasterSwitchTitle_375885072_isEnabled);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj137, __AlriTra_Helpers_DayScheduleHelper_GetMasterSwitchTitle_375885072_return, null);
                }
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTabUnderlineVisibility_1332620009(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1332620009_isSelected;
                if (this.TryGet_ViewModel_IsBreaksTabSelected(out __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1332620009_isSelected) is not true)
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1332620009_return = global::AlriTra.Helpers.ScheduleUiHelper.GetTabUnderlineVisibility(__AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1332620009_isSelected);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj187, __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1332620009_return);
                }
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTabFontWeight_1332620009(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1332620009_isSelected;
                if (this.TryGet_ViewModel_IsBreaksTabSelected(out __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1332620009_isSelected) is not true)
                {
                    return;
                }

                global::Windows.UI.Text.FontWeight __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1332620009_return = global::AlriTra.Helpers.ScheduleUiHelper.GetTabFontWeight(__AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1332620009_isSelected);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_FontWeight(this.obj188, __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1332620009_return);
                }
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTabForeground_1332620009(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1332620009_isSelected;
                if (this.TryGet_ViewModel_IsBreaksTabSelected(out __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1332620009_isSelected) is not true)
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1332620009_return = global::AlriTra.Helpers.ScheduleUiHelper.GetTabForeground(__AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1332620009_isSelected);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(this.obj188, __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1332620009_return, null);
                }
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTabUnderlineVisibility_84492160(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_84492160_isSelected;
                if (this.TryGet_ViewModel_IsAllowedHoursTabSelected(out __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_84492160_isSelected) is not true)
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_84492160_return = global::AlriTra.Helpers.ScheduleUiHelper.GetTabUnderlineVisibility(__AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_84492160_isSelected);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj191, __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_84492160_return);
                }
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTabFontWeight_84492160(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_84492160_isSelected;
                if (this.TryGet_ViewModel_IsAllowedHoursTabSelected(out __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_84492160_isSelected) is not true)
                {
                    return;
                }

                global::Windows.UI.Text.FontWeight __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_84492160_return = global::AlriTra.Helpers.ScheduleUiHelper.GetTabFontWeight(__AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_84492160_isSelected);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_FontWeight(this.obj192, __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_84492160_return);
                }
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTabForeground_84492160(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_84492160_isSelected;
                if (this.TryGet_ViewModel_IsAllowedHoursTabSelected(out __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_84492160_isSelected) is not true)
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_84492160_return = global::AlriTra.Helpers.ScheduleUiHelper.GetTabForeground(__AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_84492160_isSelected);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(this.obj192, __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_84492160_return, null);
                }
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTabUnderlineVisibility_1554983607(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1554983607_isSelected;
                if (this.TryGet_ViewModel_IsLimitsTabSelected(out __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1554983607_isSelected) is not true)
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Visibility __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1554983607_return = global::AlriTra.Helpers.ScheduleUiHelper.GetTabUnderlineVisibility(__AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1554983607_isSelected);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj194, __AlriTra_Helpers_ScheduleUiHelper_GetTabUnderlineVisibility_1554983607_return);
                }
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTabFontWeight_1554983607(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1554983607_isSelected;
                if (this.TryGet_ViewModel_IsLimitsTabSelected(out __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1554983607_isSelected) is not true)
                {
                    return;
                }

                global::Windows.UI.Text.FontWeight __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1554983607_return = global::AlriTra.Helpers.ScheduleUiHelper.GetTabFontWeight(__AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1554983607_isSelected);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_FontWeight(this.obj195, __AlriTra_Helpers_ScheduleUiHelper_GetTabFontWeight_1554983607_return);
                }
            }

            private void Invoke_AlriTra_Helpers_ScheduleUiHelper_M_GetTabForeground_1554983607(global::System.Int32 phase)
            {
                bool __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1554983607_isSelected;
                if (this.TryGet_ViewModel_IsLimitsTabSelected(out __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1554983607_isSelected) is not true)
                {
                    return;
                }

                global::Microsoft.UI.Xaml.Media.Brush __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1554983607_return = global::AlriTra.Helpers.ScheduleUiHelper.GetTabForeground(__AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1554983607_isSelected);
                
                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED)) != 0)
                {
                    XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Foreground(this.obj195, __AlriTra_Helpers_ScheduleUiHelper_GetTabForeground_1554983607_return, null);
                }
            }
        }
    }
}
