/*
 * Builds the child schedule page's rows from item objects. Each static builder creates a fixed set
 * of controls, places them in a panel and fills them from the item when it is not null. Only the
 * day schedule row stays live: it subscribes to the item's PropertyChanged and refreshes its
 * background and limit summaries when matching properties change. The edit row fills nothing
 * itself and passes the item on as DataContext.
 */
using System.ComponentModel;
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Shapes;

namespace AlriTra.Views;

/// <summary>
/// 子アカウント向けスケジュールページ。
/// </summary>
public sealed partial class ChildSchedulePage : Page
{
    /// <summary>
    /// 曜日ごとのスケジュール行。今日の行は背景とドットで強調し、制限の要約は変更に追従する。
    /// </summary>
    private static Border BuildDayScheduleRow(DayScheduleItem item)
    {
        var row = new Border();
        var screenLimitText = new TextBlock();
        var gameLimitText = new TextBlock();
        var todayDot = new Ellipse();
        var dayNameText = new TextBlock();

        var panel = new StackPanel();
        panel.Children.Add(screenLimitText);
        panel.Children.Add(gameLimitText);
        panel.Children.Add(todayDot);
        panel.Children.Add(dayNameText);
        row.Child = panel;

        // With a null item the row keeps its empty controls, and no change handler is attached.
        if (item == null)
        {
            return row;
        }

        // This local function captures row and item, so the first fill and the change handler
        // derive the background the same way from IsToday and ScheduleRowRenderTick.
        void UpdateRowBackground()
        {
            row.Background = ScheduleUiHelper.GetChildTodayRowBackground(item.IsToday, item.ScheduleRowRenderTick);
        }

        UpdateRowBackground();
        screenLimitText.Text = item.ScreenLimitSummaryText;
        gameLimitText.Text = item.GameLimitSummaryText;
        todayDot.Fill = ScheduleUiHelper.GetTodayDotFill(item.IsToday);
        dayNameText.Text = item.DayName;

        ((INotifyPropertyChanged)item).PropertyChanged += (sender, e) =>
        {
            // A null or empty property name means that all properties changed, by
            // INotifyPropertyChanged convention, so the background and both summaries are
            // refreshed together.
            switch (e.PropertyName)
            {
                case null:
                case "":
                    UpdateRowBackground();
                    screenLimitText.Text = item.ScreenLimitSummaryText;
                    gameLimitText.Text = item.GameLimitSummaryText;
                    break;
                // Either of these properties affects only the background, so the text blocks are
                // left alone.
                case "IsToday":
                case "ScheduleRowRenderTick":
                    UpdateRowBackground();
                    break;
                case "ScreenLimitSummaryText":
                    screenLimitText.Text = item.ScreenLimitSummaryText;
                    break;
                case "GameLimitSummaryText":
                    gameLimitText.Text = item.GameLimitSummaryText;
                    break;
            }
        };

        return row;
    }

    /// <summary>
    /// 次の休憩の行。
    /// </summary>
    private static Grid BuildUpcomingBreakRow(UpcomingBreakItem item)
    {
        var grid = new Grid();
        var titleText = new TextBlock();
        var detailText = new TextBlock();
        var glyphIcon = new FontIcon();

        grid.Children.Add(titleText);
        grid.Children.Add(detailText);
        grid.Children.Add(glyphIcon);

        // A null item leaves the title, detail and glyph unset rather than failing.
        if (item != null)
        {
            titleText.Text = item.Title;
            detailText.Text = item.Detail;
            glyphIcon.Glyph = item.Glyph;
        }

        return grid;
    }

    /// <summary>
    /// 適用中の制限の要約ボタン。Tag に対応するルールのタブを持つ。
    /// </summary>
    private static Button BuildEnforcementSummaryButton(EnforcementSummaryItem item)
    {
        var button = new Button();
        var toneDot = new Ellipse();
        var nameText = new TextBlock();
        var valueText = new TextBlock();

        var panel = new StackPanel();
        panel.Children.Add(toneDot);
        panel.Children.Add(nameText);
        panel.Children.Add(valueText);
        button.Content = panel;

        // With a null item the button gets no Tag, so code that reads Tag must allow for null.
        if (item != null)
        {
            button.Tag = item.Tab;
            toneDot.Fill = ScheduleUiHelper.GetEnforcementToneBrush(item.Tone);
            nameText.Text = item.Name;
            valueText.Text = item.ValueText;
        }

        return button;
    }

    /// <summary>
    /// 曜日ごとのスケジュール編集行。
    /// </summary>
    private static Border BuildDayScheduleEditRow(DayScheduleItem item)
    {
        // None of these controls is given a value here, so anything they show has to come from
        // bindings against this DataContext, which can be null.
        var row = new Border { DataContext = item };
        var panel = new StackPanel();
        panel.Children.Add(new ComboBox());
        panel.Children.Add(new ComboBox());
        panel.Children.Add(new TextBlock());
        panel.Children.Add(new Ellipse());
        panel.Children.Add(new TextBlock());
        row.Child = panel;
        return row;
    }
}
