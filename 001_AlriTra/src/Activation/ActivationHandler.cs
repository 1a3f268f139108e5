/*
 * Base for activation handlers bound to one argument class: CanHandle filters by runtime type,
 * then HandleAsync casts and delegates to the subclass.
 */
namespace AlriTra.Activation;

public abstract class ActivationHandler<T> : IActivationHandler
where T : class
{
    protected abstract Task HandleInternalAsync(T args);
    protected virtual bool CanHandleInternal(T args) => true;

    public bool CanHandle(object args)
    {
        return args is T && CanHandleInternal((args as T)!);
    }

    public async Task HandleAsync(object args)
    {
        await HandleInternalAsync((args as T)!);
    }
}
