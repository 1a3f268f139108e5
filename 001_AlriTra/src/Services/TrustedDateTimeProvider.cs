/*
 * Adapts ITrustedTimeProvider to IDateTimeProvider: Now and Today return its LocalNow and
 * LocalToday.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
namespace AlriTra.Services;

public sealed class TrustedDateTimeProvider : IDateTimeProvider
{
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    public TrustedDateTimeProvider(ITrustedTimeProvider trustedTimeProvider) => _trustedTimeProvider = trustedTimeProvider;

    public DateTime Now => _trustedTimeProvider.LocalNow;

    public DateOnly Today => _trustedTimeProvider.LocalToday;
}
