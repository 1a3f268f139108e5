/*
 * Declares the view model's shared display culture and the private immutable records that carry
 * per-child usage data. Fetch results pair each value with a success flag, and a per-child
 * snapshot bundles screen and game usage with optional limits and a load version.
 */
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.WinUI;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO;
using AlriTra.Core.Services.DTO.Family;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage.OwningDay;
using Settings_UsageLimitsDTO = AlriTra.Core.Services.DTO.V2.Settings.UsageLimitsDTO;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Messages;
using AlriTra.Models;
using AlriTra.Views;
using Microsoft.UI.Dispatching;
using System.Net.Http;
using System.Text.Json;
using AlriTra.Core;
using Microsoft.Extensions.Logging;
using SkiaSharp;
using Microsoft.Extensions.DependencyInjection;
using AlriTra.Core.Services.DTO.Usage;
using Microsoft.UI.Xaml.Media.Animation;
using Windows.System;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Text;
using AlriTra.Helpers;

namespace AlriTra.ViewModels;

public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    /// <summary>
    /// GetCultureInfo returns a cached, read-only culture, so text formatted with it is the same
    /// whatever the machine's regional settings are.
    /// </summary>
    private static readonly System.Globalization.CultureInfo DisplayCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");

    private sealed record PolicyDayContext(string TodayStr, string DayOfWeekName, DateOnly TodayDate);
    /// <summary>
    /// The separate IsSuccess flag lets a successful call that produced no minutes (null) be told
    /// apart from a failed call.
    /// </summary>
    private sealed record TryUsageResult(double? Minutes, bool IsSuccess);
    private sealed record TryDailySummariesResult(List<DailySummaryDTO> Summaries, bool IsSuccess);
    /// <summary>
    /// Positional records give value equality, so two fetches with equal components compare equal.
    /// </summary>
    private sealed record ChildCardFetch(
        AlriTra.Core.Models.Family.FamilyMember Child,
        PolicyDayContext PolicyDay,
        DailySummaryDTO DailyStats,
        TryUsageResult TodayGameUsage,
        double TodayScreenUsageFallback,
        Settings_UsageLimitsDTO Limits);
    /// <summary>
    /// Limits are nullable, so "no limit" stays distinct from a limit of zero minutes.
    /// </summary>
    private sealed record ChildUsageSnapshot(
        string ChildUserId,
        double ScreenUsageMinutes,
        double? ScreenLimitMinutes,
        double GameUsageMinutes,
        double? GameLimitMinutes,
        int LoadVersion);
}
