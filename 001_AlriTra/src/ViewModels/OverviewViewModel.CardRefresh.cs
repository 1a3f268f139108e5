/*
 * Refreshes one child's family member card with today's screen and game minutes and their limits.
 * It looks up the card, then resolves the family id and the policy day context. It merges the
 * daily summary with separate per-type usage reads and loads today's limits from the settings
 * service. Approved extensions are added to loaded limits; otherwise a cached snapshot supplies
 * the limits. Failures are logged as warnings rather than thrown.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO;
using AlriTra.Core.Services.DTO.Auth;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.Views;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;
using SkiaSharp;
using Windows.ApplicationModel;

namespace AlriTra.ViewModels;

public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
	/// <summary>
	/// Does nothing when no card matches the id.
	/// </summary>
	private async Task RefreshFamilyMemberCardAsync(string childUserId)
	{
		try
		{
			var card = FamilyMemberCards.FirstOrDefault(c => c.UserId == childUserId);
			if (card == null)
			{
				return;
			}

			await SyncSessionsBeforeUsageReadAsync();
			var familyId = await ResolveUsageFamilyIdAsync(childUserId);
			var dayContext = await ResolvePolicyDayContextAsync(familyId);
			var todayStr = dayContext.TodayStr;

			// If the statistics read fails, the summary stays null, so minutes start at zero and
			// no extensions are added later.
			DailySummaryDTO dailySummary = null;
			try
			{
				dailySummary = await _usageServiceV2.GetDailyStatisticsAsync(childUserId, todayStr, familyId);
			}
			catch (Exception ex)
			{
				_logger.LogWarning(ex, "Failed to refresh daily statistics for {ChildUserId}", childUserId);
			}

			// Negative totals are clamped to zero.
			double screenMinutes = Math.Max(0d, dailySummary?.TotalScreenTime.TotalMinutes ?? 0d);
			double gameMinutes = Math.Max(0d, dailySummary?.TotalGameTime.TotalMinutes ?? 0d);
			double? screenLimit = null;
			double? gameLimit = null;
			bool limitsLoaded = false;

			var gameUsage = await GetTodayUsageResultAsync(childUserId, "GameTime", familyId);
			// The resolved value replaces the game minutes outright, so the summary figure above
			// only counts through this call.
			gameMinutes = ResolveTodayGameUsageMinutes(childUserId, dailySummary, gameUsage);

			var screenUsage = await GetTodayUsageMinutesSafelyAsync(childUserId, "ScreenTime", familyId);
			// Keeps the larger of the summary and direct read, e.g. summary 40 and read 55 gives
			// 55; a zero read leaves the summary figure.
			if (screenUsage > 0d)
			{
				screenMinutes = Math.Max(screenMinutes, screenUsage);
			}

			try
			{
				// Without a family id the limits load is skipped and limitsLoaded stays false.
				if (!string.IsNullOrWhiteSpace(familyId))
				{
					var limits = await _settingsServiceV2.GetUsageLimitsAsync(childUserId, familyId);
					if (limits?.UsageLimitByDay != null)
					{
						limitsLoaded = true;
						// Once limits load, a missing day entry or section gives a limit of 0
						// rather than null.
						screenLimit = 0d;
						gameLimit = 0d;
						string today = dayContext.DayOfWeekName;
						var todayLimit = limits.UsageLimitByDay.FirstOrDefault(d => d.Day.Equals(today, StringComparison.OrdinalIgnoreCase));
						if (todayLimit != null)
						{
							screenLimit = todayLimit.ScreenTime?.TimeLimitMinutes ?? 0;
							gameLimit = todayLimit.Game?.TimeLimitMinutes ?? 0;
						}
					}
				}
			}
			catch (Exception ex)
			{
				_logger.LogWarning(ex, "Failed to refresh usage limits for {ChildUserId}", childUserId);
			}

			// A 60-minute limit with 15 approved extension minutes becomes 75.
			if (dailySummary != null && limitsLoaded)
			{
				screenLimit += dailySummary.ApprovedExtensionScreenTimeMinutes;
				gameLimit += dailySummary.ApprovedExtensionGameTimeMinutes;
			}

			// Snapshot limits are used without extensions; with no snapshot both limits stay null.
			if (!limitsLoaded && _latestChildUsageSnapshotsByChild.TryGetValue(childUserId, out var snapshot))
			{
				screenLimit = snapshot.ScreenLimitMinutes;
				gameLimit = snapshot.GameLimitMinutes;
			}

			card.UpdateUsage(screenMinutes, screenLimit, gameMinutes, gameLimit, dayContext.TodayDate);
		}
		catch (Exception ex)
		{
			_logger.LogWarning(ex, "Failed to refresh family member card for {ChildUserId}", childUserId);
		}
	}
}
