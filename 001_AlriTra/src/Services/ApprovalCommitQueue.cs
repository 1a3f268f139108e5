/*
 * Holds each enqueued batch of quest decisions on a one-shot timer and sends it to the chore
 * rewards service when the timer fires, unless TryUndo or FlushAsync claims it first. All three
 * paths remove the batch from _waiting under _gate, and only the one whose removal succeeds acts,
 * so a batch is sent or undone at most once. While a send runs, its chore ids sit in
 * _sendingChoreIds. Each id leaves as its decision finishes, before the result is published on the
 * UI dispatcher as a ChoreActionedMessage, the Committed event and, for unhandled failures, a
 * notification.
 */
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Messages;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace AlriTra.Services;

/// <summary>
/// The service side of the approval undo: approve/deny wait out the undo window
/// before they are sent, without the UI owning that wait.
///
/// Every surface enqueues into this one queue, so IsQueued reflects decisions made
/// anywhere. When the window elapses without an undo, the decision is committed;
/// anything still waiting is sent when the host stops.
/// </summary>
public sealed class ApprovalCommitQueue : IApprovalCommitQueue, IHostedService
{
  public static readonly TimeSpan DefaultUndoWindow = TimeSpan.FromSeconds(10);

  /// <summary>
  /// Handle returned to callers; it carries the copied decisions and the timer that measures their
  /// undo window.
  /// </summary>
  private sealed class Batch : IQuestDecisionHandle
  {
    public Batch(ApprovalCommitQueue owner, IReadOnlyList<QuestDecision> decisions)
    {
      Owner = owner;
      Decisions = decisions;
    }

    public ApprovalCommitQueue Owner { get; }

    public IReadOnlyList<QuestDecision> Decisions { get; }

    public ITimer? Timer { get; set; }

    public bool TryUndo() => Owner.TryUndo(this);
  }

  private readonly IChoreRewardsService _choreRewardsService;
  private readonly TimeProvider _timeProvider;
  private readonly IUiDispatcher _uiDispatcher;
  private readonly IAppNotificationService? _appNotificationService;
  private readonly IMessenger _messenger;
  private readonly object _gate = new();
  private readonly List<Batch> _waiting = [];
  /// <summary>
  /// Ids whose decisions are being sent; they keep IsQueued true between a batch leaving _waiting
  /// and its result being published.
  /// </summary>
  private readonly HashSet<string> _sendingChoreIds = new(StringComparer.Ordinal);
  /// <summary>
  /// Send tasks still running, so FlushAsync can also wait for sends that elapsed timers started.
  /// </summary>
  private readonly List<Task> _sends = [];

  public ApprovalCommitQueue(
    IChoreRewardsService choreRewardsService,
    TimeProvider timeProvider,
    IUiDispatcher uiDispatcher,
    IAppNotificationService? appNotificationService = null,
    IMessenger? messenger = null,
    TimeSpan? undoWindow = null)
  {
    _choreRewardsService = choreRewardsService;
    _timeProvider = timeProvider;
    _uiDispatcher = uiDispatcher;
    _appNotificationService = appNotificationService;
    _messenger = messenger ?? WeakReferenceMessenger.Default;
    UndoWindow = undoWindow ?? DefaultUndoWindow;
  }

  public TimeSpan UndoWindow { get; }

  public event EventHandler<QuestDecisionCommittedEventArgs>? Committed;

  public IQuestDecisionHandle Enqueue(IReadOnlyList<QuestDecision> decisions)
  {
    ArgumentNullException.ThrowIfNull(decisions);
    if (decisions.Count == 0)
    {
      throw new ArgumentException("At least one decision is required.", nameof(decisions));
    }

    // The decisions are copied, so later changes to the caller's list do not change what is sent.
    Batch batch = new(this, decisions.ToList());

    lock (_gate)
    {
      _waiting.Add(batch);
      // Created under the lock after the batch is in _waiting. A callback that fires at once
      // blocks on _gate and then finds the batch, and Timer is already set before any path that
      // disposes it can read it.
      batch.Timer = _timeProvider.CreateTimer(
        static state => ((Batch)state!).Owner.OnUndoWindowElapsed((Batch)state),
        batch,
        UndoWindow,
        Timeout.InfiniteTimeSpan);
    }

    return batch;
  }

  public bool IsQueued(string choreId)
  {
    lock (_gate)
    {
      return _sendingChoreIds.Contains(choreId) ||
        _waiting.Any(b => b.Decisions.Any(d => d.ChoreId == choreId));
    }
  }

