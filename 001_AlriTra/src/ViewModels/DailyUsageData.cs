/*
 * Tracks one day's screen and game usage in minutes against their limits, exposing each as a
 * percentage capped at 100 and as "used / limit" text for binding. The constructor fills every
 * value from its arguments, while the two update methods change only the usage figure and
 * recompute progress and text from the limit already stored. The time bank properties are plain
 * bindable values that nothing here calculates.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.ViewModels;

public partial class DailyUsageData : ObservableObject
{
    [ObservableProperty]
    private double screenTime;

    [ObservableProperty]
    private double screenTimeLimit;

    [ObservableProperty]
    private double gameTimeProgress;

    [ObservableProperty]
    private double gameTime;

    [ObservableProperty]
    private double gameTimeLimit;

    [ObservableProperty]
    private double screenTimeProgress;

    [ObservableProperty]
    private string _gameTimeProgressText = "";
    
    [ObservableProperty]
    private string _screenTimeProgressText = "";
    
    // Time Bank Properties
    [ObservableProperty]
    private int _timeBankScreenMinutes;
    
    [ObservableProperty]
    private int _timeBankGameMinutes;
    
    [ObservableProperty]
    private string _timeBankSummaryText = "";
    
    [ObservableProperty]
    private string _timeBankSpentTodayText = "";
    
    [ObservableProperty]
    private bool _hasTimeBankData;

    public DailyUsageData(
        double screenTime,
        double gameTime,
        double screenTimeLimit,
        double gameTimeLimit)
    {
        this.ScreenTime = screenTime;
        this.GameTime = gameTime;
        this.ScreenTimeLimit = screenTimeLimit;

        // Dividing by at least 1 keeps a zero limit from dividing by zero: 90 minutes against 120
        // gives 75, while 30 minutes against a limit of 0 gives 3000, which the next line caps at
        // 100.
        var screenTimeProgress = screenTime * 100 / Math.Max(screenTimeLimit, 1);
        this.ScreenTimeProgress = Math.Min(100, screenTimeProgress);
        UpdateScreenTimeProgressText(screenTime, screenTimeLimit);

        this.GameTimeLimit = gameTimeLimit;
        var gameTimeProgress = gameTime * 100 / Math.Max(gameTimeLimit, 1);
        this.GameTimeProgress = Math.Min(100, gameTimeProgress);
        UpdateGameTimeProgressText(gameTime, gameTimeLimit);
    }

    public void UpdateScreenUsageData(double screenTime)
    {
        ScreenTime = screenTime;

        // Uses the stored limit, so assigning ScreenTimeLimit directly does not refresh progress
        // or text until this method runs again.
        var screenTimeProgress = screenTime * 100 / Math.Max(ScreenTimeLimit, 1);
        ScreenTimeProgress = Math.Min(100, screenTimeProgress);
        UpdateScreenTimeProgressText(screenTime);
    }

    public void UpdateGameUsageData(double gameTime)
    {
        GameTime = gameTime;

        var gameTimeProgress = gameTime * 100 / Math.Max(GameTimeLimit, 1);
        GameTimeProgress = Math.Min(100, gameTimeProgress);
        UpdateGameTimeProgressText(gameTime);
    }

    private void UpdateScreenTimeProgressText(double screenTime, double screenTimeLimit)
    {
        var used = TimeSpan.FromMinutes(screenTime);
        var limit = TimeSpan.FromMinutes(screenTimeLimit);
        // The hh:mm format shows the hours component without days and drops seconds, so 1500
        // minutes prints as 01:00 and 90.5 minutes as 01:30.
        ScreenTimeProgressText = $"Screen Usage Time: {used:hh\\:mm} / {limit:hh\\:mm} ";
    }

    private void UpdateScreenTimeProgressText(double screenTime)
    {
        var used = TimeSpan.FromMinutes(screenTime);
        var limit = TimeSpan.FromMinutes(ScreenTimeLimit);
        ScreenTimeProgressText = $"Screen Usage Time: {used:hh\\:mm} / {limit:hh\\:mm} ";
    }


    private void UpdateGameTimeProgressText(double gameTime, double gameTimeLimit)
    {
        var used = TimeSpan.FromMinutes(gameTime);
        var limit = TimeSpan.FromMinutes(gameTimeLimit);
        GameTimeProgressText = $"Game Usage Time: {used:hh\\:mm} / {limit:hh\\:mm} ";
    }

    /// <summary>
    /// Same text as the two-argument version, but it reads the stored GameTimeLimit.
    /// </summary>
    private void UpdateGameTimeProgressText(double gameTime)
    {
        var used = TimeSpan.FromMinutes(gameTime);
        var limit = TimeSpan.FromMinutes(GameTimeLimit);
        GameTimeProgressText = $"Game Usage Time: {used:hh\\:mm} / {limit:hh\\:mm} ";
    }
}
