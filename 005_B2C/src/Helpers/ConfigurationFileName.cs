/*
 * Holds the configuration file name as a compile-time constant string.
 */
namespace B2C.Helpers;

public static class ConfigurationFileName
{
    public const string fileName = "B2C.json";
}
