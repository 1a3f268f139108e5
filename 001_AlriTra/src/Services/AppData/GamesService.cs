/*
 * Binds the generic text-file title set to the Games file, inheriting all load and save logic.
 */
using AlriTra.Core.Contracts.Files;
using AlriTra.Core.Contracts.Services.AppData;
using AlriTra.Data;

namespace AlriTra.Services.AppData
{
    public class GamesService : DynamicTXTFileService<Games>, IGamesService
    {
        public GamesService()
        {
        }
    }
}
