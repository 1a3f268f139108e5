namespace AlriTra.Core.Contracts.Services.AppData;

/// <summary>
/// The members of IDynamicTXTFileService that core calls, without its ITXT marker type: the markers
/// (Games, CustomGames, UntrackedGames, ExcludedApps) belong to the app, which implements these
/// lists on DynamicTXTFileService.
/// </summary>
public interface ITitleListService
{
    bool Contains(string title);
    void Add(string title);
    void Remove(string title);
    void AddRange(IEnumerable<string> titles);
    void RemoveRange(IEnumerable<string> titles);
    IEnumerable<string> Get();
}

/// <summary>Titles known to be games.</summary>
public interface IGamesService : ITitleListService
{
}

/// <summary>Titles the user marked as games.</summary>
public interface ICustomGameService : ITitleListService
{
}

/// <summary>Games the user chose not to track.</summary>
public interface IUntrackedGameService : ITitleListService
{
}

/// <summary>Apps never counted as games.</summary>
public interface IExcludedAppsService : ITitleListService
{
}
