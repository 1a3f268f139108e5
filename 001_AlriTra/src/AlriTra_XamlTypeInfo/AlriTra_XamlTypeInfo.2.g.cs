#pragma warning disable 1591

namespace AlriTra.AlriTra_XamlTypeInfo
{
    partial class XamlTypeInfoProvider
    {
        private global::Microsoft.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType systemBaseType = null;
            global::Microsoft.UI.Xaml.Markup.XamlUserType userType;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type type = _typeTable[typeIndex];
            switch (typeIndex)
            {

            case 0: // CommunityToolkit.WinUI.Controls.XamlControlsResources
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_0_XamlControlsResources);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_0_XamlControlsResources);
                userType.DictionaryAdd = new global::Microsoft.UI.Xaml.Markup.AddToDictionary(MapAdd_0_XamlControlsResources);
                userType.AddMemberName("UseCompactResources");
                systemBaseType = userType;
            break;

            case 1: // Microsoft.UI.Xaml.ApplicationTheme
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 2: // Microsoft.UI.Xaml.ElementTheme
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 3: // Microsoft.UI.Xaml.Markup.XmlnsDefinition
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 4: // WinUIEx.WindowEx
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_4_WindowEx);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_4_WindowEx);
                userType.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                userType.AddMemberName("WindowContent");
                userType.AddMemberName("MinWidth");
                userType.AddMemberName("MinHeight");
                userType.AddMemberName("PersistenceId");
                userType.AddMemberName("AppWindow");
                userType.AddMemberName("TaskBarIcon");
                userType.AddMemberName("Title");
                userType.AddMemberName("IsTitleBarVisible");
                userType.AddMemberName("IsMinimizable");
                userType.AddMemberName("IsMaximizable");
                userType.AddMemberName("IsResizable");
                userType.AddMemberName("WindowState");
                userType.AddMemberName("IsShownInSwitchers");
                userType.AddMemberName("IsAlwaysOnTop");
                userType.AddMemberName("Presenter");
                userType.AddMemberName("PresenterKind");
                userType.AddMemberName("Width");
                userType.AddMemberName("Height");
                userType.AddMemberName("MaxWidth");
                userType.AddMemberName("MaxHeight");
                userType.AddMemberName("Backdrop");
                systemBaseType = userType;
            break;

            case 5: // Microsoft.UI.Xaml.Controls.IconElement
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 6: // Microsoft.UI.Xaml.Controls.LaunchBackAnimation
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 7: // Microsoft.UI.Xaml.Controls.Page
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 8: // Microsoft.UI.Windowing.AppWindow
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_8_AppWindow);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 9: // WinUIEx.Icon
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_9_Icon);
                userType.CreateFromStringMethod = global::WinUIEx.Icon.FromFile;
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 10: // WinUIEx.WindowState
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_10_WindowState);
                userType.AddEnumValue("Normal", global::WinUIEx.WindowState.Normal);
                userType.AddEnumValue("Minimized", global::WinUIEx.WindowState.Minimized);
                userType.AddEnumValue("Maximized", global::WinUIEx.WindowState.Maximized);
                systemBaseType = userType;
            break;

            case 11: // System.Enum
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_11_Enum);
                systemBaseType = userType;
            break;

            case 12: // System.ValueType
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_12_ValueType);
                systemBaseType = userType;
            break;

            case 13: // Microsoft.UI.Windowing.AppWindowPresenter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_13_AppWindowPresenter);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 14: // Microsoft.UI.Windowing.AppWindowPresenterKind
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_14_AppWindowPresenterKind);
                userType.AddEnumValue("Default", global::Microsoft.UI.Windowing.AppWindowPresenterKind.Default);
                userType.AddEnumValue("CompactOverlay", global::Microsoft.UI.Windowing.AppWindowPresenterKind.CompactOverlay);
                userType.AddEnumValue("FullScreen", global::Microsoft.UI.Windowing.AppWindowPresenterKind.FullScreen);
                userType.AddEnumValue("Overlapped", global::Microsoft.UI.Windowing.AppWindowPresenterKind.Overlapped);
                systemBaseType = userType;
            break;

            case 15: // Microsoft.UI.Xaml.Media.SystemBackdrop
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_15_SystemBackdrop);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 16: // Microsoft.UI.Xaml.Media.DesktopAcrylicBackdrop
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Media.SystemBackdrop"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_16_DesktopAcrylicBackdrop);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_16_DesktopAcrylicBackdrop);
                systemBaseType = userType;
            break;

            case 17: // Microsoft.UI.Xaml.UIElement
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 18: // AlriTra.MainWindow
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("WinUIEx.WindowEx"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_18_MainWindow);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_18_MainWindow);
                userType.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 19: // Windows.UI.Color
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_19_Color);
                userType.AddMemberName("A");
                userType.AddMemberName("R");
                userType.AddMemberName("G");
                userType.AddMemberName("B");
                systemBaseType = userType;
            break;

            case 20: // System.Byte
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_20_Byte);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 21: // AlriTra.Behaviors.SkeletonPulse
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_21_SkeletonPulse);
                userType.AddMemberName("IsEnabled");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 22: // Microsoft.UI.Xaml.RoutedEventHandler
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 23: // Microsoft.UI.Xaml.Controls.ProgressBar
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.RangeBase"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_23_ProgressBar);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_23_ProgressBar);
                userType.AddMemberName("IsIndeterminate");
                userType.AddMemberName("ShowError");
                userType.AddMemberName("ShowPaused");
                userType.AddMemberName("TemplateSettings");
                systemBaseType = userType;
            break;

            case 24: // Microsoft.UI.Xaml.TypedEventHandler
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 25: // Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_25_ProgressBarTemplateSettings);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 26: // Microsoft.UI.Xaml.Controls.InfoBadge
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_26_InfoBadge);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_26_InfoBadge);
                userType.AddMemberName("IconSource");
                userType.AddMemberName("TemplateSettings");
                userType.AddMemberName("Value");
                systemBaseType = userType;
            break;

            case 27: // Microsoft.UI.Windowing.AppWindowChangedEventArgs
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 28: // Microsoft.UI.Windowing.AppWindowChangedEventHandler
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 29: // Microsoft.UI.Xaml.Controls.InfoBadgeTemplateSettings
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_29_InfoBadgeTemplateSettings);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 30: // Microsoft.UI.Xaml.Media.BrushTransition
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 31: // Microsoft.UI.Xaml.Media.DoubleAnimation
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 32: // Microsoft.UI.Xaml.Media.ExponentialEase
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 33: // AlriTra.Behaviors.QuestMeterMotion
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_33_QuestMeterMotion);
                userType.AddMemberName("IsEnabled");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 34: // AlriTra.Behaviors.QuestPress
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_34_QuestPress);
                userType.AddMemberName("Dip");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 35: // Microsoft.UI.Xaml.Media.ScalarTransition
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 36: // Microsoft.UI.Xaml.Media.Storyboard
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 37: // AlriTra.Converters.BoolToBrushConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_37_BoolToBrushConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_37_BoolToBrushConverter);
                userType.AddMemberName("TrueBrush");
                userType.AddMemberName("FalseBrush");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 38: // Microsoft.UI.Xaml.Media.Brush
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 39: // AlriTra.Converters.BoolToVisibilityConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_39_BoolToVisibilityConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_39_BoolToVisibilityConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 40: // Microsoft.UI.Xaml.Thickness
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_40_Thickness);
                userType.AddMemberName("Left");
                userType.AddMemberName("Top");
                userType.AddMemberName("Right");
                userType.AddMemberName("Bottom");
                systemBaseType = userType;
            break;

            case 41: // Microsoft.UI.Xaml.CornerRadius
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_41_CornerRadius);
                userType.AddMemberName("TopLeft");
                userType.AddMemberName("TopRight");
                userType.AddMemberName("BottomRight");
                userType.AddMemberName("BottomLeft");
                systemBaseType = userType;
            break;

            case 42: // AlriTra.Behaviors.NavigationViewHeaderBehavior
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.Controls.NavigationView>"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_42_NavigationViewHeaderBehavior);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_42_NavigationViewHeaderBehavior);
                userType.AddMemberName("DefaultHeaderTemplate");
                userType.AddMemberName("DefaultHeader");
                userType.AddMemberName("HeaderMode");
                userType.AddMemberName("HeaderContext");
                userType.AddMemberName("HeaderTemplate");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 43: // Microsoft.Xaml.Interactivity.Behavior`1<Microsoft.UI.Xaml.Controls.NavigationView>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_43_Behavior);
                userType.AddMemberName("AssociatedObject");
                systemBaseType = userType;
            break;

            case 44: // Microsoft.Xaml.Interactivity.Behavior
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_44_Behavior);
                systemBaseType = userType;
            break;

            case 45: // Microsoft.UI.Xaml.Controls.NavigationViewDisplayModeChangedEventArgs
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 46: // Microsoft.UI.Xaml.Controls.NavigationView
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_46_NavigationView);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 47: // Microsoft.UI.Xaml.Controls.NavigationViewItem
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 48: // AlriTra.Behaviors.NavigationViewHeaderMode
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_48_NavigationViewHeaderMode);
                userType.AddEnumValue("Always", AlriTra.Behaviors.NavigationViewHeaderMode.Always);
                userType.AddEnumValue("Never", AlriTra.Behaviors.NavigationViewHeaderMode.Never);
                userType.AddEnumValue("Minimal", AlriTra.Behaviors.NavigationViewHeaderMode.Minimal);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 49: // Microsoft.UI.Xaml.Controls.NavigationViewItemInvokedEventArgs
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 50: // Microsoft.UI.Xaml.Controls.InfoBar
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_50_InfoBar);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_50_InfoBar);
                userType.SetContentPropertyName("Microsoft.UI.Xaml.Controls.InfoBar.Content");
                userType.AddMemberName("Content");
                userType.AddMemberName("Title");
                userType.AddMemberName("IsOpen");
                userType.AddMemberName("Severity");
                userType.AddMemberName("Message");
                userType.AddMemberName("ActionButton");
                userType.AddMemberName("IsClosable");
                userType.AddMemberName("CloseButtonCommand");
                userType.AddMemberName("CloseButtonCommandParameter");
                userType.AddMemberName("CloseButtonStyle");
                userType.AddMemberName("ContentTemplate");
                userType.AddMemberName("IconSource");
                userType.AddMemberName("IsIconVisible");
                userType.AddMemberName("TemplateSettings");
                systemBaseType = userType;
            break;

            case 51: // Microsoft.UI.Xaml.Controls.InfoBarSeverity
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_51_InfoBarSeverity);
                userType.AddEnumValue("Informational", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Informational);
                userType.AddEnumValue("Success", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Success);
                userType.AddEnumValue("Warning", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning);
                userType.AddEnumValue("Error", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Error);
                systemBaseType = userType;
            break;

            case 52: // Microsoft.UI.Xaml.Controls.Symbol
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 53: // System.Windows.Input.ICommand
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_53_ICommand);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 54: // Microsoft.UI.Xaml.Controls.ParameterlessRoutedEventHandler
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 55: // Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_55_InfoBarTemplateSettings);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 56: // AlriTra.Controls.PieChart
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_56_PieChart);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_56_PieChart);
                userType.AddMemberName("Series");
                userType.AddMemberName("InitialRotation");
                userType.AddMemberName("LegendPosition");
                userType.AddMemberName("CoreChart");
                userType.AddMemberName("SyncContext");
                userType.AddMemberName("Title");
                userType.AddMemberName("VisualElements");
                userType.AddMemberName("IsClockwise");
                userType.AddMemberName("MaxAngle");
                userType.AddMemberName("MaxValue");
                userType.AddMemberName("MinValue");
                userType.AddMemberName("DrawMargin");
                userType.AddMemberName("CoreCanvas");
                userType.AddMemberName("AnimationsSpeed");
                userType.AddMemberName("EasingFunction");
                userType.AddMemberName("TooltipPosition");
                userType.AddMemberName("TooltipBackgroundPaint");
                userType.AddMemberName("TooltipTextPaint");
                userType.AddMemberName("TooltipTextSize");
                userType.AddMemberName("Tooltip");
                userType.AddMemberName("LegendBackgroundPaint");
                userType.AddMemberName("LegendTextPaint");
                userType.AddMemberName("LegendTextSize");
                userType.AddMemberName("Legend");
                userType.AddMemberName("AutoUpdateEnabled");
                userType.AddMemberName("UpdaterThrottler");
                userType.AddMemberName("UpdateStartedCommand");
                userType.AddMemberName("PointerPressedCommand");
                userType.AddMemberName("PointerReleasedCommand");
                userType.AddMemberName("PointerMoveCommand");
                userType.AddMemberName("DataPointerDownCommand");
                userType.AddMemberName("ChartPointPointerDownCommand");
                userType.AddMemberName("VisualElementsPointerDownCommand");
                systemBaseType = userType;
            break;

            case 57: // System.Char
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 58: // System.Collections.Generic.IEnumerable`1<LiveChartsCore.SkiaSharpView.Painting.Paint>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_58_IEnumerable);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 59: // LiveChartsCore.Measure.LegendPosition
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_59_LegendPosition);
                userType.AddEnumValue("Hidden", global::LiveChartsCore.Measure.LegendPosition.Hidden);
                userType.AddEnumValue("Top", global::LiveChartsCore.Measure.LegendPosition.Top);
                userType.AddEnumValue("Left", global::LiveChartsCore.Measure.LegendPosition.Left);
                userType.AddEnumValue("Right", global::LiveChartsCore.Measure.LegendPosition.Right);
                userType.AddEnumValue("Bottom", global::LiveChartsCore.Measure.LegendPosition.Bottom);
                systemBaseType = userType;
            break;

            case 60: // LiveChartsCore.IChart
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_60_IChart);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 61: // LiveChartsCore.IVisualElement
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("LiveChartsCore.Kernel.ChartElement`1<LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_61_VisualElement);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 62: // LiveChartsCore.Kernel.ChartElement`1<LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_62_ChartElement);
                systemBaseType = userType;
            break;

            case 63: // System.Collections.Generic.IEnumerable`1<LiveChartsCore.IVisualElement>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_63_IEnumerable);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 64: // System.Nullable`1<System.Double>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetBoxedType(GetXamlTypeByName("Double"));
                userType.BoxInstance = userType.BoxType<double>;
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_64_Nullable);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 65: // LiveChartsCore.Measure.Margin
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_65_Margin);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 66: // LiveChartsCore.Motion.MotionCanvas`1<LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_66_MotionCanvas);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 67: // System.TimeSpan
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_67_TimeSpan);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 68: // System.Func`3<LiveChartsCore.Kernel.Point[],LiveChartsCore.Kernel.ChartPoint,System.Collections.Generic.IEnumerable`1<LiveChartsCore.Kernel.ChartPoint>>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.MulticastDelegate"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_68_Func);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 69: // System.MulticastDelegate
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Delegate"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_69_MulticastDelegate);
                systemBaseType = userType;
            break;

            case 70: // System.Delegate
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_70_Delegate);
                systemBaseType = userType;
            break;

            case 71: // LiveChartsCore.Measure.TooltipPosition
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_71_TooltipPosition);
                userType.AddEnumValue("Hidden", global::LiveChartsCore.Measure.TooltipPosition.Hidden);
                userType.AddEnumValue("Auto", global::LiveChartsCore.Measure.TooltipPosition.Auto);
                userType.AddEnumValue("Top", global::LiveChartsCore.Measure.TooltipPosition.Top);
                userType.AddEnumValue("Bottom", global::LiveChartsCore.Measure.TooltipPosition.Bottom);
                userType.AddEnumValue("Left", global::LiveChartsCore.Measure.TooltipPosition.Left);
                userType.AddEnumValue("Right", global::LiveChartsCore.Measure.TooltipPosition.Right);
                userType.AddEnumValue("Center", global::LiveChartsCore.Measure.TooltipPosition.Center);
                systemBaseType = userType;
            break;

            case 72: // LiveChartsCore.IPaint`1<LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_72_IPaint);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 73: // LiveChartsCore.IChartTooltip`1<LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_73_IChartTooltip);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 74: // LiveChartsCore.IChartLegend`1<LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_74_IChartLegend);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 75: // AlriTra.Controls.CartesianChart
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_75_CartesianChart);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_75_CartesianChart);
                userType.AddMemberName("Series");
                userType.AddMemberName("XAxes");
                userType.AddMemberName("YAxes");
                userType.AddMemberName("LegendPosition");
                userType.AddMemberName("CoreChart");
                userType.AddMemberName("DrawMargin");
                userType.AddMemberName("CoreCanvas");
                userType.AddMemberName("SyncContext");
                userType.AddMemberName("Title");
                userType.AddMemberName("Sections");
                userType.AddMemberName("VisualElements");
                userType.AddMemberName("DrawMarginFrame");
                userType.AddMemberName("ZoomMode");
                userType.AddMemberName("ZoomingSpeed");
                userType.AddMemberName("TooltipFindingStrategy");
                userType.AddMemberName("AnimationsSpeed");
                userType.AddMemberName("EasingFunction");
                userType.AddMemberName("LegendBackgroundPaint");
                userType.AddMemberName("LegendTextPaint");
                userType.AddMemberName("LegendTextSize");
                userType.AddMemberName("Legend");
                userType.AddMemberName("TooltipPosition");
                userType.AddMemberName("TooltipBackgroundPaint");
                userType.AddMemberName("TooltipTextPaint");
                userType.AddMemberName("TooltipTextSize");
                userType.AddMemberName("Tooltip");
                userType.AddMemberName("AutoUpdateEnabled");
                userType.AddMemberName("UpdaterThrottler");
                userType.AddMemberName("UpdateStartedCommand");
                userType.AddMemberName("PointerPressedCommand");
                userType.AddMemberName("PointerReleasedCommand");
                userType.AddMemberName("PointerMoveCommand");
                userType.AddMemberName("DataPointerDownCommand");
                userType.AddMemberName("ChartPointPointerDownCommand");
                userType.AddMemberName("VisualElementsPointerDownCommand");
                systemBaseType = userType;
            break;

            case 76: // System.Collections.Generic.IEnumerable`1<LiveChartsCore.SkiaSharpView.Axis>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_76_IEnumerable);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 77: // System.Collections.Generic.IEnumerable`1<LiveChartsCore.SkiaSharpView.Sections.RectangularSection>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_77_IEnumerable);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 78: // LiveChartsCore.Kernel.Sketches.IDrawnElement`1<LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("LiveChartsCore.Kernel.ChartElement`1<LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_78_DrawMarginFrame);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 79: // LiveChartsCore.Measure.ZoomAndPanMode
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_79_ZoomAndPanMode);
                userType.AddEnumValue("None", global::LiveChartsCore.Measure.ZoomAndPanMode.None);
                userType.AddEnumValue("PanX", global::LiveChartsCore.Measure.ZoomAndPanMode.PanX);
                userType.AddEnumValue("PanY", global::LiveChartsCore.Measure.ZoomAndPanMode.PanY);
                userType.AddEnumValue("ZoomX", global::LiveChartsCore.Measure.ZoomAndPanMode.ZoomX);
                userType.AddEnumValue("X", global::LiveChartsCore.Measure.ZoomAndPanMode.X);
                userType.AddEnumValue("ZoomY", global::LiveChartsCore.Measure.ZoomAndPanMode.ZoomY);
                userType.AddEnumValue("Y", global::LiveChartsCore.Measure.ZoomAndPanMode.Y);
                userType.AddEnumValue("Both", global::LiveChartsCore.Measure.ZoomAndPanMode.Both);
                userType.AddEnumValue("InvertPanningPointerTrigger", global::LiveChartsCore.Measure.ZoomAndPanMode.InvertPanningPointerTrigger);
                systemBaseType = userType;
            break;

            case 80: // LiveChartsCore.Measure.TooltipFindingStrategy
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_80_TooltipFindingStrategy);
                userType.AddEnumValue("Automatic", global::LiveChartsCore.Measure.TooltipFindingStrategy.Automatic);
                userType.AddEnumValue("CompareAll", global::LiveChartsCore.Measure.TooltipFindingStrategy.CompareAll);
                userType.AddEnumValue("CompareOnlyX", global::LiveChartsCore.Measure.TooltipFindingStrategy.CompareOnlyX);
                userType.AddEnumValue("CompareOnlyY", global::LiveChartsCore.Measure.TooltipFindingStrategy.CompareOnlyY);
                userType.AddEnumValue("CompareAllTakeClosest", global::LiveChartsCore.Measure.TooltipFindingStrategy.CompareAllTakeClosest);
                userType.AddEnumValue("CompareOnlyXTakeClosest", global::LiveChartsCore.Measure.TooltipFindingStrategy.CompareOnlyXTakeClosest);
                userType.AddEnumValue("CompareOnlyYTakeClosest", global::LiveChartsCore.Measure.TooltipFindingStrategy.CompareOnlyYTakeClosest);
                systemBaseType = userType;
            break;

            case 81: // Microsoft.UI.Xaml.Controls.SelectorBar
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_81_SelectorBar);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_81_SelectorBar);
                userType.SetContentPropertyName("Microsoft.UI.Xaml.Controls.SelectorBar.Items");
                userType.AddMemberName("Items");
                userType.AddMemberName("SelectedItem");
                systemBaseType = userType;
            break;

            case 82: // System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.SelectorBarItem>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_82_IList);
                userType.CollectionAdd = new global::Microsoft.UI.Xaml.Markup.AddToCollection(VectorAdd_82_IList);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 83: // Microsoft.UI.Xaml.Controls.SelectorBarItem
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ItemContainer"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_83_SelectorBarItem);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_83_SelectorBarItem);
                userType.SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemContainer.Child");
                userType.AddMemberName("Text");
                userType.AddMemberName("Icon");
                systemBaseType = userType;
            break;

            case 84: // Microsoft.UI.Xaml.Controls.ItemContainer
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_84_ItemContainer);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_84_ItemContainer);
                userType.SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemContainer.Child");
                userType.AddMemberName("Child");
                userType.AddMemberName("IsSelected");
                systemBaseType = userType;
            break;

            case 85: // Microsoft.UI.Xaml.Controls.IconSourceElement
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 86: // Microsoft.UI.Xaml.Controls.SelectionChangedEventArgs
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 87: // AlriTra.ChildApp.Pages.ActivityLogPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_87_ActivityLogPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_87_ActivityLogPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 88: // AlriTra.ChildApp.ViewModels.ActivityLogViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_88_ActivityLogViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 89: // CommunityToolkit.Mvvm.ComponentModel.ObservableObject
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_89_ObservableObject);
                systemBaseType = userType;
            break;

            case 90: // AlriTra.ChildApp.Pages.ChildPageNavigator
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_90_ChildPageNavigator);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_90_ChildPageNavigator);
                userType.AddMemberName("SelectedTab");
                userType.AddMemberName("ChildName");
                userType.AddMemberName("MemberCard");
                userType.AddMemberName("IsChildMode");
                userType.AddMemberName("FamilyMembers");
                userType.AddMemberName("NavigationService");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 91: // AlriTra.Models.FamilyMemberCard
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_91_FamilyMemberCard);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_91_FamilyMemberCard);
                userType.AddMemberName("UserId");
                userType.AddMemberName("Member");
                userType.AddMemberName("HasScreenTimeAllowedText");
                userType.AddMemberName("HasGameTimeAllowedText");
                userType.AddMemberName("IsNotSelected");
                userType.AddMemberName("HasPendingTimeRequests");
                userType.AddMemberName("PendingTimeRequestText");
                userType.AddMemberName("HasPendingQuestApprovals");
                userType.AddMemberName("PendingQuestApprovalText");
                userType.AddMemberName("ShowTimeBankPausedBadge");
                userType.AddMemberName("TimeBankPausedBadgeText");
                userType.AddMemberName("ActiveElsewhereText");
                userType.AddMemberName("ActiveElsewhereTooltip");
                userType.AddMemberName("Initials");
                userType.AddMemberName("Name");
                userType.AddMemberName("Role");
                userType.AddMemberName("Week");
                userType.AddMemberName("ProfilePictureUrl");
                userType.AddMemberName("ScreenTimeProgress");
                userType.AddMemberName("ScreenTimeText");
                userType.AddMemberName("HasScreenTimeLimit");
                userType.AddMemberName("ScreenTimeShortText");
                userType.AddMemberName("ScreenTimeAllowedText");
                userType.AddMemberName("GameTimeProgress");
                userType.AddMemberName("GameTimeText");
                userType.AddMemberName("HasGameTimeLimit");
                userType.AddMemberName("GameTimeShortText");
                userType.AddMemberName("GameTimeAllowedText");
                userType.AddMemberName("IsSelected");
                userType.AddMemberName("PendingTimeRequestCount");
                userType.AddMemberName("PendingQuestApprovalCount");
                userType.AddMemberName("IsTimeBankPaused");
                userType.AddMemberName("TimeBankPausedThroughDate");
                userType.AddMemberName("IsActiveInOtherFamily");
                userType.AddMemberName("ActiveFamilyName");
                userType.AddMemberName("RailGamingMinutes");
                userType.AddMemberName("RailOtherMinutes");
                userType.AddMemberName("RailLeftMinutes");
                userType.AddMemberName("RailGamingCapFraction");
                userType.AddMemberName("UsedSummaryText");
                userType.AddMemberName("IsGamingNearlyOut");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 92: // System.Collections.ObjectModel.ObservableCollection`1<AlriTra.Models.FamilyMemberCard>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<AlriTra.Models.FamilyMemberCard>"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_92_ObservableCollection);
                userType.CollectionAdd = new global::Microsoft.UI.Xaml.Markup.AddToCollection(VectorAdd_92_ObservableCollection);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 93: // System.Collections.ObjectModel.Collection`1<AlriTra.Models.FamilyMemberCard>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_93_Collection);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_93_Collection);
                userType.CollectionAdd = new global::Microsoft.UI.Xaml.Markup.AddToCollection(VectorAdd_93_Collection);
                systemBaseType = userType;
            break;

            case 94: // AlriTra.Models.FamilyMember
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_94_FamilyMember);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 95: // AlriTra.WeeklySummaryView
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_95_WeeklySummaryView);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 96: // System.Nullable`1<System.DateOnly>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetBoxedType(GetXamlTypeByName("System.DateOnly"));
                userType.BoxInstance = userType.BoxType<global::System.DateOnly>;
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_96_Nullable);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 97: // System.DateOnly
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_97_DateOnly);
                systemBaseType = userType;
            break;

            case 98: // AlriTra.ChildApp.INavigationService
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_98_INavigationService);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 99: // AlriTra.ChildApp.Views.ChildControlsPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_99_ChildControlsPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_99_ChildControlsPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 100: // AlriTra.ChildApp.ViewModels.ChildControlsViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_100_ChildControlsViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 101: // AlriTra.ChildApp.Converters.StringToVisibilityConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_101_StringToVisibilityConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_101_StringToVisibilityConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 102: // AlriTra.ChildApp.Controls.ChildOverviewSkeleton
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_102_ChildOverviewSkeleton);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_102_ChildOverviewSkeleton);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 103: // AlriTra.ChildApp.Controls.WeekTotals
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_103_WeekTotals);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_103_WeekTotals);
                userType.AddMemberName("Summary");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 104: // AlriTra.ChildApp.Controls.WeeklyStackedChart
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_104_WeeklyStackedChart);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_104_WeeklyStackedChart);
                userType.AddMemberName("ChartHeight");
                userType.AddMemberName("MaxBarWidth");
                userType.AddMemberName("Points");
                userType.AddMemberName("AverageHours");
                userType.AddMemberName("TodayLabel");
                userType.AddMemberName("GamingBrush");
                userType.AddMemberName("OtherBrush");
                userType.AddMemberName("GridLineBrush");
                userType.AddMemberName("BaselineBrush");
                userType.AddMemberName("AccentBrush");
                userType.AddMemberName("LabelBrush");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 105: // AlriTra.ChildApp.Controls.WrapPanel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Panel"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_105_WrapPanel);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_105_WrapPanel);
                userType.AddMemberName("HorizontalSpacing");
                userType.AddMemberName("VerticalSpacing");
                userType.AddMemberName("Orientation");
                userType.AddMemberName("Padding");
                userType.AddMemberName("StretchChild");
                systemBaseType = userType;
            break;

            case 106: // Microsoft.UI.Xaml.Controls.Orientation
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 107: // Microsoft.UI.Xaml.RoutedEventArgs
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 108: // CommunityToolkit.WinUI.Controls.StretchChild
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_108_StretchChild);
                userType.AddEnumValue("None", global::CommunityToolkit.WinUI.Controls.StretchChild.None);
                userType.AddEnumValue("Last", global::CommunityToolkit.WinUI.Controls.StretchChild.Last);
                systemBaseType = userType;
            break;

            case 109: // AlriTra.ChildApp.Controls.WeekTopApps
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_109_WeekTopApps);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_109_WeekTopApps);
                userType.AddMemberName("Summary");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 110: // AlriTra.ChildApp.Controls.DayRail
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_110_DayRail);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_110_DayRail);
                userType.AddMemberName("RailHeight");
                userType.AddMemberName("GamingMinutes");
                userType.AddMemberName("OtherMinutes");
                userType.AddMemberName("LeftMinutes");
                userType.AddMemberName("GamingCapFraction");
                userType.AddMemberName("TrackBrush");
                userType.AddMemberName("GamingBrush");
                userType.AddMemberName("OtherBrush");
                userType.AddMemberName("TickBrush");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 111: // AlriTra.ChildApp.Controls.FlexWrapPanel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Panel"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_111_FlexWrapPanel);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_111_FlexWrapPanel);
                userType.AddMemberName("ItemBasisWidth");
                userType.AddMemberName("MaxItemWidth");
                userType.AddMemberName("ColumnSpacing");
                userType.AddMemberName("RowSpacing");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 112: // AlriTra.ChildApp.Views.ChildOverviewPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_112_ChildOverviewPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_112_ChildOverviewPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 113: // AlriTra.ChildApp.ViewModels.ChildOverviewViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_113_ChildOverviewViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 114: // AlriTra.Behaviors.QuestMotionGate
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_114_QuestMotionGate);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_114_QuestMotionGate);
                userType.AddMemberName("Armed");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 115: // AlriTra.ChildApp.Controls.QuestCard
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_115_QuestCard);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_115_QuestCard);
                userType.AddMemberName("Title");
                userType.AddMemberName("RewardText");
                userType.AddMemberName("RewardGlyph");
                userType.AddMemberName("TierLabel");
                userType.AddMemberName("XpText");
                userType.AddMemberName("RepeatText");
                userType.AddMemberName("CommandParameter");
                userType.AddMemberName("TurnInCommand");
                userType.AddMemberName("IsPreview");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 116: // AlriTra.ChildApp.Controls.QuestOverlayHost
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_116_QuestOverlayHost);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_116_QuestOverlayHost);
                userType.AddMemberName("ConfirmQuest");
                userType.AddMemberName("TurnedInQuest");
                userType.AddMemberName("Celebration");
                userType.AddMemberName("ConfirmCommand");
                userType.AddMemberName("CancelCommand");
                userType.AddMemberName("DismissTurnedInCommand");
                userType.AddMemberName("DismissCelebrationCommand");
                userType.AddMemberName("TurnedInFlyTarget");
                userType.AddMemberName("CelebrationFlyTarget");
                userType.AddMemberName("MaxPanelWidth");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 117: // AlriTra.ChildApp.Models.ChildQuestRow
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_117_ChildQuestRow);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 118: // AlriTra.ChildApp.Models.ApprovalCelebration
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_118_ApprovalCelebration);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 119: // Microsoft.UI.Xaml.Controls.IllustratedEmptyStateType
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 120: // AlriTra.ChildApp.Controls.QuestProgressHero
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_120_QuestProgressHero);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_120_QuestProgressHero);
                userType.AddMemberName("Level");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 121: // AlriTra.ChildApp.Models.QuestLevelSummary
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_121_QuestLevelSummary);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 122: // AlriTra.ChildApp.Controls.QuestBadgeGallery
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_122_QuestBadgeGallery);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_122_QuestBadgeGallery);
                userType.AddMemberName("Level");
                userType.AddMemberName("SeeAllCommand");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 123: // AlriTra.ChildApp.Models.MinutesTicker
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_123_MinutesTicker);
                userType.AddMemberName("Minutes");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 124: // Microsoft.UI.Xaml.Controls.ItemsRepeater
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_124_ItemsRepeater);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_124_ItemsRepeater);
                userType.SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemsRepeater.ItemTemplate");
                userType.AddMemberName("ItemTemplate");
                userType.AddMemberName("ItemsSource");
                userType.AddMemberName("Layout");
                userType.AddMemberName("Background");
                userType.AddMemberName("HorizontalCacheLength");
                userType.AddMemberName("ItemTransitionProvider");
                userType.AddMemberName("ItemsSourceView");
                userType.AddMemberName("VerticalCacheLength");
                systemBaseType = userType;
            break;

            case 125: // Microsoft.UI.Xaml.Controls.Layout
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_125_Layout);
                userType.AddMemberName("IndexBasedLayoutOrientation");
                systemBaseType = userType;
            break;

            case 126: // Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_126_ItemCollectionTransitionProvider);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_126_ItemCollectionTransitionProvider);
                systemBaseType = userType;
            break;

            case 127: // Microsoft.UI.Xaml.Controls.ItemsSourceView
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_127_ItemsSourceView);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 128: // Microsoft.UI.Xaml.Controls.StackLayout
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.VirtualizingLayout"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_128_StackLayout);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_128_StackLayout);
                userType.AddMemberName("Spacing");
                userType.AddMemberName("Orientation");
                systemBaseType = userType;
            break;

            case 129: // Microsoft.UI.Xaml.Controls.VirtualizingLayout
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Layout"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_129_VirtualizingLayout);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_129_VirtualizingLayout);
                systemBaseType = userType;
            break;

            case 130: // Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_130_IndexBasedLayoutOrientation);
                userType.AddEnumValue("None", global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.None);
                userType.AddEnumValue("TopToBottom", global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.TopToBottom);
                userType.AddEnumValue("LeftToRight", global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.LeftToRight);
                systemBaseType = userType;
            break;

            case 131: // Microsoft.UI.Xaml.Controls.UniformGridLayout
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.VirtualizingLayout"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_131_UniformGridLayout);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_131_UniformGridLayout);
                userType.AddMemberName("MinItemWidth");
                userType.AddMemberName("MinItemHeight");
                userType.AddMemberName("MinColumnSpacing");
                userType.AddMemberName("MinRowSpacing");
                userType.AddMemberName("ItemsStretch");
                userType.AddMemberName("ItemsJustification");
                userType.AddMemberName("MaximumRowsOrColumns");
                userType.AddMemberName("Orientation");
                systemBaseType = userType;
            break;

            case 132: // Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_132_UniformGridLayoutItemsStretch);
                userType.AddEnumValue("None", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch.None);
                userType.AddEnumValue("Fill", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch.Fill);
                userType.AddEnumValue("Uniform", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch.Uniform);
                systemBaseType = userType;
            break;

            case 133: // Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_133_UniformGridLayoutItemsJustification);
                userType.AddEnumValue("Start", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.Start);
                userType.AddEnumValue("Center", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.Center);
                userType.AddEnumValue("End", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.End);
                userType.AddEnumValue("SpaceAround", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.SpaceAround);
                userType.AddEnumValue("SpaceBetween", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.SpaceBetween);
                userType.AddEnumValue("SpaceEvenly", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.SpaceEvenly);
                systemBaseType = userType;
            break;

            case 134: // AlriTra.ChildApp.Views.ChildQuestBoardPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_134_ChildQuestBoardPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_134_ChildQuestBoardPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 135: // AlriTra.ChildApp.ViewModels.ChildQuestBoardViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_135_ChildQuestBoardViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 136: // AlriTra.ChildApp.Controls.QuestListTransitions
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_136_QuestListTransitions);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_136_QuestListTransitions);
                userType.AddMemberName("AnimateAdds");
                userType.AddMemberName("Armed");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 137: // AlriTra.ChildApp.Controls.ApprovalRow
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_137_ApprovalRow);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_137_ApprovalRow);
                userType.AddMemberName("Item");
                userType.AddMemberName("ApproveCommand");
                userType.AddMemberName("DenyCommand");
                userType.AddMemberName("ToggleNoteCommand");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 138: // AlriTra.ChildApp.Models.ApprovalRowItem
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_138_ApprovalRowItem);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 139: // AlriTra.ChildApp.Controls.TimeBankCard
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_139_TimeBankCard);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_139_TimeBankCard);
                userType.AddMemberName("Tools");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 140: // AlriTra.ChildApp.ViewModels.TimeBankTools
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_140_TimeBankTools);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 141: // AlriTra.ChildApp.Controls.QuestDayBars
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_141_QuestDayBars);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_141_QuestDayBars);
                userType.AddMemberName("Days");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 142: // System.Collections.Generic.IEnumerable`1<AlriTra.ViewModels.QuestDayBarVm>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_142_IEnumerable);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 143: // AlriTra.ChildApp.Views.ChildQuestProgressPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_143_ChildQuestProgressPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_143_ChildQuestProgressPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 144: // AlriTra.ChildApp.ViewModels.ChildQuestProgressViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_144_ChildQuestProgressViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 145: // AlriTra.ChildApp.Views.ChildRewardsPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_145_ChildRewardsPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_145_ChildRewardsPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 146: // AlriTra.ChildApp.ViewModels.ChildRewardsViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_146_ChildRewardsViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 147: // Microsoft.UI.Xaml.Controls.NumberBox
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_147_NumberBox);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_147_NumberBox);
                userType.AddMemberName("Minimum");
                userType.AddMemberName("Maximum");
                userType.AddMemberName("SmallChange");
                userType.AddMemberName("SpinButtonPlacementMode");
                userType.AddMemberName("PlaceholderText");
                userType.AddMemberName("Value");
                userType.AddMemberName("AcceptsExpression");
                userType.AddMemberName("Description");
                userType.AddMemberName("Header");
                userType.AddMemberName("HeaderTemplate");
                userType.AddMemberName("IsWrapEnabled");
                userType.AddMemberName("LargeChange");
                userType.AddMemberName("NumberFormatter");
                userType.AddMemberName("PreventKeyboardDisplayOnProgrammaticFocus");
                userType.AddMemberName("SelectionFlyout");
                userType.AddMemberName("SelectionHighlightColor");
                userType.AddMemberName("Text");
                userType.AddMemberName("TextReadingOrder");
                userType.AddMemberName("ValidationMode");
                systemBaseType = userType;
            break;

            case 148: // Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_148_NumberBoxSpinButtonPlacementMode);
                userType.AddEnumValue("Hidden", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Hidden);
                userType.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Compact);
                userType.AddEnumValue("Inline", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline);
                systemBaseType = userType;
            break;

            case 149: // Microsoft.UI.Xaml.Controls.INumberFormatter2
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_149_INumberFormatter2);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 150: // System.Globalization.NumberStyles
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 151: // System.Int32
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 152: // System.String
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 153: // Microsoft.UI.Xaml.Controls.NumberBoxValidationMode
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_153_NumberBoxValidationMode);
                userType.AddEnumValue("InvalidInputOverwritten", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.InvalidInputOverwritten);
                userType.AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.Disabled);
                systemBaseType = userType;
            break;

            case 154: // AlriTra.ChildApp.Controls.ScheduleDayPreviewLane
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_154_ScheduleDayPreviewLane);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_154_ScheduleDayPreviewLane);
                userType.AddMemberName("Lane");
                userType.AddMemberName("HighlightRuleId");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 155: // AlriTra.ChildApp.Models.ScheduleDayLane
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_155_ScheduleDayLane);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 156: // AlriTra.ChildApp.Controls.ChildWeekDayPicker
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_156_ChildWeekDayPicker);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_156_ChildWeekDayPicker);
                userType.AddMemberName("Lanes");
                userType.AddMemberName("NowMinutes");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 157: // AlriTra.ChildApp.Controls.AllowedHoursTimeline
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_157_AllowedHoursTimeline);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_157_AllowedHoursTimeline);
                userType.AddMemberName("Days");
                userType.AddMemberName("IsEditable");
                userType.AddMemberName("WindowCap");
                userType.AddMemberName("Today");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 158: // System.Nullable`1<System.DayOfWeek>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetBoxedType(GetXamlTypeByName("System.DayOfWeek"));
                userType.BoxInstance = userType.BoxType<global::System.DayOfWeek>;
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_158_Nullable);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 159: // System.DayOfWeek
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_159_DayOfWeek);
                userType.AddEnumValue("Sunday", global::System.DayOfWeek.Sunday);
                userType.AddEnumValue("Monday", global::System.DayOfWeek.Monday);
                userType.AddEnumValue("Tuesday", global::System.DayOfWeek.Tuesday);
                userType.AddEnumValue("Wednesday", global::System.DayOfWeek.Wednesday);
                userType.AddEnumValue("Thursday", global::System.DayOfWeek.Thursday);
                userType.AddEnumValue("Friday", global::System.DayOfWeek.Friday);
                userType.AddEnumValue("Saturday", global::System.DayOfWeek.Saturday);
                systemBaseType = userType;
            break;

            case 160: // AlriTra.ChildApp.Controls.ScheduleWeekOverview
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_160_ScheduleWeekOverview);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_160_ScheduleWeekOverview);
                userType.AddMemberName("Lanes");
                userType.AddMemberName("ChildName");
                userType.AddMemberName("NowMinutes");
                userType.AddMemberName("Title");
                userType.AddMemberName("IsInteractive");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 161: // AlriTra.ChildApp.Views.ChildSchedulePage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_161_ChildSchedulePage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_161_ChildSchedulePage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 162: // AlriTra.ChildApp.ViewModels.ChildScheduleViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_162_ChildScheduleViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 163: // AlriTra.ChildApp.Converters.StringToImageSourceConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_163_StringToImageSourceConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_163_StringToImageSourceConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 164: // AlriTra.ChildApp.Pages.ChildSummaryPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_164_ChildSummaryPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_164_ChildSummaryPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 165: // AlriTra.ChildApp.ViewModels.ChildSummaryViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_165_ChildSummaryViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 166: // AlriTra.ChildApp.Converters.BoolToVisibilityInverseConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_166_BoolToVisibilityInverseConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_166_BoolToVisibilityInverseConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 167: // Microsoft.UI.Xaml.Controls.ProgressRing
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_167_ProgressRing);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_167_ProgressRing);
                userType.AddMemberName("IsActive");
                userType.AddMemberName("IsIndeterminate");
                userType.AddMemberName("Maximum");
                userType.AddMemberName("Minimum");
                userType.AddMemberName("TemplateSettings");
                userType.AddMemberName("Value");
                systemBaseType = userType;
            break;

            case 168: // Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_168_ProgressRingTemplateSettings);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 169: // AlriTra.ChildApp.Controls.WrapLayout
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.VirtualizingLayout"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_169_WrapLayout);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_169_WrapLayout);
                userType.AddMemberName("HorizontalSpacing");
                userType.AddMemberName("VerticalSpacing");
                userType.AddMemberName("Orientation");
                systemBaseType = userType;
            break;

            case 170: // AlriTra.ChildApp.Controls.FamilyCard
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_170_FamilyCard);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_170_FamilyCard);
                userType.AddMemberName("FamilyName");
                userType.AddMemberName("HomeLabel");
                userType.AddMemberName("ParentMembers");
                userType.AddMemberName("ParentAvatars");
                userType.AddMemberName("ParentPlaceholderVisibility");
                userType.AddMemberName("MemberCountText");
                userType.AddMemberName("MemberLine");
                userType.AddMemberName("Rules");
                userType.AddMemberName("IsActive");
                userType.AddMemberName("IsPendingTarget");
                userType.AddMemberName("IsDimmed");
                userType.AddMemberName("EnforcedOnText");
                userType.AddMemberName("ActionContent");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 171: // AlriTra.ChildApp.Data.FamilyCardState
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 172: // AlriTra.Models.RuleSummary
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_172_RuleSummary);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 173: // AlriTra.ChildApp.Pages.ChildSwitchPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_173_ChildSwitchPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_173_ChildSwitchPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 174: // AlriTra.ChildApp.ViewModels.ChildSwitchViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_174_ChildSwitchViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 175: // AlriTra.ChildApp.Dialogs.ConfirmSwitchDialog
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_175_ConfirmSwitchDialog);
                userType.AddMemberName("IsRequestMode");
                userType.AddMemberName("TitleText");
                userType.AddMemberName("BodyText");
                userType.AddMemberName("NowLabel");
                userType.AddMemberName("AfterLabel");
                userType.AddMemberName("ChildName");
                userType.AddMemberName("ChildFirstName");
                userType.AddMemberName("CurrentFamilyName");
                userType.AddMemberName("TargetFamilyName");
                userType.AddMemberName("CurrentRules");
                userType.AddMemberName("TargetRules");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 176: // Microsoft.UI.Xaml.Controls.ContentDialogResult
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 177: // AlriTra.ChildApp.Dialogs.CreateFamilyDialog
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_177_CreateFamilyDialog);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_177_CreateFamilyDialog);
                userType.AddMemberName("FamilyName");
                userType.AddMemberName("TimeZoneId");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 178: // Microsoft.UI.Xaml.Controls.PersonPicture
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_178_PersonPicture);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_178_PersonPicture);
                userType.AddMemberName("BadgeGlyph");
                userType.AddMemberName("BadgeImageSource");
                userType.AddMemberName("BadgeNumber");
                userType.AddMemberName("BadgeText");
                userType.AddMemberName("Contact");
                userType.AddMemberName("DisplayName");
                userType.AddMemberName("Initials");
                userType.AddMemberName("IsGroup");
                userType.AddMemberName("PreferSmallImage");
                userType.AddMemberName("ProfilePicture");
                userType.AddMemberName("TemplateSettings");
                systemBaseType = userType;
            break;

            case 179: // Microsoft.UI.Xaml.Controls.PersonPictureBadgePlacement
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 180: // Microsoft.UI.Xaml.Controls.PersonPictureContact
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_180_Contact);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 181: // Microsoft.UI.Xaml.Controls.PersonPictureTemplateSettings
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_181_PersonPictureTemplateSettings);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 182: // AlriTra.ChildApp.Controls.HeaderBar
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_182_HeaderBar);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_182_HeaderBar);
                userType.AddMemberName("NotificationsCommand");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 183: // AlriTra.ChildApp.Controls.ParentOverviewSkeleton
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_183_ParentOverviewSkeleton);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_183_ParentOverviewSkeleton);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 184: // AlriTra.ChildApp.Controls.PresetWindowLane
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_184_PresetWindowLane);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_184_PresetWindowLane);
                userType.AddMemberName("ScreenWindows");
                userType.AddMemberName("GameWindows");
                userType.AddMemberName("Compact");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 185: // AlriTra.ChildApp.Converters.NullToVisibilityConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_185_NullToVisibilityConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_185_NullToVisibilityConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 186: // AlriTra.ChildApp.Converters.InvertBoolConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_186_InvertBoolConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_186_InvertBoolConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 187: // AlriTra.ViewFamilyMembers.Pages.EditMemberProfilePage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_187_EditMemberProfilePage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_187_EditMemberProfilePage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 188: // AlriTra.ViewFamilyMembers.ViewModels.EditMemberProfileViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_188_EditMemberProfileViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 189: // CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_189_ObservableRecipient);
                systemBaseType = userType;
            break;

            case 190: // AlriTra.Pages.ExitPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_190_ExitPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_190_ExitPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 191: // AlriTra.ViewModels.ExitViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_191_ExitViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 192: // AlriTra.Views.FamilyManagementDetailControl
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_192_FamilyManagementDetailControl);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_192_FamilyManagementDetailControl);
                userType.AddMemberName("ListDetailsMenuItem");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 193: // AlriTra.Pages.FamilyManagementPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_193_FamilyManagementPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_193_FamilyManagementPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 194: // AlriTra.ViewModels.FamilyManagementViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_194_FamilyManagementViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 195: // AlriTra.ViewFamilyMembers.Converters.BoolToIsActiveConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_195_BoolToIsActiveConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_195_BoolToIsActiveConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 196: // AlriTra.ViewFamilyMembers.Converters.InverseBoolConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_196_InverseBoolConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_196_InverseBoolConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 197: // AlriTra.Pages.ForgotPasswordPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_197_ForgotPasswordPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_197_ForgotPasswordPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 198: // AlriTra.ViewModels.ForgotPasswordViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_198_ForgotPasswordViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 199: // AlriTra.Converters.PasswordVisibilityConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_199_PasswordVisibilityConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_199_PasswordVisibilityConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 200: // AlriTra.Pages.LoginPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_200_LoginPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_200_LoginPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 201: // AlriTra.ViewModels.LoginViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_201_LoginViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 202: // AlriTra.Pages.LogoutPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_202_LogoutPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_202_LogoutPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 203: // AlriTra.ViewModels.LogoutViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_203_LogoutViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 204: // AlriTra.Pages.MyFamiliesPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_204_MyFamiliesPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_204_MyFamiliesPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 205: // AlriTra.ViewModels.MyFamiliesViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_205_MyFamiliesViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 206: // AlriTra.Converters.IntToVisibilityConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_206_IntToVisibilityConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_206_IntToVisibilityConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 207: // AlriTra.Converters.ActionStatusToVisibilityConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_207_ActionStatusToVisibilityConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_207_ActionStatusToVisibilityConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 208: // AlriTra.Converters.ActionStatusToBrushConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_208_ActionStatusToBrushConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_208_ActionStatusToBrushConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 209: // AlriTra.Converters.ActionStatusToForegroundConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_209_ActionStatusToForegroundConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_209_ActionStatusToForegroundConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 210: // AlriTra.Pages.NotificationCenterPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_210_NotificationCenterPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_210_NotificationCenterPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 211: // AlriTra.ViewModels.NotificationCenterViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_211_NotificationCenterViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 212: // AlriTra.Converters.StringToBoolConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_212_StringToBoolConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_212_StringToBoolConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 213: // AlriTra.Pages.OnboardingPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_213_OnboardingPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_213_OnboardingPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 214: // AlriTra.ViewModels.OnboardingViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_214_OnboardingViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 215: // AlriTra.Converters.PendingRequestCardStateToVisibilityConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_215_PendingRequestCardStateToVisibilityConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_215_PendingRequestCardStateToVisibilityConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 216: // AlriTra.Pages.OverviewPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_216_OverviewPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_216_OverviewPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 217: // AlriTra.ViewModels.OverviewViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("AlriTra.ViewModels.ChartSeriesBaseModel"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_217_OverviewViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 218: // AlriTra.ViewModels.ChartSeriesBaseModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_218_ChartSeriesBaseModel);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_218_ChartSeriesBaseModel);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 219: // AlriTra.Pages.ParentQuestsPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_219_ParentQuestsPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_219_ParentQuestsPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 220: // AlriTra.ViewModels.ParentQuestsViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_220_ParentQuestsViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 221: // AlriTra.Pages.ProfileSettingsPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_221_ProfileSettingsPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_221_ProfileSettingsPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 222: // AlriTra.ViewModels.ProfileSettingsViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_222_ProfileSettingsViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 223: // AlriTra.Converters.ProgressToTextConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_223_ProgressToTextConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_223_ProgressToTextConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 224: // AlriTra.Converters.TimeSpanToDailyLimitLabelConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_224_TimeSpanToDailyLimitLabelConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_224_TimeSpanToDailyLimitLabelConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 225: // AlriTra.Pages.ProgressPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_225_ProgressPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_225_ProgressPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 226: // AlriTra.ViewModels.ProgressViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_226_ProgressViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 227: // AlriTra.Pages.QuestComposerPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_227_QuestComposerPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_227_QuestComposerPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 228: // AlriTra.ViewModels.QuestComposerViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_228_QuestComposerViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 229: // AlriTra.Views.RangeControl
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_229_RangeControl);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_229_RangeControl);
                userType.AddMemberName("StartTime");
                userType.AddMemberName("EndTime");
                userType.AddMemberName("Weekday");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 230: // AlriTra.Pages.RegistrationPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_230_RegistrationPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_230_RegistrationPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 231: // AlriTra.ViewModels.RegistrationViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_231_RegistrationViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 232: // AlriTra.Pages.RequestMoreTimePage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_232_RequestMoreTimePage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_232_RequestMoreTimePage);
                userType.AddMemberName("ViewModel");
                userType.AddMemberName("LimitTypeOptions");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 233: // AlriTra.ViewModels.RequestMoreTimeViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_233_RequestMoreTimeViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 234: // System.Collections.Generic.List`1
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_234_List);
                userType.CollectionAdd = new global::Microsoft.UI.Xaml.Markup.AddToCollection(VectorAdd_234_List);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 235: // AlriTra.Pages.SchedulePresetEditorPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_235_SchedulePresetEditorPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_235_SchedulePresetEditorPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 236: // AlriTra.ViewModels.SchedulePresetEditorViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_236_SchedulePresetEditorViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 237: // AlriTra.Pages.SchedulePresetsPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_237_SchedulePresetsPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_237_SchedulePresetsPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 238: // AlriTra.ViewModels.SchedulePresetsViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_238_SchedulePresetsViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 239: // AlriTra.Converters.EnumToBooleanConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_239_EnumToBooleanConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_239_EnumToBooleanConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 240: // AlriTra.Converters.SecondsFormatterConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_240_SecondsFormatterConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_240_SecondsFormatterConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 241: // AlriTra.Converters.PercentageFormatterConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_241_PercentageFormatterConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_241_PercentageFormatterConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 242: // AlriTra.Converters.IntToComboBoxItemConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_242_IntToComboBoxItemConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_242_IntToComboBoxItemConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 243: // Microsoft.UI.Xaml.Controls.Expander
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_243_Expander);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_243_Expander);
                userType.AddMemberName("Header");
                userType.AddMemberName("ExpandDirection");
                userType.AddMemberName("HeaderTemplate");
                userType.AddMemberName("HeaderTemplateSelector");
                userType.AddMemberName("IsExpanded");
                userType.AddMemberName("TemplateSettings");
                systemBaseType = userType;
            break;

            case 244: // Microsoft.UI.Xaml.Controls.ExpandDirection
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_244_ExpandDirection);
                userType.AddEnumValue("Down", global::Microsoft.UI.Xaml.Controls.ExpandDirection.Down);
                userType.AddEnumValue("Up", global::Microsoft.UI.Xaml.Controls.ExpandDirection.Up);
                systemBaseType = userType;
            break;

            case 245: // Microsoft.UI.Xaml.Controls.ExpandDirectionChangedEventArgs
                systemBaseType = new global::Microsoft.UI.Xaml.Markup.XamlSystemBaseType(typeName, type);
            break;

            case 246: // Microsoft.UI.Xaml.Controls.ExpanderTemplateSettings
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_246_ExpanderTemplateSettings);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 247: // AlriTra.Pages.SettingsPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_247_SettingsPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_247_SettingsPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 248: // AlriTra.ViewModels.SettingsViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_248_SettingsViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 249: // AlriTra.Pages.ShellPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_249_ShellPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 250: // AlriTra.ViewModels.ShellViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_250_ShellViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 251: // AlriTra.Converters.DoubleMinutesToDurationLabelConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_251_DoubleMinutesToDurationLabelConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_251_DoubleMinutesToDurationLabelConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 252: // Microsoft.UI.Xaml.Controls.TabView
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_252_TabView);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_252_TabView);
                userType.SetContentPropertyName("Microsoft.UI.Xaml.Controls.TabView.TabItems");
                userType.AddMemberName("TabItems");
                userType.AddMemberName("IsAddTabButtonVisible");
                userType.AddMemberName("TabWidthMode");
                userType.AddMemberName("AddTabButtonCommand");
                userType.AddMemberName("AddTabButtonCommandParameter");
                userType.AddMemberName("AllowDropTabs");
                userType.AddMemberName("CanDragTabs");
                userType.AddMemberName("CanReorderTabs");
                userType.AddMemberName("CanTearOutTabs");
                userType.AddMemberName("CloseButtonOverlayMode");
                userType.AddMemberName("SelectedIndex");
                userType.AddMemberName("SelectedItem");
                userType.AddMemberName("TabItemTemplate");
                userType.AddMemberName("TabItemTemplateSelector");
                userType.AddMemberName("TabItemsSource");
                userType.AddMemberName("TabStripFooter");
                userType.AddMemberName("TabStripFooterTemplate");
                userType.AddMemberName("TabStripHeader");
                userType.AddMemberName("TabStripHeaderTemplate");
                systemBaseType = userType;
            break;

            case 253: // System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TabViewItem>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_253_IList);
                userType.CollectionAdd = new global::Microsoft.UI.Xaml.Markup.AddToCollection(VectorAdd_253_IList);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 254: // Microsoft.UI.Xaml.Controls.TabViewWidthMode
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_254_TabViewWidthMode);
                userType.AddEnumValue("Equal", global::Microsoft.UI.Xaml.Controls.TabViewWidthMode.Equal);
                userType.AddEnumValue("SizeToContent", global::Microsoft.UI.Xaml.Controls.TabViewWidthMode.SizeToContent);
                userType.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.TabViewWidthMode.Compact);
                systemBaseType = userType;
            break;

            case 255: // Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_255_TabViewCloseButtonOverlayMode);
                userType.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.Auto);
                userType.AddEnumValue("OnPointerOver", global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.OnPointerOver);
                userType.AddEnumValue("Always", global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.Always);
                systemBaseType = userType;
            break;

            case 256: // Microsoft.UI.Xaml.Controls.TabViewItem
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ListViewItem"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_256_TabViewItem);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_256_TabViewItem);
                userType.AddMemberName("Header");
                userType.AddMemberName("IsClosable");
                userType.AddMemberName("HeaderTemplate");
                userType.AddMemberName("IconSource");
                userType.AddMemberName("TabViewTemplateSettings");
                systemBaseType = userType;
            break;

            case 257: // Microsoft.UI.Xaml.Controls.TabViewItemTemplateSettings
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_257_TabViewItemTemplateSettings);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;

            case 258: // AlriTra.Pages.UsagePage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_258_UsagePage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_258_UsagePage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 259: // AlriTra.ViewModels.UsageViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("AlriTra.ViewModels.ChartSeriesBaseModel"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_259_UsageViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 260: // AlriTra.Pages.UsageSettingsDetailPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_260_UsageSettingsDetailPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_260_UsageSettingsDetailPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 261: // AlriTra.ViewModels.UsageSettingsDetailViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_261_UsageSettingsDetailViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 262: // AlriTra.Converters.ActiveWindowTextConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_262_ActiveWindowTextConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_262_ActiveWindowTextConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 263: // AlriTra.Converters.TimeSpanToTextConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_263_TimeSpanToTextConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_263_TimeSpanToTextConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 264: // AlriTra.Converters.EmptyCollectionToVisibilityConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_264_EmptyCollectionToVisibilityConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_264_EmptyCollectionToVisibilityConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 265: // AlriTra.Converters.BoolToOpacityConverter
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_265_BoolToOpacityConverter);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_265_BoolToOpacityConverter);
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 266: // AlriTra.Pages.WatchProcessesPage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_266_WatchProcessesPage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_266_WatchProcessesPage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 267: // AlriTra.ViewModels.ActiveWindowViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_267_ActiveWindowViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 268: // AlriTra.Pages.WeeklyUsagePage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_268_WeeklyUsagePage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_268_WeeklyUsagePage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 269: // AlriTra.ViewModels.WeeklyUsageViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("AlriTra.ViewModels.ChartSeriesBaseModel"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_269_WeeklyUsageViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 270: // AlriTra.Pages.WelcomePage
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_270_WelcomePage);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_270_WelcomePage);
                userType.AddMemberName("ViewModel");
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 271: // AlriTra.ViewModels.WelcomeViewModel
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.Mvvm.ComponentModel.ObservableObject"));
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_271_WelcomeViewModel);
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                systemBaseType = userType;
            break;

            case 272: // Microsoft.UI.Xaml.Controls.TreeViewNode
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.Activator = new global::Microsoft.UI.Xaml.Markup.Activator(Activate_272_TreeViewNode);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_272_TreeViewNode);
                userType.AddMemberName("Children");
                userType.AddMemberName("Content");
                userType.AddMemberName("Depth");
                userType.AddMemberName("HasChildren");
                userType.AddMemberName("HasUnrealizedChildren");
                userType.AddMemberName("IsExpanded");
                userType.AddMemberName("Parent");
                userType.SetIsBindable();
                systemBaseType = userType;
            break;

            case 273: // System.Collections.Generic.IList`1<System.Object>
                userType = new global::Microsoft.UI.Xaml.Markup.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = new global::Microsoft.UI.Xaml.Markup.StaticInitializer(StaticInitializer_273_IList);
                userType.CollectionAdd = new global::Microsoft.UI.Xaml.Markup.AddToCollection(VectorAdd_273_IList);
                userType.SetIsReturnTypeStub();
                systemBaseType = userType;
            break;
            }
            return xamlType ?? systemBaseType;
        }
    }
}

#pragma warning restore 1591
