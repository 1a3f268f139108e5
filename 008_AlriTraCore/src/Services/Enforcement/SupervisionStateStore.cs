using System.Text.Json;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Services.Enforcement;

/// <summary>
/// App-side writer of the child-writable supervision files in the shared state directory, read
/// by the service through <see cref="SupervisionStateMirrorStore"/>. Deactivating cannot end
/// supervision by itself: it leaves a request and a marker that the service's
/// <see cref="SupervisionDeactivationPromoter"/> has to pair before the watchdog stands down.
/// </summary>
public sealed class SupervisionStateStore(string? stateDirectory = null, ILoggerService? logger = null) : ISupervisionStateStore
{
    private readonly string _stateDirectory = stateDirectory ?? SharedStateDirectoryAcl.DefaultStateDirectory;
    private readonly ILoggerService? _logger = logger;

    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    private string StateFilePath => Path.Combine(_stateDirectory, SupervisionStateMirrorStore.StateFileName);
    private string DeactivationMarkerPath => Path.Combine(_stateDirectory, SupervisionStateMirrorStore.DeactivationMarkerFileName);
    private string DeactivationRequestPath => Path.Combine(_stateDirectory, SupervisionStateMirrorStore.DeactivationRequestFileName);

    /// <summary>
    /// Any readable state counts as active; read or parse failures count as inactive.
    /// </summary>
    public bool IsActive => GetState() is not null;

    public SupervisionState? GetState()
    {
        try
        {
            if (File.Exists(StateFilePath))
            {
                return JsonSerializer.Deserialize<SupervisionState>(File.ReadAllText(StateFilePath), JsonOptions);
            }
        }
        catch (Exception exception)
        {
            _logger?.LogInformation("Failed to read supervision state: {0}", exception.Message);
        }

        return null;
    }

    public void Activate(SupervisionState state)
    {
        ArgumentNullException.ThrowIfNull(state);

        Directory.CreateDirectory(_stateDirectory);
        // A request and marker left by an earlier deactivation are cleared first, so they cannot
        // be paired against the new state.
        SupervisionStateMirrorStore.TryDelete(DeactivationRequestPath);
        SupervisionStateMirrorStore.TryDelete(DeactivationMarkerPath);

        // This overwrites any existing state. Unlike Deactivate, write errors here propagate to
        // the caller.
        File.WriteAllText(StateFilePath, JsonSerializer.Serialize(state, JsonOptions));
    }

    /// <summary>
    /// Writes the request, then the marker (both with the same time stamp, so they pair within
    /// the promoter's tolerance), then deletes the state. The service promotes the pair only once
    /// the state file is gone.
    /// </summary>
    public void Deactivate()
    {
        try
        {
            Directory.CreateDirectory(_stateDirectory);
            var nowUtc = DateTime.UtcNow;

            var request = new SupervisionDeactivationRequest
            {
                RequestedAtUtc = nowUtc,
                WindowsUserName = Environment.UserName
            };
            File.WriteAllText(DeactivationRequestPath, JsonSerializer.Serialize(request, JsonOptions));

            var marker = new EnforcementDeactivationMarker { DeactivatedAtUtc = nowUtc };
            File.WriteAllText(DeactivationMarkerPath, JsonSerializer.Serialize(marker, JsonOptions));

            if (File.Exists(StateFilePath))
            {
                File.Delete(StateFilePath);
            }
        }
        catch (Exception exception)
        {
            _logger?.LogInformation("Failed to deactivate supervision state: {0}", exception.Message);
        }
    }
}
