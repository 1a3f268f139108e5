/*
 * Default launch handler, taken only while the navigation frame has no content: it checks the
 * current token, rotates it if invalid, and navigates to login if either step throws.
 */
using AlriTra.ViewModels;
using AlriTra.Contracts.Services;

using AlriTra.Core.Contracts.Services;

using Microsoft.UI.Xaml;

namespace AlriTra.Activation;

public class DefaultActivationHandler : ActivationHandler<LaunchActivatedEventArgs>
{
    private readonly INavigationService _navigationService;
    private readonly ITokenService _tokenService;

    public DefaultActivationHandler(INavigationService navigationService, ITokenService tokenService)
    {
        _navigationService = navigationService;
        _tokenService = tokenService;
    }

    protected override bool CanHandleInternal(LaunchActivatedEventArgs args)
    {
        // A null Frame also yields null here, so a missing frame counts as empty and the handler
        // accepts.
        return _navigationService.Frame?.Content == null;
    }

    protected override async Task HandleInternalAsync(LaunchActivatedEventArgs args)
    {
        try
        {
            // Ensure token is valid or rotate it
            if (!_tokenService.IsCurrentTokenValid())
            {
                await _tokenService.RotateAsync();
            }
            else
            {
                await Task.CompletedTask;
            }
        }
        catch
        {
            // Reached only when validation or rotation throws; the true flag clears navigation
            // history. On success nothing is navigated here.
            _navigationService.NavigateTo(typeof(LoginViewModel).FullName!, args.Arguments, true);
        }
    }
}
