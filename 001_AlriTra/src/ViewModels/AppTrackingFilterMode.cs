/*
 * App list filters: all apps, relevant ones, or games only.
 */
namespace AlriTra.ViewModels;

public enum AppTrackingFilterMode
{
    All,
    Relevant,
    GamesOnly
}
