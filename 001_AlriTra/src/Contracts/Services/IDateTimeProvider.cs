/*
 * Abstracts the current time and date so callers can substitute a clock.
 */
namespace AlriTra.Contracts.Services;

public interface IDateTimeProvider
{
    DateTime Now { get; }

    DateOnly Today { get; }
}