  /// <summary>
  /// Send everything still waiting, and wait for it. Stopping must not discard work
  /// the owner already acted on.
  /// </summary>
  public async Task FlushAsync()
  {
    List<Batch> toSend;
    lock (_gate)
    {
      // Clearing and marking happen under one lock, so IsQueued never sees a chore as neither
      // waiting nor sending.
      toSend = _waiting.ToList();
      _waiting.Clear();
      foreach (Batch batch in toSend)
      {
        MarkSendingLocked(batch);
      }
    }

    foreach (Batch batch in toSend)
    {
      // A timer that fires anyway finds the batch gone from _waiting and returns.
      batch.Timer?.Dispose();
      StartSend(batch);
    }

    Task[] inFlight;
    lock (_gate)
    {
      inFlight = _sends.ToArray();
    }

    // This also waits for sends that elapsed timers started earlier.
    await Task.WhenAll(inFlight).ConfigureAwait(false);
  }

  public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

  /// <summary>
  /// Cancellation only stops the wait; the flush and any sends already started keep running.
  /// </summary>
  public Task StopAsync(CancellationToken cancellationToken)
    => Task.Run(FlushAsync).WaitAsync(cancellationToken);

  private void OnUndoWindowElapsed(Batch batch)
  {
    lock (_gate)
    {
      // The batch was already taken by TryUndo or FlushAsync.
      if (!_waiting.Remove(batch))
      {
        return;
      }

      MarkSendingLocked(batch);
    }

    batch.Timer?.Dispose();
    StartSend(batch);
  }

  /// <summary>
  /// Only possible while still waiting: once sent, an undo that reached us late
  /// returns false rather than pretending to reverse it.
  /// </summary>
  private bool TryUndo(Batch batch)
  {
    lock (_gate)
    {
      if (!_waiting.Remove(batch))
      {
        return false;
      }
    }

    batch.Timer?.Dispose();
    return true;
  }

  private void MarkSendingLocked(Batch batch)
  {
    foreach (QuestDecision decision in batch.Decisions)
    {
      _sendingChoreIds.Add(decision.ChoreId);
    }
  }

  private void StartSend(Batch batch)
  {
    // SendAsync may finish synchronously, in which case its task is not kept; each start prunes
    // completed tasks, so the list holds only running sends.
    Task task = SendAsync(batch.Decisions);

    lock (_gate)
    {
      _sends.RemoveAll(t => t.IsCompleted);
      if (!task.IsCompleted)
      {
        _sends.Add(task);
      }
    }
  }

  private async Task SendAsync(IReadOnlyList<QuestDecision> decisions)
  {
    // Decisions are sent one after another, and a failure is captured per decision, so the rest of
    // the batch is still sent.
    foreach (QuestDecision decision in decisions)
    {
      Exception? error = null;
      bool queuedOffline = false;
      try
      {
        if (decision.IsApproved)
        {
          // A blank or whitespace-only note sends no DTO; any other note is trimmed.
          ApproveChoreRewardRequestDTO? dto = string.IsNullOrWhiteSpace(decision.Note)
            ? null
            : new ApproveChoreRewardRequestDTO { Feedback = decision.Note!.Trim() };
          await _choreRewardsService.ApproveAsync(decision.ChildUserId, decision.ChoreId, decision.FamilyId, dto).ConfigureAwait(false);
        }
        else
        {
          RejectChoreRewardRequestDTO? dto = string.IsNullOrWhiteSpace(decision.Note)
            ? null
            : new RejectChoreRewardRequestDTO { Reason = decision.Note!.Trim() };
          await _choreRewardsService.RejectAsync(decision.ChildUserId, decision.ChoreId, decision.FamilyId, dto).ConfigureAwait(false);
        }
      }
      catch (OfflineRequestQueuedException)
      {
        queuedOffline = true;
      }
      catch (Exception exception)
      {
        error = exception;
      }
      finally
      {
        lock (_gate)
        {
          // Removed before publishing, so IsQueued is already false for this chore when Committed
          // handlers run.
          _sendingChoreIds.Remove(decision.ChoreId);
        }
      }

      QuestDecisionCommittedEventArgs args = new(decision, error, queuedOffline);
      _uiDispatcher.Run(() => Publish(args));
    }
  }

  private void Publish(QuestDecisionCommittedEventArgs args)
  {
    if (args.Succeeded)
    {
      _messenger.Send(new ChoreActionedMessage(
        args.Decision.ChoreId,
        args.Decision.ChildUserId,
        args.Decision.IsApproved));
    }

    // Handlers run after the ChoreActionedMessage; the failure toast below appears only if Handled
    // still reads false after they return.
    Committed?.Invoke(this, args);

    if (!args.Succeeded && !args.Handled)
    {
      string verb = args.Decision.IsApproved ? "approve" : "deny";
      _appNotificationService?.ShowCustomNotification(
        $"Could not {verb} \"{args.Decision.Title}\". Try again.");
    }
  }
}
