/*
 * Resolves a policy clock and a context key for a UTC instant.
 */
using AlriTra.Core.Helpers.Time;

namespace AlriTra.Core.Services;

public interface IFamilyPolicyClockResolver
{
    IPolicyClock Resolve(DateTime utcNow);

    string GetPolicyContextKey(DateTime utcNow);
}
