/*
 * Holds the production settings file name as one shared constant.
 */
namespace AlriTra.Core.Helpers
{
    public static class ConfigurationFileName
    {
        public const string fileName = "appsettings.Production.json";
    }
}
