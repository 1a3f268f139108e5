/*
 * Fills usage totals and a seven-day chart for the current family member. It first reads the
 * stored screen and game totals into bindable properties. Next it syncs sessions, then asks the
 * usage service for the last seven days. Those days are mapped to weekday series and passed to the
 * inherited SetUsage. Users without a family role get nothing, and any exception ends the load
 * silently, keeping whatever was set before the failure.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Contracts.Services;
using AlriTra.Core.Services.DTO.Usage;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Helpers.LiveChart;
using AlriTra.Helpers.Usage;
using LiveChartsCore;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Painting.Effects;
using LiveChartsCore.SkiaSharpView.VisualElements;
using SkiaSharp;
using System.Threading.Tasks;

namespace AlriTra.ViewModels;

public partial class WeeklyUsageViewModel : ChartSeriesBaseModel
{
 private readonly ICurrentUserService _currentUserService;
 private readonly ISessionSyncService _sessionSyncService;
 private readonly IUsageServiceV2 _usageServiceV2;
 private readonly IUsageStorageService _usageStorageService;

 [ObservableProperty] private double screenUsage;
 [ObservableProperty] private double gameUsage;

 public WeeklyUsageViewModel(
 ICurrentUserService currentUserService,
 ISessionSyncService sessionSyncService,
 IUsageServiceV2 usageServiceV2,
 IUsageStorageService usageStorageService)
 {
 _currentUserService = currentUserService;
 _sessionSyncService = sessionSyncService;
 _usageServiceV2 = usageServiceV2;
 _usageStorageService = usageStorageService;
 }

 public async Task LoadStatistics()
 {
 // Without a family role there is no member to load, so properties and chart keep their previous
 // values.
 if (!_currentUserService.HasFamilyRole()) return;

 try
 {
 var childUserId = _currentUserService.GetFamilyMemberUserId();
 var familyId = _currentUserService.GetFamilyId();

 var screenTimeInfo = _usageStorageService.LoadChildScreenTimeUsageInfo(childUserId);
 ScreenUsage = UsageHelper.ConvertMinutesToDouble(screenTimeInfo);

 var gameTimeInfo = _usageStorageService.LoadChildGameUsageInfo(childUserId);
 GameUsage = UsageHelper.ConvertMinutesToDouble(gameTimeInfo);

 // The sync runs after the stored totals are read but before the remote query, so that query can
 // reflect the synced sessions.
 await SyncSessionsBeforeUsageReadAsync();

 var usageStats = await _usageServiceV2.GetLast7DaysStatisticsAsync(childUserId, familyId);
 if (usageStats is not null && usageStats.Count >0)
 {
 // Each day's TimeSpan totals become minutes (game first, then screen) and its date a yyyy-MM-dd
 // string. Rows are ordered by parsing that string back to a date.
 var mapped = usageStats.Select(ds => new UsageDTO(
 ds.TotalGameTime.TotalMinutes,
 ds.TotalScreenTime.TotalMinutes,
 ds.Date.ToString("yyyy-MM-dd"))).OrderBy(u => DateTime.Parse(u.Date)).ToList();
 var mappedData = MapUsage.MapUsageToWeekDays(mapped);
 var labels = mappedData.weekDays;
 var gameTimeData = mappedData.gameTime;
 var screenTimeData = mappedData.screenTime;

 SetUsage(labels, screenTimeData, gameTimeData);
 }
 else
 {
 // A null or empty result still maps an empty list and calls SetUsage, so the chart is rebuilt
 // rather than left untouched.
 var gameUsage = MapUsage.MapUsageToWeekDays(new List<UsageDTO>());
 var labels = gameUsage.weekDays;
 var gameTimeData = gameUsage.gameTime;
 var screenTimeData = gameUsage.screenTime;

 SetUsage(labels, screenTimeData, gameTimeData);
 }

 OnPropertyChanged(nameof(ScreenUsage));
 OnPropertyChanged(nameof(GameUsage));
 }
 catch (AlriTra.Core.Exceptions.UnauthorizedException)
 {
 }
 catch (AlriTra.Core.Exceptions.RequestException)
 {
 }
 catch (Exception)
 {
 }
 }

 /// <summary>
 /// Catches every exception, so a failed sync never prevents the weekly data from loading.
 /// </summary>
 private async Task SyncSessionsBeforeUsageReadAsync()
 {
  try
  {
   // Best-effort: sync sessions before computing weekly stats.
   await _sessionSyncService.SyncSessions();
  }
  catch
  {
   // Ignore. We still want weekly usage to render from whatever is locally available.
  }
 }
}
