/*
 * Supplies the local system clock's current time and date.
 */
using AlriTra.Contracts.Services;

namespace AlriTra.Services;

public class SystemDateTimeProvider : IDateTimeProvider
{
    public DateTime Now => DateTime.Now;
    public DateOnly Today => DateOnly.FromDateTime(DateTime.Now);
}
