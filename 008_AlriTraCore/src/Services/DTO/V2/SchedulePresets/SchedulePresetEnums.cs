/*
 * Enums for preset kind, apply target, and the source of a weekly slot.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.Core.Services.DTO.V2.SchedulePresets;

public enum SchedulePresetKind
{
    Daily,
    Weekly,
}

public enum SchedulePresetApplyTarget
{
    Family,
    Child,
    AllChildren,
}

public enum WeeklySchedulePresetSlotSource
{
    Custom,
    DailyPreset,
}
