using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace AlriTra.Models
{
    // One daily allowed window; values are minutes since midnight. A window
    // whose end is at or before its start crosses midnight (e.g. 22:00-03:30).
    public partial class AllowedHourWindow : ObservableObject
    {
        public AllowedHourWindow()
        {
        }

        public AllowedHourWindow(int startMinutes, int endMinutes)
        {
            // Out-of-range input is clamped to 0..1439 rather than rejected.
            _startMinutes = Clamp(startMinutes);
            _endMinutes = Clamp(endMinutes);
        }

        public const int SnapMinutes = 30;
        public const int MinimumMinutes = 30;

        public const int MinutesPerDay = 24 * 60;
        /// <summary>
        /// 23:59 is the latest value; 24:00 cannot be stored.
        /// </summary>
        public const int EndOfDayMinutes = MinutesPerDay - 1;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Label))]
        [NotifyPropertyChangedFor(nameof(CrossesMidnight))]
        private int _startMinutes;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Label))]
        [NotifyPropertyChangedFor(nameof(CrossesMidnight))]
        private int _endMinutes = EndOfDayMinutes;

        /// <summary>
        /// Equal start and end count as crossing, so 09:00-09:00 means the whole day minus nothing
        /// rather than an empty window.
        /// </summary>
        public bool CrossesMidnight => EndMinutes <= StartMinutes;

        public string Label => $"{Format(StartMinutes)}–{Format(EndMinutes)}";

        public string StartText => Format(StartMinutes);

        public string EndText => Format(EndMinutes);

        public static int Clamp(int minutes) => Math.Clamp(minutes, 0, EndOfDayMinutes);

        public static int Snap(int minutes)
        {
            // Values from 1425 onward round to 23:59 instead of 24:00, which Clamp would not
            // allow.
            if (minutes >= MinutesPerDay - (SnapMinutes / 2))
            {
                return EndOfDayMinutes;
            }

            // Rounds to the nearest 30 minutes, e.g. 100 becomes 90 and 105 becomes 120; midpoint
            // ties use banker's rounding.
            return Math.Clamp((int)(Math.Round(minutes / (double)SnapMinutes) * SnapMinutes), 0, EndOfDayMinutes);
        }

        public static string Format(int minutes)
        {
            var clamped = Clamp(minutes);
            return $"{clamped / 60:D2}:{clamped % 60:D2}";
        }

        // Inverse of Format. Null for anything that isn't a time string.
        public static int? TryParse(string? value)
        {
            if (string.IsNullOrWhiteSpace(value) || !TimeOnly.TryParse(value, out var hm))
            {
                return null;
            }

            // Seconds are dropped, so "10:15:59" becomes 615.
            return Clamp((hm.Hour * 60) + hm.Minute);
        }

        // The window as one or two [start, end) pairs on the 24-hour clock, so
        // midnight-crossing schedules split in two.
        public IReadOnlyList<(int startMinutes, int endMinutes)> ToSegments()
        {
            if (!CrossesMidnight)
            {
                return [(StartMinutes, EndMinutes)];
            }

            // The first segment ends at 1440 even though stored values stop at 1439, so it covers
            // through midnight.
            return [(StartMinutes, MinutesPerDay), (0, EndMinutes)];
        }

        public AllowedHourWindow Clone() => new(StartMinutes, EndMinutes);
    }
}
