/*
 * Maps a string page key to its page type.
 */
namespace AlriTra.Contracts.Services;

public interface IPageService
{
    Type GetPageType(string key);
}
