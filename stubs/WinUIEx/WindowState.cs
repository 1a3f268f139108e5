// Stand-in for WindowState from the WinUIEx package (not served here).
namespace WinUIEx;

/// <summary>
/// The states WindowEx.WindowState reads and sets.
/// </summary>
public enum WindowState
{
    Normal,
    Minimized,
    Maximized,
}
