// Stand-in for WindowManager from the WinUIEx package (not served here), with only the member
// 001_AlriTra uses.
namespace WinUIEx;

public static class WindowManager
{
    /// <summary>
    /// Where window placement is kept between runs. The app sets it at start-up and its main window
    /// reads and writes its own keys; null until set.
    /// </summary>
    public static IDictionary<string, object>? PersistenceStorage { get; set; }
}
