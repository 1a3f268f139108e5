/*
 * Handles a launch whose extended activation kind is an app notification by queueing a message
 * dialog on the main window's dispatcher.
 */
using AlriTra.Contracts.Services;

using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Windows.AppLifecycle;

using WinUIEx;

namespace AlriTra.Activation;

public class AppNotificationActivationHandler : ActivationHandler<LaunchActivatedEventArgs>
{
    private readonly INavigationService _navigationService;
    private readonly IAppNotificationService _notificationService;

    public AppNotificationActivationHandler(
        INavigationService navigationService,
        IAppNotificationService notificationService)
    {
        _navigationService = navigationService;
        _notificationService = notificationService;
    }

    protected override bool CanHandleInternal(LaunchActivatedEventArgs args)
    {
        // The typed launch args are ignored; the decision comes from the current app instance's
        // activation args, and a null result means the handler declines.
        var activationArgs = AppInstance.GetCurrent().GetActivatedEventArgs();
        if (activationArgs is null)
            return false;

        return activationArgs.Kind == ExtendedActivationKind.AppNotification;
    }

    protected override async Task HandleInternalAsync(LaunchActivatedEventArgs args)
    {
        // The low-priority enqueue returns at once, so the dialog appears later and this handler
        // does not wait for it.
        App.MainWindow.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
        {

            App.MainWindow.ShowMessageDialogAsync("AlriTra is running.", "Awesome this user profile is enabled to ");

        });


        await  Task.CompletedTask;
    }
}
