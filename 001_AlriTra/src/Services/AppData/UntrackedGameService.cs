/*
 * Binds the generic text-file title set to the UntrackedGames file; every operation is inherited
 * unchanged.
 */
using AlriTra.Core.Contracts.Files;
using AlriTra.Core.Contracts.Services.AppData;
using AlriTra.Data;

namespace AlriTra.Services.AppData
{
    public class UntrackedGameService : DynamicTXTFileService<UntrackedGames>, IUntrackedGameService
    {
        public UntrackedGameService()
        {
        }
    }
}
