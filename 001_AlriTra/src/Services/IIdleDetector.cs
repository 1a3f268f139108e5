/*
 * Reports how long the user has been idle, as a TimeSpan.
 */
namespace AlriTra.Services;

public interface IIdleDetector
{
    TimeSpan GetIdleDuration();
}
