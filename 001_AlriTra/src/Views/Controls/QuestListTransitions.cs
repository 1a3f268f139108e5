/*
 * Decides which quest list transitions animate and runs them. ShouldAnimateCore filters by the
 * Armed and AnimateAdds flags. StartTransitions starts each transition and queues RunAsync on the
 * element's dispatcher, giving removals a staggered delay. RunAsync plays a glide, seal or leave
 * and completes the progress in a finally block. ArmAfter and Disarm switch Armed on every
 * provider and motion gate in a resource dictionary. They share a per-dictionary generation
 * counter, so only the most recent ArmAfter call can still arm them.
 */
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;

namespace AlriTra.Views.Controls;

// Transitions for the quest lists. Armed stays off for the initial data load;
// pages arm it after their first load, then vary AnimateAdds per action.
public sealed class QuestListTransitions : ItemCollectionTransitionProvider
{
    public bool Armed { get; set; }

    public bool AnimateAdds { get; set; } = true;

    protected override bool ShouldAnimateCore(ItemCollectionTransition transition)
    {
        // While disarmed, or with animations disabled globally, no transition animates.
        if (!Armed || !QuestMotion.AnimationsEnabled) return false;
        var t = transition.Triggers;
        // Collection resets never animate, and neither does a transition whose only trigger is
        // layout; layout combined with other triggers passes this check.
        if (t.HasFlag(ItemCollectionTransitionTriggers.CollectionChangeReset)) return false;
        if (t == ItemCollectionTransitionTriggers.LayoutTransition) return false;
        // Moves and removes animate once the checks above pass, while adds also need AnimateAdds.
        return transition.Operation != ItemCollectionTransitionOperation.Add || AnimateAdds;
    }

    protected override void StartTransitions(IList<ItemCollectionTransition> transitions)
    {
        // Removed items are staggered top to bottom, then left to right.
        var ordered = transitions
            .Where(t => t.Operation == ItemCollectionTransitionOperation.Remove)
            .OrderBy(t => t.OldBounds.Y).ThenBy(t => t.OldBounds.X)
            .ToList();

        foreach (var transition in transitions)
        {
            var progress = transition.Start();
            var element = progress.Element;
            if (element is null) { progress.Complete(); continue; }
            // IndexOf returns -1 for any transition that is not a removal, and Max clamps it to 0,
            // so only removals are delayed; the third removal in reading order waits 2 × 80 = 160
            // ms.
            var delay = TimeSpan.FromMilliseconds(Math.Max(0, ordered.IndexOf(transition)) * 80);
            // If the dispatcher queue refuses the work, the transition is completed at once rather
            // than left pending.
            if (!element.DispatcherQueue.TryEnqueue(() => RunAsync(transition, progress, element, delay)))
                progress.Complete();
        }
    }

    private static async Task RunAsync(ItemCollectionTransition transition,
        ItemCollectionTransitionProgress progress, UIElement element, TimeSpan delay)
    {
        try
        {
            switch (transition.Operation)
            {
                case ItemCollectionTransitionOperation.Move:
                    {
                        // Glide the tile from its old position into its new slot.
                        var start = new System.Numerics.Vector2(
                            (float)(transition.OldBounds.X - transition.NewBounds.X),
                            (float)(transition.OldBounds.Y - transition.NewBounds.Y));
                        await QuestMotion.GlideFromAsync(element, start, 320);
                        break;
                    }
                case ItemCollectionTransitionOperation.Add:
                    {
                        var bounds = transition.NewBounds;
                        await QuestMotion.SealAsync(element, 320,
                            new Windows.Foundation.Size(bounds.Width, bounds.Height));
                        break;
                    }
                case ItemCollectionTransitionOperation.Remove:
                    // A tile with its own exit plays it; any other element gets the generic leave.
                    element.IsHitTestVisible = false;
                    if (element is IQuestListExit exit)
                        await exit.PlayExitAsync(delay);
                    else
                        await QuestMotion.LeaveAsync(element, 160,
                            System.Numerics.Vector2.Zero, delay);
                    break;
            }
        }
        finally
        {
            // Runs even if an animation throws, so the transition is always completed and the
            // element's hit testing, exit state and visual are reset.
            progress.Complete();
            element.IsHitTestVisible = true;
            (element as IQuestListExit)?.ResetExit();
            QuestMotion.ResetVisual(element);
        }
    }

    /// <summary>
    /// A class rather than an int, so ArmAfter's queued lambda and later calls read and write the
    /// same counter.
    /// </summary>
    private sealed class Generation { public int Value; }

    // One counter per resource dictionary.
    private static readonly ConditionalWeakTable<ResourceDictionary, Generation> Generations = [];

    // Arms the providers and gates in the resources once the first load has finished,
    // unless the page has been unloaded or re-armed or disarmed in the meantime.
    internal static async void ArmAfter(ResourceDictionary resources, Task firstLoad, FrameworkElement page)
    {
        // Each call bumps the counter and keeps its own value, so a later ArmAfter or Disarm makes
        // this call's pending arm a no-op.
        var generation = Generations.GetOrCreateValue(resources);
        var mine = ++generation.Value;
        var providers = resources.Values.OfType<QuestListTransitions>().ToList();
        var gates = resources.Values.OfType<QuestMotionGate>().ToList();
        foreach (var provider in providers) provider.Armed = false;
        foreach (var gate in gates) gate.Armed = false;
        // A failed first load is swallowed and arming proceeds anyway; a null task skips the wait.
        try { if (firstLoad is not null) await firstLoad; } catch { }
        page.DispatcherQueue.TryEnqueue(
            Microsoft.UI.Dispatching.DispatcherQueuePriority.Low,
            () =>
            {
                // Arms only if the page is still loaded and no newer ArmAfter or Disarm has bumped
                // the counter.
                if (!page.IsLoaded || generation.Value != mine) return;
                foreach (var provider in providers) provider.Armed = true;
                foreach (var gate in gates) gate.Armed = true;
            });
    }

    internal static void Disarm(ResourceDictionary resources)
    {
        // Bumping the generation cancels any ArmAfter still waiting; a dictionary with no entry
        // has never been armed, so it has nothing pending.
        if (Generations.TryGetValue(resources, out var generation))
            generation.Value++;
        foreach (var provider in resources.Values.OfType<QuestListTransitions>())
            provider.Armed = false;
        foreach (var gate in resources.Values.OfType<QuestMotionGate>())
            gate.Armed = false;
    }
}
