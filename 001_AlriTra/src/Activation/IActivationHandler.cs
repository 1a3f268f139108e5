/*
 * Contract for activation handlers: test arguments with CanHandle, then process them.
 */
namespace AlriTra.Activation;

public interface IActivationHandler
{
    bool CanHandle(object args);

    Task HandleAsync(object args);
}
