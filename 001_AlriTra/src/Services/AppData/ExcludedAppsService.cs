/*
 * Binds the generic text-file title set to the ExcludedApps file; loading and saving are
 * inherited.
 */
using AlriTra.Core.Contracts.Files;
using AlriTra.Core.Contracts.Services.AppData;
using AlriTra.Data;

namespace AlriTra.Services.AppData
{
    public class ExcludedAppsService : DynamicTXTFileService<ExcludedApps>, IExcludedAppsService
    {
        public ExcludedAppsService()
        {
        }
    }
}
