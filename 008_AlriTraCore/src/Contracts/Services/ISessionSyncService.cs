/*
 * Contract that collects sessions, starts and stops syncing, and syncs on demand, with an option
 * to force deferred retries.
 */
using AlriTra.Core.Contracts.Session;

namespace AlriTra.Core.Contracts.Services;

public interface ISessionSyncService
{
    void AddSession(Contracts.Session.Session session);
    void Start();
    void Stop();
    Task SyncSessions();
    Task SyncSessions(bool forceDeferredRetries);
}
