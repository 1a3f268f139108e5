#pragma warning disable 1591
namespace AlriTra.AlriTra_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2409")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlTypeInfoProvider
    {
        private object get_250_ItemsRepeater_ItemTransitionProvider(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTransitionProvider;
        }

        private void set_250_ItemsRepeater_ItemTransitionProvider(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemTransitionProvider = (global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider)Value;
        }

        private object get_251_ItemsRepeater_ItemsSourceView(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).ItemsSourceView;
        }

        private object get_252_ItemsRepeater_VerticalCacheLength(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).VerticalCacheLength;
        }

        private void set_252_ItemsRepeater_VerticalCacheLength(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemsRepeater)instance).VerticalCacheLength = (double)Value;
        }

        private object get_253_StackLayout_Spacing(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Spacing;
        }

        private void set_253_StackLayout_Spacing(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Spacing = (double)Value;
        }

        private object get_254_StackLayout_Orientation(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Orientation;
        }

        private void set_254_StackLayout_Orientation(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.StackLayout)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation)Value;
        }

        private object get_255_Layout_IndexBasedLayoutOrientation(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.Layout)instance).IndexBasedLayoutOrientation;
        }

        private object get_256_UniformGridLayout_MinItemWidth(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinItemWidth;
        }

        private void set_256_UniformGridLayout_MinItemWidth(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinItemWidth = (double)Value;
        }

        private object get_257_UniformGridLayout_MinItemHeight(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinItemHeight;
        }

        private void set_257_UniformGridLayout_MinItemHeight(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinItemHeight = (double)Value;
        }

        private object get_258_UniformGridLayout_MinColumnSpacing(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinColumnSpacing;
        }

        private void set_258_UniformGridLayout_MinColumnSpacing(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinColumnSpacing = (double)Value;
        }

        private object get_259_UniformGridLayout_MinRowSpacing(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinRowSpacing;
        }

        private void set_259_UniformGridLayout_MinRowSpacing(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MinRowSpacing = (double)Value;
        }

        private object get_260_UniformGridLayout_ItemsStretch(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).ItemsStretch;
        }

        private void set_260_UniformGridLayout_ItemsStretch(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).ItemsStretch = (global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch)Value;
        }

        private object get_261_UniformGridLayout_ItemsJustification(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).ItemsJustification;
        }

        private void set_261_UniformGridLayout_ItemsJustification(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).ItemsJustification = (global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification)Value;
        }

        private object get_262_UniformGridLayout_MaximumRowsOrColumns(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MaximumRowsOrColumns;
        }

        private void set_262_UniformGridLayout_MaximumRowsOrColumns(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).MaximumRowsOrColumns = (int)Value;
        }

        private object get_263_UniformGridLayout_Orientation(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).Orientation;
        }

        private void set_263_UniformGridLayout_Orientation(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.UniformGridLayout)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation)Value;
        }

        private object get_264_ChildQuestBoardPage_ViewModel(object instance)
        {
            return ((global::AlriTra.Views.ChildQuestBoardPage)instance).ViewModel;
        }

        private object get_265_QuestListTransitions_AnimateAdds(object instance)
        {
            return ((global::AlriTra.Views.Controls.QuestListTransitions)instance).AnimateAdds;
        }

        private void set_265_QuestListTransitions_AnimateAdds(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.QuestListTransitions)instance).AnimateAdds = (bool)Value;
        }

        private object get_266_QuestListTransitions_Armed(object instance)
        {
            return ((global::AlriTra.Views.Controls.QuestListTransitions)instance).Armed;
        }

        private void set_266_QuestListTransitions_Armed(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.QuestListTransitions)instance).Armed = (bool)Value;
        }

        private object get_267_ApprovalRow_Item(object instance)
        {
            return ((global::AlriTra.Views.Controls.ApprovalRow)instance).Item;
        }

        private void set_267_ApprovalRow_Item(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ApprovalRow)instance).Item = (global::AlriTra.Models.ApprovalRowItem)Value;
        }

        private object get_268_ApprovalRow_ApproveCommand(object instance)
        {
            return ((global::AlriTra.Views.Controls.ApprovalRow)instance).ApproveCommand;
        }

        private void set_268_ApprovalRow_ApproveCommand(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ApprovalRow)instance).ApproveCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_269_ApprovalRow_DenyCommand(object instance)
        {
            return ((global::AlriTra.Views.Controls.ApprovalRow)instance).DenyCommand;
        }

        private void set_269_ApprovalRow_DenyCommand(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ApprovalRow)instance).DenyCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_270_ApprovalRow_ToggleNoteCommand(object instance)
        {
            return ((global::AlriTra.Views.Controls.ApprovalRow)instance).ToggleNoteCommand;
        }

        private void set_270_ApprovalRow_ToggleNoteCommand(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ApprovalRow)instance).ToggleNoteCommand = (global::System.Windows.Input.ICommand)Value;
        }

        private object get_271_TimeBankCard_Tools(object instance)
        {
            return ((global::AlriTra.Views.Controls.TimeBankCard)instance).Tools;
        }

        private void set_271_TimeBankCard_Tools(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.TimeBankCard)instance).Tools = (global::AlriTra.Models.TimeBankTools)Value;
        }

        private object get_272_QuestDayBars_Days(object instance)
        {
            return ((global::AlriTra.Views.Controls.QuestDayBars)instance).Days;
        }

        private void set_272_QuestDayBars_Days(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.QuestDayBars)instance).Days = (global::System.Collections.Generic.IEnumerable<global::AlriTra.Models.QuestDayBar>)Value;
        }

        private object get_273_ChildQuestProgressPage_ViewModel(object instance)
        {
            return ((global::AlriTra.Views.ChildQuestProgressPage)instance).ViewModel;
        }

        private object get_274_ChildRewardsPage_ViewModel(object instance)
        {
            return ((global::AlriTra.Views.ChildRewardsPage)instance).ViewModel;
        }

        private object get_275_NumberBox_Minimum(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Minimum;
        }

        private void set_275_NumberBox_Minimum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Minimum = (double)Value;
        }

        private object get_276_NumberBox_Maximum(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Maximum;
        }

        private void set_276_NumberBox_Maximum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Maximum = (double)Value;
        }

        private object get_277_NumberBox_SmallChange(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SmallChange;
        }

        private void set_277_NumberBox_SmallChange(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SmallChange = (double)Value;
        }

        private object get_278_NumberBox_SpinButtonPlacementMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SpinButtonPlacementMode;
        }

        private void set_278_NumberBox_SpinButtonPlacementMode(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SpinButtonPlacementMode = (global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode)Value;
        }

        private object get_279_NumberBox_PlaceholderText(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PlaceholderText;
        }

        private void set_279_NumberBox_PlaceholderText(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PlaceholderText = (string)Value;
        }

        private object get_280_NumberBox_Value(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Value;
        }

        private void set_280_NumberBox_Value(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Value = (double)Value;
        }

        private object get_281_NumberBox_AcceptsExpression(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).AcceptsExpression;
        }

        private void set_281_NumberBox_AcceptsExpression(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).AcceptsExpression = (bool)Value;
        }

        private object get_282_NumberBox_Description(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Description;
        }

        private void set_282_NumberBox_Description(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Description = Value;
        }

        private object get_283_NumberBox_Header(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Header;
        }

        private void set_283_NumberBox_Header(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Header = Value;
        }

        private object get_284_NumberBox_HeaderTemplate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).HeaderTemplate;
        }

        private void set_284_NumberBox_HeaderTemplate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }

        private object get_285_NumberBox_IsWrapEnabled(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).IsWrapEnabled;
        }

        private void set_285_NumberBox_IsWrapEnabled(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).IsWrapEnabled = (bool)Value;
        }

        private object get_286_NumberBox_LargeChange(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).LargeChange;
        }

        private void set_286_NumberBox_LargeChange(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).LargeChange = (double)Value;
        }

        private object get_287_NumberBox_NumberFormatter(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).NumberFormatter;
        }

        private void set_287_NumberBox_NumberFormatter(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).NumberFormatter = (global::Windows.Globalization.NumberFormatting.INumberFormatter2)Value;
        }

        private object get_288_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PreventKeyboardDisplayOnProgrammaticFocus;
        }

        private void set_288_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).PreventKeyboardDisplayOnProgrammaticFocus = (bool)Value;
        }

        private object get_289_NumberBox_SelectionFlyout(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SelectionFlyout;
        }

        private void set_289_NumberBox_SelectionFlyout(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SelectionFlyout = (global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)Value;
        }

        private object get_290_NumberBox_SelectionHighlightColor(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SelectionHighlightColor;
        }

        private void set_290_NumberBox_SelectionHighlightColor(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).SelectionHighlightColor = (global::Microsoft.UI.Xaml.Media.SolidColorBrush)Value;
        }

        private object get_291_NumberBox_Text(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Text;
        }

        private void set_291_NumberBox_Text(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).Text = (string)Value;
        }

        private object get_292_NumberBox_TextReadingOrder(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).TextReadingOrder;
        }

        private void set_292_NumberBox_TextReadingOrder(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).TextReadingOrder = (global::Microsoft.UI.Xaml.TextReadingOrder)Value;
        }

        private object get_293_NumberBox_ValidationMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).ValidationMode;
        }

        private void set_293_NumberBox_ValidationMode(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NumberBox)instance).ValidationMode = (global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode)Value;
        }

        private object get_294_ScheduleDayPreviewLane_Lane(object instance)
        {
            return ((global::AlriTra.Views.Controls.ScheduleDayPreviewLane)instance).Lane;
        }

        private void set_294_ScheduleDayPreviewLane_Lane(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ScheduleDayPreviewLane)instance).Lane = (global::AlriTra.Models.ScheduleDayLane)Value;
        }

        private object get_295_ScheduleDayPreviewLane_HighlightRuleId(object instance)
        {
            return ((global::AlriTra.Views.Controls.ScheduleDayPreviewLane)instance).HighlightRuleId;
        }

        private void set_295_ScheduleDayPreviewLane_HighlightRuleId(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ScheduleDayPreviewLane)instance).HighlightRuleId = (string)Value;
        }

        private object get_296_ChildWeekDayPicker_Lanes(object instance)
        {
            return ((global::AlriTra.Views.Controls.ChildWeekDayPicker)instance).Lanes;
        }

        private void set_296_ChildWeekDayPicker_Lanes(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ChildWeekDayPicker)instance).Lanes = Value;
        }

        private object get_297_ChildWeekDayPicker_NowMinutes(object instance)
        {
            return ((global::AlriTra.Views.Controls.ChildWeekDayPicker)instance).NowMinutes;
        }

        private void set_297_ChildWeekDayPicker_NowMinutes(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ChildWeekDayPicker)instance).NowMinutes = (int)Value;
        }

        private object get_298_AllowedHoursTimeline_Days(object instance)
        {
            return ((global::AlriTra.Views.Controls.AllowedHoursTimeline)instance).Days;
        }

        private void set_298_AllowedHoursTimeline_Days(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.AllowedHoursTimeline)instance).Days = Value;
        }

        private object get_299_AllowedHoursTimeline_IsEditable(object instance)
        {
            return ((global::AlriTra.Views.Controls.AllowedHoursTimeline)instance).IsEditable;
        }

        private void set_299_AllowedHoursTimeline_IsEditable(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.AllowedHoursTimeline)instance).IsEditable = (bool)Value;
        }

        private object get_300_AllowedHoursTimeline_WindowCap(object instance)
        {
            return ((global::AlriTra.Views.Controls.AllowedHoursTimeline)instance).WindowCap;
        }

        private void set_300_AllowedHoursTimeline_WindowCap(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.AllowedHoursTimeline)instance).WindowCap = (int)Value;
        }

        private object get_301_AllowedHoursTimeline_Today(object instance)
        {
            return ((global::AlriTra.Views.Controls.AllowedHoursTimeline)instance).Today;
        }

        private void set_301_AllowedHoursTimeline_Today(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.AllowedHoursTimeline)instance).Today = (global::System.Nullable<global::System.DayOfWeek>)Value;
        }

        private object get_302_ScheduleWeekOverview_Lanes(object instance)
        {
            return ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).Lanes;
        }

        private void set_302_ScheduleWeekOverview_Lanes(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).Lanes = Value;
        }

        private object get_303_ScheduleWeekOverview_ChildName(object instance)
        {
            return ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).ChildName;
        }

        private void set_303_ScheduleWeekOverview_ChildName(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).ChildName = (string)Value;
        }

        private object get_304_ScheduleWeekOverview_NowMinutes(object instance)
        {
            return ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).NowMinutes;
        }

        private void set_304_ScheduleWeekOverview_NowMinutes(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).NowMinutes = (int)Value;
        }

        private object get_305_ScheduleWeekOverview_Title(object instance)
        {
            return ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).Title;
        }

        private void set_305_ScheduleWeekOverview_Title(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).Title = (string)Value;
        }

        private object get_306_ScheduleWeekOverview_IsInteractive(object instance)
        {
            return ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).IsInteractive;
        }

        private void set_306_ScheduleWeekOverview_IsInteractive(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.ScheduleWeekOverview)instance).IsInteractive = (bool)Value;
        }

        private object get_307_ChildSchedulePage_ViewModel(object instance)
        {
            return ((global::AlriTra.Views.ChildSchedulePage)instance).ViewModel;
        }

        private object get_308_ChildSummaryPage_ViewModel(object instance)
        {
            return ((global::AlriTra.Views.ChildSummaryPage)instance).ViewModel;
        }

        private object get_309_ProgressRing_IsActive(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive;
        }

        private void set_309_ProgressRing_IsActive(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive = (bool)Value;
        }

        private object get_310_ProgressRing_IsIndeterminate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate;
        }

        private void set_310_ProgressRing_IsIndeterminate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate = (bool)Value;
        }

        private object get_311_ProgressRing_Maximum(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum;
        }

        private void set_311_ProgressRing_Maximum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum = (double)Value;
        }

        private object get_312_ProgressRing_Minimum(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum;
        }

        private void set_312_ProgressRing_Minimum(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum = (double)Value;
        }

        private object get_313_ProgressRing_TemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).TemplateSettings;
        }

        private object get_314_ProgressRing_Value(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value;
        }

        private void set_314_ProgressRing_Value(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value = (double)Value;
        }

        private object get_315_WrapLayout_HorizontalSpacing(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.WrapLayout)instance).HorizontalSpacing;
        }

        private void set_315_WrapLayout_HorizontalSpacing(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.WrapLayout)instance).HorizontalSpacing = (double)Value;
        }

        private object get_316_WrapLayout_VerticalSpacing(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.WrapLayout)instance).VerticalSpacing;
        }

        private void set_316_WrapLayout_VerticalSpacing(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.WrapLayout)instance).VerticalSpacing = (double)Value;
        }

        private object get_317_WrapLayout_Orientation(object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.WrapLayout)instance).Orientation;
        }

        private void set_317_WrapLayout_Orientation(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.WrapLayout)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation)Value;
        }

        private object get_318_FamilyCard_FamilyName(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).FamilyName;
        }

        private void set_318_FamilyCard_FamilyName(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).FamilyName = (string)Value;
        }

        private object get_319_FamilyCard_HomeLabel(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).HomeLabel;
        }

        private void set_319_FamilyCard_HomeLabel(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).HomeLabel = (string)Value;
        }

        private object get_320_FamilyCard_ParentMembers(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).ParentMembers;
        }

        private void set_320_FamilyCard_ParentMembers(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).ParentMembers = (string)Value;
        }

        private object get_321_FamilyCard_ParentAvatars(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).ParentAvatars;
        }

        private void set_321_FamilyCard_ParentAvatars(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).ParentAvatars = Value;
        }

        private object get_322_FamilyCard_ParentPlaceholderVisibility(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).ParentPlaceholderVisibility;
        }

        private void set_322_FamilyCard_ParentPlaceholderVisibility(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).ParentPlaceholderVisibility = (global::Microsoft.UI.Xaml.Visibility)Value;
        }

        private object get_323_FamilyCard_MemberCountText(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).MemberCountText;
        }

        private void set_323_FamilyCard_MemberCountText(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).MemberCountText = (string)Value;
        }

        private object get_324_FamilyCard_MemberLine(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).MemberLine;
        }

        private void set_324_FamilyCard_MemberLine(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).MemberLine = (string)Value;
        }

        private object get_325_FamilyCard_Rules(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).Rules;
        }

        private void set_325_FamilyCard_Rules(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).Rules = (global::AlriTra.Core.Models.Family.RuleSummary)Value;
        }

        private object get_326_FamilyCard_IsActive(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).IsActive;
        }

        private void set_326_FamilyCard_IsActive(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).IsActive = (bool)Value;
        }

        private object get_327_FamilyCard_IsPendingTarget(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).IsPendingTarget;
        }

        private void set_327_FamilyCard_IsPendingTarget(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).IsPendingTarget = (bool)Value;
        }

        private object get_328_FamilyCard_IsDimmed(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).IsDimmed;
        }

        private void set_328_FamilyCard_IsDimmed(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).IsDimmed = (bool)Value;
        }

        private object get_329_FamilyCard_EnforcedOnText(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).EnforcedOnText;
        }

        private void set_329_FamilyCard_EnforcedOnText(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).EnforcedOnText = (string)Value;
        }

        private object get_330_FamilyCard_ActionContent(object instance)
        {
            return ((global::AlriTra.Views.Controls.FamilyCard)instance).ActionContent;
        }

        private void set_330_FamilyCard_ActionContent(object instance, object Value)
        {
            ((global::AlriTra.Views.Controls.FamilyCard)instance).ActionContent = Value;
        }

        private object get_331_ChildSwitchPage_ViewModel(object instance)
        {
            return ((global::AlriTra.Views.ChildSwitchPage)instance).ViewModel;
        }

        private object get_332_ConfirmSwitchDialog_IsRequestMode(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).IsRequestMode;
        }

        private object get_333_ConfirmSwitchDialog_TitleText(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).TitleText;
        }

        private object get_334_ConfirmSwitchDialog_BodyText(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).BodyText;
        }

        private object get_335_ConfirmSwitchDialog_NowLabel(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).NowLabel;
        }

        private object get_336_ConfirmSwitchDialog_AfterLabel(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).AfterLabel;
        }

        private object get_337_ConfirmSwitchDialog_ChildName(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).ChildName;
        }

        private object get_338_ConfirmSwitchDialog_ChildFirstName(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).ChildFirstName;
        }

        private object get_339_ConfirmSwitchDialog_CurrentFamilyName(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).CurrentFamilyName;
        }

        private object get_340_ConfirmSwitchDialog_TargetFamilyName(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).TargetFamilyName;
        }

        private object get_341_ConfirmSwitchDialog_CurrentRules(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).CurrentRules;
        }

        private object get_342_ConfirmSwitchDialog_TargetRules(object instance)
        {
            return ((global::AlriTra.Views.Controls.ConfirmSwitchDialog)instance).TargetRules;
        }

        private object get_343_CreateFamilyDialog_FamilyName(object instance)
        {
            return ((global::AlriTra.Views.Controls.CreateFamilyDialog)instance).FamilyName;
        }

        private object get_344_CreateFamilyDialog_TimeZoneId(object instance)
        {
            return ((global::AlriTra.Views.Controls.CreateFamilyDialog)instance).TimeZoneId;
        }

        private object get_345_PersonPicture_BadgeGlyph(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.PersonPicture)instance).BadgeGlyph;
        }
    }
}

#pragma warning restore 1591
