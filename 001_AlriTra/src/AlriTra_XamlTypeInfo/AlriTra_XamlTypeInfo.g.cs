namespace AlriTra.AlriTra_XamlTypeInfo
{
    using global::Microsoft.UI.Xaml;
    using global::Microsoft.UI.Xaml.Data;
    using global::Microsoft.UI.Xaml.Input;
    using global::Microsoft.UI.Xaml.Interop;
    using global::Microsoft.UI.Xaml.Media;
    using global::Microsoft.UI.Xaml.Media.Animation;
    using global::Microsoft.UI.Xaml.Navigation;
    using global::System;
    using global::System.CodeDom.Compiler;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Runtime.CompilerServices;
    
    internal partial class XamlTypeInfoProvider
    {
        private int LookupTypeIndexByName(string typeName)
        {
            if (_typeNameTable == null)
            {
                InitTypeTables();
            }
            for (int i = 0; i < _typeNameTable.Length; i++)
            {
                if (string.CompareOrdinal(_typeNameTable[i], typeName) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
        
        private int LookupTypeIndexByType(global::System.Type type)
        {
            if (_typeTable == null)
            {
                InitTypeTables();
            }
            for (int i = 0; i < _typeTable.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            }
            return -1;
        }

        private object Activate_0_XamlControlsResources() => new global::Microsoft.UI.Xaml.Controls.XamlControlsResources();
        
        private object Activate_4_WindowEx() => new global::WinUIEx.WindowEx();
        
        private object Activate_16_DesktopAcrylicBackdrop() => new global::Microsoft.UI.Xaml.Media.DesktopAcrylicBackdrop();
        
        private object Activate_18_MainWindow() => new global::MainWindow();
        
        private object Activate_23_ProgressBar() => new global::Microsoft.UI.Xaml.Controls.ProgressBar();
        
        private object Activate_26_InfoBadge() => new global::Microsoft.UI.Xaml.Controls.InfoBadge();
        
        private object Activate_29_InfoBadgeTemplateSettings() => new global::Microsoft.UI.Xaml.Controls.InfoBadgeTemplateSettings();
        
        private object Activate_37_BoolToBrushConverter() => new global::AlriTra.Helpers.BoolToBrushConverter();
        
        private object Activate_39_BoolToVisibilityConverter() => new global::AlriTra.Helpers.BoolToVisibilityConverter();

        private object Activate_42_NavigationViewHeaderBehavior() => new global::AlriTra.Behaviors.NavigationViewHeaderBehavior();
        
        private object Activate_46_NavigationView() => new global::Microsoft.UI.Xaml.Controls.NavigationView();
        
        private object Activate_50_InfoBar() => new global::Microsoft.UI.Xaml.Controls.InfoBar();
        
        private object Activate_55_InfoBarTemplateSettings() => new global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings();
        
        private object Activate_56_PieChart() => new global::LiveChartsCore.SkiaSharpView.WinUI.PieChart();
        
        private object Activate_65_Margin() => new global::LiveChartsCore.Measure.Margin();
        
        private object Activate_66_MotionCanvas() => new global::LiveChartsCore.Motion.MotionCanvas<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>();
        
        private object Activate_75_CartesianChart() => new global::LiveChartsCore.SkiaSharpView.WinUI.CartesianChart();
        
        private object Activate_81_SelectorBar() => new global::Microsoft.UI.Xaml.Controls.SelectorBar();
        
        private object Activate_83_SelectorBarItem() => new global::Microsoft.UI.Xaml.Controls.SelectorBarItem();
        
        private object Activate_84_ItemContainer() => new global::Microsoft.UI.Xaml.Controls.ItemContainer();
        
        private object Activate_87_ActivityLogPage() => new global::AlriTra.Views.ActivityLogPage();
        
        private object Activate_90_ChildPageNavigator() => new global::AlriTra.Views.Controls.ChildPageNavigator();
        
        private object Activate_91_FamilyMemberCard() => new global::AlriTra.Models.FamilyMemberCard();
        
        private object Activate_92_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::AlriTra.Models.FamilyMemberCard>();
        
        private object Activate_93_Collection() => new global::System.Collections.ObjectModel.Collection<global::AlriTra.Models.FamilyMemberCard>();
        
        private object Activate_94_FamilyMember() => new global::AlriTra.Core.Models.Family.FamilyMember();
        
        private object Activate_99_ChildControlsPage() => new global::AlriTra.Views.ChildControlsPage();
        
        private object Activate_101_StringToVisibilityConverter() => new global::AlriTra.Helpers.StringToVisibilityConverter();
        
        private object Activate_102_ChildOverviewSkeleton() => new global::AlriTra.Views.Controls.ChildOverviewSkeleton();
        
        private object Activate_103_WeekTotals() => new global::AlriTra.Views.Controls.WeekTotals();
        
        private object Activate_104_WeeklyStackedChart() => new global::AlriTra.Views.Controls.WeeklyStackedChart();
        
        private object Activate_105_WrapPanel() => new global::CommunityToolkit.WinUI.Controls.WrapPanel();
        
        private object Activate_109_WeekTopApps() => new global::AlriTra.Views.Controls.WeekTopApps();
        
        private object Activate_110_DayRail() => new global::AlriTra.Views.Controls.DayRail();
        
        private object Activate_111_FlexWrapPanel() => new global::AlriTra.Views.Controls.FlexWrapPanel();
        
        private object Activate_112_ChildOverviewPage() => new global::AlriTra.Views.ChildOverviewPage();
        
        private object Activate_114_QuestMotionGate() => new global::AlriTra.Views.Controls.QuestMotionGate();
        
        private object Activate_115_QuestCard() => new global::AlriTra.Views.Controls.QuestCard();
        
        private object Activate_116_QuestOverlayHost() => new global::AlriTra.Views.Controls.QuestOverlayHost();
        
        private object Activate_120_QuestProgressHero() => new global::AlriTra.Views.Controls.QuestProgressHero();
        
        private object Activate_122_QuestBadgeGallery() => new global::AlriTra.Views.Controls.QuestBadgeGallery();
        
        private object Activate_124_ItemsRepeater() => new global::Microsoft.UI.Xaml.Controls.ItemsRepeater();
        
        private object Activate_126_ItemCollectionTransitionProvider() => new global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider();
        
        private object Activate_128_StackLayout() => new global::Microsoft.UI.Xaml.Controls.StackLayout();
        
        private object Activate_129_VirtualizingLayout() => new global::Microsoft.UI.Xaml.Controls.VirtualizingLayout();
        
        private object Activate_131_UniformGridLayout() => new global::Microsoft.UI.Xaml.Controls.UniformGridLayout();
        
        private object Activate_134_ChildQuestBoardPage() => new global::AlriTra.Views.ChildQuestBoardPage();
        
        private object Activate_136_QuestListTransitions() => new global::AlriTra.Views.Controls.QuestListTransitions();
        
        private object Activate_137_ApprovalRow() => new global::AlriTra.Views.Controls.ApprovalRow();
        
        private object Activate_139_TimeBankCard() => new global::AlriTra.Views.Controls.TimeBankCard();
        
        private object Activate_141_QuestDayBars() => new global::AlriTra.Views.Controls.QuestDayBars();
        
        private object Activate_143_ChildQuestProgressPage() => new global::AlriTra.Views.ChildQuestProgressPage();
        
        private object Activate_145_ChildRewardsPage() => new global::AlriTra.Views.ChildRewardsPage();
        
        private object Activate_147_NumberBox() => new global::Microsoft.UI.Xaml.Controls.NumberBox();
        
        private object Activate_154_ScheduleDayPreviewLane() => new global::AlriTra.Views.Controls.ScheduleDayPreviewLane();
        
        private object Activate_155_ScheduleDayLane() => new global::AlriTra.Models.ScheduleDayLane();
        
        private object Activate_156_ChildWeekDayPicker() => new global::AlriTra.Views.Controls.ChildWeekDayPicker();
        
        private object Activate_157_AllowedHoursTimeline() => new global::AlriTra.Views.Controls.AllowedHoursTimeline();
        
        private object Activate_160_ScheduleWeekOverview() => new global::AlriTra.Views.Controls.ScheduleWeekOverview();
        
        private object Activate_161_ChildSchedulePage() => new global::AlriTra.Views.ChildSchedulePage();
        
        private object Activate_163_StringToImageSourceConverter() => new global::AlriTra.Helpers.StringToImageSourceConverter();
        
        private object Activate_164_ChildSummaryPage() => new global::AlriTra.Views.ChildSummaryPage();
        
        private object Activate_166_BoolToVisibilityInverseConverter() => new global::AlriTra.Helpers.BoolToVisibilityInverseConverter();
        
        private object Activate_167_ProgressRing() => new global::Microsoft.UI.Xaml.Controls.ProgressRing();
        
        private object Activate_169_WrapLayout() => new global::CommunityToolkit.WinUI.Controls.WrapLayout();
        
        private object Activate_170_FamilyCard() => new global::AlriTra.Views.Controls.FamilyCard();
        
        private object Activate_172_RuleSummary() => new global::AlriTra.Core.Models.Family.RuleSummary();
        
        private object Activate_173_ChildSwitchPage() => new global::AlriTra.Views.ChildSwitchPage();
        
        private object Activate_177_CreateFamilyDialog() => new global::AlriTra.Views.Controls.CreateFamilyDialog();
        
        private object Activate_178_PersonPicture() => new global::Microsoft.UI.Xaml.Controls.PersonPicture();
        
        private object Activate_180_Contact() => new global::Windows.ApplicationModel.Contacts.Contact();
        
        private object Activate_182_HeaderBar() => new global::AlriTra.Views.Controls.HeaderBar();
        
        private object Activate_183_ParentOverviewSkeleton() => new global::AlriTra.Views.Controls.ParentOverviewSkeleton();
        
        private object Activate_184_PresetWindowLane() => new global::AlriTra.Views.Controls.PresetWindowLane();
        
        private object Activate_185_NullToVisibilityConverter() => new global::AlriTra.Helpers.NullToVisibilityConverter();
        
        private object Activate_186_InvertBoolConverter() => new global::AlriTra.Helpers.InvertBoolConverter();
        
        private object Activate_187_EditMemberProfilePage() => new global::AlriTra.Views.EditMemberProfilePage();
        
        private object Activate_190_ExitPage() => new global::AlriTra.Views.ExitPage();
        
        private object Activate_192_FamilyManagementDetailControl() => new global::AlriTra.Views.FamilyManagementDetailControl();
        
        private object Activate_193_FamilyManagementPage() => new global::AlriTra.Views.FamilyManagementPage();
        
        private object Activate_195_BoolToIsActiveConverter() => new global::AlriTra.Helpers.BoolToIsActiveConverter();
        
        private object Activate_196_InverseBoolConverter() => new global::AlriTra.Helpers.InverseBoolConverter();
        
        private object Activate_197_ForgotPasswordPage() => new global::AlriTra.Views.ForgotPasswordPage();
        
        private object Activate_199_PasswordVisibilityConverter() => new global::AlriTra.Helpers.PasswordVisibilityConverter();
        
        private object Activate_200_LoginPage() => new global::AlriTra.Views.LoginPage();
        
        private object Activate_202_LogoutPage() => new global::AlriTra.Views.LogoutPage();
        
        private object Activate_204_MyFamiliesPage() => new global::AlriTra.Views.MyFamiliesPage();
        
        private object Activate_206_IntToVisibilityConverter() => new global::AlriTra.Helpers.IntToVisibilityConverter();
        
        private object Activate_207_ActionStatusToVisibilityConverter() => new global::AlriTra.Helpers.ActionStatusToVisibilityConverter();
        
        private object Activate_208_ActionStatusToBrushConverter() => new global::AlriTra.Helpers.ActionStatusToBrushConverter();
        
        private object Activate_209_ActionStatusToForegroundConverter() => new global::AlriTra.Helpers.ActionStatusToForegroundConverter();
        
        private object Activate_210_NotificationCenterPage() => new global::AlriTra.Views.NotificationCenterPage();
        
        private object Activate_212_StringToBoolConverter() => new global::AlriTra.Helpers.StringToBoolConverter();
        
        private object Activate_213_OnboardingPage() => new global::AlriTra.Views.OnboardingPage();
        
        private object Activate_215_PendingRequestCardStateToVisibilityConverter() => new global::AlriTra.Helpers.PendingRequestCardStateToVisibilityConverter();
        
        private object Activate_216_OverviewPage() => new global::AlriTra.Views.OverviewPage();
        
        private object Activate_218_ChartSeriesBaseModel() => new global::AlriTra.ViewModels.ChartSeriesBaseModel();
        
        private object Activate_219_ParentQuestsPage() => new global::AlriTra.Views.ParentQuestsPage();
        
        private object Activate_221_ProfileSettingsPage() => new global::AlriTra.Views.ProfileSettingsPage();
        
        private object Activate_223_ProgressToTextConverter() => new global::AlriTra.Helpers.ProgressToTextConverter();
        
        private object Activate_224_TimeSpanToDailyLimitLabelConverter() => new global::AlriTra.Helpers.TimeSpanToDailyLimitLabelConverter();
        
        private object Activate_225_ProgressPage() => new global::AlriTra.Views.ProgressPage();
        
        private object Activate_227_QuestComposerPage() => new global::AlriTra.Views.QuestComposerPage();
        
        private object Activate_229_RangeControl() => new global::AlriTra.Views.RangeControl();
        
        private object Activate_230_RegistrationPage() => new global::AlriTra.Views.RegistrationPage();
        
        private object Activate_232_RequestMoreTimePage() => new global::AlriTra.Views.RequestMoreTimePage();
        
        private object Activate_234_List() => new global::System.Collections.Generic.List<string>();
        
        private object Activate_235_SchedulePresetEditorPage() => new global::AlriTra.Views.SchedulePresetEditorPage();
        
        private object Activate_237_SchedulePresetsPage() => new global::AlriTra.Views.SchedulePresetsPage();
        
        private object Activate_239_EnumToBooleanConverter() => new global::AlriTra.Helpers.EnumToBooleanConverter();
        
        private object Activate_240_SecondsFormatterConverter() => new global::AlriTra.Helpers.Converters.SecondsFormatterConverter();
        
        private object Activate_241_PercentageFormatterConverter() => new global::AlriTra.Helpers.Converters.PercentageFormatterConverter();
        
        private object Activate_242_IntToComboBoxItemConverter() => new global::AlriTra.Helpers.Converters.IntToComboBoxItemConverter();
        
        private object Activate_243_Expander() => new global::Microsoft.UI.Xaml.Controls.Expander();
        
        private object Activate_247_SettingsPage() => new global::AlriTra.Views.SettingsPage();
        
        private object Activate_251_DoubleMinutesToDurationLabelConverter() => new global::AlriTra.Helpers.DoubleMinutesToDurationLabelConverter();
        
        private object Activate_252_TabView() => new global::Microsoft.UI.Xaml.Controls.TabView();
        
        private object Activate_256_TabViewItem() => new global::Microsoft.UI.Xaml.Controls.TabViewItem();
        
        private object Activate_257_TabViewItemTemplateSettings() => new global::Microsoft.UI.Xaml.Controls.TabViewItemTemplateSettings();
        
        private object Activate_258_UsagePage() => new global::AlriTra.Views.UsagePage();
        
        private object Activate_260_UsageSettingsDetailPage() => new global::AlriTra.Views.UsageSettingsDetailPage();
        
        private object Activate_262_ActiveWindowTextConverter() => new global::AlriTra.Helpers.TextExtensions.ActiveWindowTextConverter();
        
        private object Activate_263_TimeSpanToTextConverter() => new global::AlriTra.Helpers.TextExtensions.TimeSpanToTextConverter();
        
        private object Activate_264_EmptyCollectionToVisibilityConverter() => new global::AlriTra.Helpers.EmptyCollectionToVisibilityConverter();
        
        private object Activate_265_BoolToOpacityConverter() => new global::AlriTra.Helpers.BoolToOpacityConverter();
        
        private object Activate_266_WatchProcessesPage() => new global::AlriTra.Views.WatchProcessesPage();
        
        private object Activate_268_WeeklyUsagePage() => new global::AlriTra.Views.WeeklyUsagePage();
        
        private object Activate_270_WelcomePage() => new global::AlriTra.Views.WelcomePage();
        
        private object Activate_272_TreeViewNode() => new global::Microsoft.UI.Xaml.Controls.TreeViewNode();
        
        private void StaticInitializer_0_XamlControlsResources() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources).TypeHandle); }
        
        private void StaticInitializer_4_WindowEx() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.WindowEx).TypeHandle); }
        
        private void StaticInitializer_8_AppWindow() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Windowing.AppWindow).TypeHandle); }
        
        private void StaticInitializer_9_Icon() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.Icon).TypeHandle); }
        
        private void StaticInitializer_10_WindowState() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.WindowState).TypeHandle); }
        
        private void StaticInitializer_11_Enum() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Enum).TypeHandle); }
        
        private void StaticInitializer_12_ValueType() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.ValueType).TypeHandle); }
        
        private void StaticInitializer_13_AppWindowPresenter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Windowing.AppWindowPresenter).TypeHandle); }
        
        private void StaticInitializer_14_AppWindowPresenterKind() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Windowing.AppWindowPresenterKind).TypeHandle); }
        
        private void StaticInitializer_15_SystemBackdrop() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.SystemBackdrop).TypeHandle); }
        
        private void StaticInitializer_16_DesktopAcrylicBackdrop() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Media.DesktopAcrylicBackdrop).TypeHandle); }
        
        private void StaticInitializer_18_MainWindow() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::MainWindow).TypeHandle); }
        
        private void StaticInitializer_19_Color() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.UI.Color).TypeHandle); }
        
        private void StaticInitializer_20_Byte() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(byte).TypeHandle); }
        
        private void StaticInitializer_21_SkeletonPulse() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::AlriTra.Behaviors.SkeletonPulse).TypeHandle); }
        
        private void StaticInitializer_23_ProgressBar() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressBar).TypeHandle); }
        
        private void StaticInitializer_25_ProgressBarTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings).TypeHandle); }
        
        private void StaticInitializer_26_InfoBadge() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBadge).TypeHandle); }
        
        private void StaticInitializer_29_InfoBadgeTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBadgeTemplateSettings).TypeHandle); }
        
        private void StaticInitializer_33_QuestMeterMotion() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::AlriTra.Views.Controls.QuestMeterMotion).TypeHandle); }
        
        private void StaticInitializer_34_QuestPress() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::AlriTra.Views.Controls.QuestPress).TypeHandle); }
        
        private void StaticInitializer_37_BoolToBrushConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::AlriTra.Helpers.BoolToBrushConverter).TypeHandle); }
        
        private void StaticInitializer_39_BoolToVisibilityConverter() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::AlriTra.Helpers.BoolToVisibilityConverter).TypeHandle); }

        private void StaticInitializer_40_Thickness() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Thickness).TypeHandle); }
        
        private void StaticInitializer_41_CornerRadius() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.CornerRadius).TypeHandle); }
        
        private void StaticInitializer_42_NavigationViewHeaderBehavior() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::AlriTra.Behaviors.NavigationViewHeaderBehavior).TypeHandle); }
        
        private void StaticInitializer_43_Behavior() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.Xaml.Interactivity.Behavior<global::Microsoft.UI.Xaml.Controls.NavigationView>).TypeHandle); }

        private void StaticInitializer_44_Behavior() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.Xaml.Interactivity.Behavior).TypeHandle); }
        
        private void StaticInitializer_46_NavigationView() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NavigationView).TypeHandle); }
        
        private void StaticInitializer_48_NavigationViewHeaderMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::AlriTra.Behaviors.NavigationViewHeaderMode).TypeHandle); }
        
        private void StaticInitializer_50_InfoBar() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBar).TypeHandle); }
        
        private void StaticInitializer_51_InfoBarSeverity() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBarSeverity).TypeHandle); }
        
        private void StaticInitializer_53_ICommand() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Windows.Input.ICommand).TypeHandle); }
        
        private void StaticInitializer_55_InfoBarTemplateSettings() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings).TypeHandle); }
        
        private void StaticInitializer_56_PieChart() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.SkiaSharpView.WinUI.PieChart).TypeHandle); }
        
        private void StaticInitializer_58_IEnumerable() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IEnumerable<global::LiveChartsCore.ISeries>).TypeHandle); }
        
        private void StaticInitializer_59_LegendPosition() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Measure.LegendPosition).TypeHandle); }
        
        private void StaticInitializer_60_IChart() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Kernel.Sketches.IChart).TypeHandle); }
        
        private void StaticInitializer_61_VisualElement() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.VisualElements.VisualElement<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>).TypeHandle); }
        
        private void StaticInitializer_62_ChartElement() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Kernel.ChartElement<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>).TypeHandle); }
        
        private void StaticInitializer_63_IEnumerable() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IEnumerable<global::LiveChartsCore.Kernel.ChartElement<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>>).TypeHandle); }
        
        private void StaticInitializer_64_Nullable() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Nullable<double>).TypeHandle); }
        
        private void StaticInitializer_65_Margin() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Measure.Margin).TypeHandle); }
        
        private void StaticInitializer_66_MotionCanvas() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Motion.MotionCanvas<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>).TypeHandle); }
        
        private void StaticInitializer_67_TimeSpan() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.TimeSpan).TypeHandle); }
        
        private void StaticInitializer_68_Func() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Func<float, float>).TypeHandle); }
        
        private void StaticInitializer_69_MulticastDelegate() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.MulticastDelegate).TypeHandle); }
        
        private void StaticInitializer_70_Delegate() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Delegate).TypeHandle); }
        
        private void StaticInitializer_71_TooltipPosition() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Measure.TooltipPosition).TypeHandle); }
        
        private void StaticInitializer_72_IPaint() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Drawing.IPaint<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>).TypeHandle); }
        
        private void StaticInitializer_73_IChartTooltip() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Kernel.Sketches.IChartTooltip<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>).TypeHandle); }
        
        private void StaticInitializer_74_IChartLegend() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Kernel.Sketches.IChartLegend<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>).TypeHandle); }
        
        private void StaticInitializer_75_CartesianChart() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.SkiaSharpView.WinUI.CartesianChart).TypeHandle); }
        
        private void StaticInitializer_76_IEnumerable() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IEnumerable<global::LiveChartsCore.Kernel.Sketches.ICartesianAxis>).TypeHandle); }
        
        private void StaticInitializer_77_IEnumerable() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IEnumerable<global::LiveChartsCore.Section<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>>).TypeHandle); }
        
        private void StaticInitializer_78_DrawMarginFrame() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.DrawMarginFrame<global::LiveChartsCore.SkiaSharpView.Drawing.SkiaSharpDrawingContext>).TypeHandle); }
        
        private void StaticInitializer_79_ZoomAndPanMode() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Measure.ZoomAndPanMode).TypeHandle); }
        
        private void StaticInitializer_80_TooltipFindingStrategy() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LiveChartsCore.Measure.TooltipFindingStrategy).TypeHandle); }
        
        private void StaticInitializer_81_SelectorBar() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.SelectorBar).TypeHandle); }
        
        private void StaticInitializer_82_IList() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.SelectorBarItem>).TypeHandle); }
        
        private void StaticInitializer_83_SelectorBarItem() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.SelectorBarItem).TypeHandle); }
        
        private void StaticInitializer_84_ItemContainer() { global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ItemContainer).TypeHandle); }
    }
}
