/*
 * Single-method contract to run an action through a UI dispatcher.
 */
namespace AlriTra.Contracts.Services;

public interface IUiDispatcher
{
    void Run(Action action);
}
