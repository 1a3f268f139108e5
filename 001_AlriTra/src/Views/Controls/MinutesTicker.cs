using System;
using AlriTra.Helpers;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views.Controls;

/// Gives a TextBlock's minutes value a visible moment of life.
/// A value above what the ticker is already showing counts up from the
/// shown value in CountMs, sampled by a 16 ms timer, and pops the text
/// when it lands; a fresh increase that interrupts a count continues from
/// the value currently shown, so a number never steps backwards; when the
/// text is unloaded during a count it jumps straight to the target; a
/// decrease, an equal value, or disabled motion show the value outright.
public static class MinutesTicker
{
    public const int CountMs = 520;

    /// Default that marks the attached value as not yet set.
    private const int Unset = int.MinValue;

    /// <summary>
    /// Only TextBlocks react; on other elements the value is stored and ignored.
    /// </summary>
    public static readonly DependencyProperty MinutesProperty =
        DependencyProperty.RegisterAttached("Minutes", typeof(int), typeof(MinutesTicker),
            new PropertyMetadata(Unset, OnMinutesChanged));

    private static readonly DependencyProperty StateProperty =
        DependencyProperty.RegisterAttached("State", typeof(TickerState), typeof(MinutesTicker),
            new PropertyMetadata(null));

    public static int GetMinutes(DependencyObject obj) => (int)obj.GetValue(MinutesProperty);

    public static void SetMinutes(DependencyObject obj, int value) => obj.SetValue(MinutesProperty, value);

    private static void OnMinutesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        // The Unset default means nothing has been set yet, so it is never shown.
        if (obj is not TextBlock text || args.NewValue is not int minutes || minutes == Unset)
        {
            return;
        }

        var state = StateOf(text);
        // The count only runs when an earlier value is already on screen, so the first value
        // appears outright.
        if (state.Shown is { } from && minutes > from && QuestMotion.AnimationsEnabled && QuestMotionGate.IsArmedAround(text))
        {
            // Starting from the shown value, not the old target, keeps an interrupted count from
            // stepping backwards.
            state.From = from;
            state.To = minutes;
            state.Clock.Restart();
            // One timer per TextBlock, created on first count and reused after.
            state.Timer ??= CreateTimer(text, state);
            state.Timer.Start();
            return;
        }

        Stop(state);
        Show(text, state, minutes);
    }

    private static TickerState StateOf(TextBlock text)
    {
        if (text.GetValue(StateProperty) is TickerState state)
        {
            return state;
        }

        state = new TickerState();
        text.SetValue(StateProperty, state);
        // Subscribed once, when the state is first created, so the handler is never added twice.
        text.Unloaded += OnUnloaded;
        return state;
    }

    private static DispatcherQueueTimer CreateTimer(TextBlock text, TickerState state)
    {
        var timer = text.DispatcherQueue.CreateTimer();
        timer.Interval = TimeSpan.FromMilliseconds(16);
        timer.Tick += (_, _) =>
        {
            // Elapsed over CountMs: 260 ms in gives 0.5; the timer keeps ticking until it reaches
            // 1.
            var fraction = state.Clock.Elapsed.TotalMilliseconds / CountMs;
            Show(text, state, CountUp.ValueAt(state.From, state.To, fraction));
            if (fraction < 1)
            {
                return;
            }

            // Lands on the final value before stopping, then pops the text once.
            Stop(state);
            QuestMotion.Pop(text);
        };
        return timer;
    }

    private static void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (sender is TextBlock text
            && text.GetValue(StateProperty) is TickerState state
            && state.Timer is { IsRunning: true })
        {
            Stop(state);
            // An unloaded text skips the rest of the count and shows the target.
            Show(text, state, state.To);
        }
    }

    private static void Stop(TickerState state) => state.Timer?.Stop();

    private static void Show(TextBlock text, TickerState state, int minutes)
    {
        state.Shown = minutes;
        var formatted = QuestFormat.Duration(minutes);
        // Only assigns when the formatted text differs, avoiding redundant text updates on each
        // tick.
        if (text.Text != formatted)
        {
            text.Text = formatted;
        }
    }

    private sealed class TickerState
    {
        public int? Shown;
        public int From;
        public int To;
        public readonly System.Diagnostics.Stopwatch Clock = new();
        public DispatcherQueueTimer? Timer;
    }
}
