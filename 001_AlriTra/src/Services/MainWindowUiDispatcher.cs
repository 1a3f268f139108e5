/*
 * Runs an action on the main window's UI thread: inline when already there or when no dispatcher
 * queue exists, otherwise queued.
 */
using System;
using AlriTra.Contracts.Services;

namespace AlriTra.Services;

public sealed class MainWindowUiDispatcher : IUiDispatcher
{
    public void Run(Action action)
    {
        var dispatcherQueue = App.MainWindow.DispatcherQueue;
        if (dispatcherQueue is null || dispatcherQueue.HasThreadAccess)
        {
            action();
            return;
        }

        dispatcherQueue.TryEnqueue(() => action());
    }
}
