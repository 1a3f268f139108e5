/*
 * Binds the generic text-file title set to the CustomGames file; all behaviour is inherited.
 */
using AlriTra.Core.Contracts.Files;
using AlriTra.Core.Contracts.Services.AppData;
using AlriTra.Data;

namespace AlriTra.Services.AppData
{
    public class CustomGameService : DynamicTXTFileService<CustomGames>, ICustomGameService
    {
        public CustomGameService()
        {
        }
    }
}
