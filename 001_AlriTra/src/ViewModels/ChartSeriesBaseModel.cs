/*
 * Backs a weekly usage chart: two column series draw screen and game time from collections made
 * once in the constructor, and the X axis labels come from Dates. SetUsage refills those
 * collections in place, builds full, three-letter and one-letter label sets, and resets the format
 * to Long; UpdateDateFormat then swaps labels by a width value, so it should follow SetUsage.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Contracts.Services;
using AlriTra.Helpers;
using AlriTra.Helpers.LiveChart.Colors;
using AlriTra.Helpers.LiveChart.Factories;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using Microsoft.UI.Xaml;

namespace AlriTra.ViewModels;

public partial class ChartSeriesBaseModel : ObservableRecipient
{
    [ObservableProperty]
    private ObservableCollection<double>? _screenTimeUsage;

    [ObservableProperty]
    private ObservableCollection<double>? _gameTimeUsage;

    [ObservableProperty]
    private ObservableCollection<string>? _dates;

    [ObservableProperty]
    private SolidColorPaint? _titleTheme;

    private Dictionary<DateStringFormat, List<string>> DateFormasts { get; set; } = new ();

    private DateStringFormat CurrentFormat { get; set; } = DateStringFormat.Long;

    public ChartSeriesBaseModel()
    {
        // Resolving the theme service can throw; any failure falls back to Default, which gives
        // black text since only Dark yields white.
        try
        {
            TitleTheme = GetTitleTheme(App.GetService<IThemeSelectorService>().Theme);
        }
        catch
        {
            TitleTheme = GetTitleTheme(ElementTheme.Default); 
        }

        // These collections must exist before the series and axis below, which keep these exact
        // instances; later updates therefore fill them in place rather than assigning new ones.
        ScreenTimeUsage = [];
        GameTimeUsage = [];
        Dates = [];

        // BarSeries
        BarSeries = [
            LiveChartFactory.CreateColumnSeries(
                "Screen Time", ScreenTimeUsage, new SolidColorPaint { Color = SkiaSharp.SKColor.Parse("#2894f4") }),
            LiveChartFactory.CreateColumnSeries(
                "Game Time", GameTimeUsage, new SolidColorPaint { Color = SkiaSharp.SKColor.Parse("#f84434") })
        ];

        XAxes = [CreateAxis(this.Dates)];
        YAxes = [CreateAxis("Hours")];
    }

    public ISeries[] BarSeries { get; }

    public ISeries[] LineSeries { get; }

    public ISeries[] StackedSeries { get; }
    public Axis[] XAxes { get; }
    public Axis[] YAxes { get; }

    private Axis CreateAxis(ObservableCollection<string>? labels)
    {
        var axis = LiveChartFactory.CreateAxis(
            null, null, labels, this.TitleTheme, 0, LiveChartColors.SeparatorPaint, LiveChartColors.TickPaint, true, 1);
        axis.SeparatorsAtCenter = false;
        axis.TicksAtCenter = true;
        axis.ShowSeparatorLines = true;
        return axis;
    }

    private Axis CreateAxis(string name)
    {
        var axis = LiveChartFactory.CreateAxis(
            name, this.TitleTheme, null, this.TitleTheme, null, LiveChartColors.SeparatorPaint, LiveChartColors.TickPaint, null, null);
        // Usage hours cannot be negative, so the value axis is pinned to start at zero.
        axis.MinLimit = 0;
        return axis;
    }
    
    private SolidColorPaint GetTitleTheme(ElementTheme theme)
    {
        return theme == ElementTheme.Dark ? new SolidColorPaint { Color = SkiaSharp.SKColors.White } : new SolidColorPaint { Color = SkiaSharp.SKColors.Black };
    }

    private void SetDateFormats(List<string> dates)
    {
        // An empty list keeps the previous label sets.
        if (dates.Count == 0)
            return;
        
        // For "Monday", Short keeps "M" and Medium "Mon"; every label needs at least three
        // characters, or Substring throws.
        this.DateFormasts = new ()
        {
            { DateStringFormat.Short, dates.Select(x => x.Substring(0, 1)).ToList() },
            { DateStringFormat.Medium, dates.Select(x => x.Substring(0, 3)).ToList() },
            { DateStringFormat.Long, dates.ToList() }
        };
    }

    public void UpdateDateFormat(double value)
    {
        DateStringFormat Format = GetFormat(value);
        if (this.CurrentFormat == Format)
        {
            return;
        }

        this.CurrentFormat = Format;
        // CurrentFormat changes even when no label set is found, so with no data the new format is
        // recorded but Dates stays as is.
        this.DateFormasts.TryGetValue(this.CurrentFormat, out var dates);

        if (dates == null || dates?.Count == 0) 
        {
            return;
        }

        this.Dates!.UpdateRange(dates!);
        this.OnPropertyChanged("Dates");
    }
    
    private DateStringFormat GetFormat(double value)
    {
        // A value of 350 picks Medium; 300 or less picks Short, and anything above 400 picks Long.
        if (value <= 300)
            return DateStringFormat.Short;

        else if (value <= 400)
            return DateStringFormat.Medium;

        else
            return DateStringFormat.Long;
    }

    public void SetUsage(List<string> WeekDays, List<double> screenTimeUsage, List<double> gameTimeUsage)
    {
        this.SetDateFormats(WeekDays);
        
        this.ScreenTimeUsage!.UpdateRange(screenTimeUsage);
        this.OnPropertyChanged("ScreenTimeUsage");
        
        this.GameTimeUsage!.UpdateRange(gameTimeUsage);
        this.OnPropertyChanged("GameTimeUsage");
        
        this.Dates!.UpdateRange(WeekDays);
        this.OnPropertyChanged("Dates");

        // Dates already holds full names; this resets CurrentFormat to Long, so a later narrow
        // width such as 250 is not skipped as unchanged and abbreviates again.
        this.UpdateDateFormat(500);
    }
}
