/*
 * Exposes a shared CommonData value and an asynchronous InitAsync step.
 */
using AlriTra.Core.Contracts.Files;

namespace AlriTra.Tray.Services.Interfaces;

public interface ICommonDataService
{
    CommonData CommonData { get; }

    Task InitAsync();
}
