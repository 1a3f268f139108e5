using System;
using System.Collections.Generic;

using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Latest non-empty schedule limit rules from the API (for local fallback when enforcement daily usage fails).
/// </summary>
public sealed record ScheduledInterruptionRulesSnapshot(
    IReadOnlyList<HouseRuleDTO> Rules,
    DateTime UpdatedAtUtc);
