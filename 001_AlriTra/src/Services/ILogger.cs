/*
 * Logs information messages, and errors with an optional exception.
 */
namespace AlriTra.Services;

public interface ILogger
{
    void LogInformation(string message);
    void LogError(string message, Exception? ex = null);
}
