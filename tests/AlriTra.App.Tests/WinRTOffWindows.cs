using System.Reflection;
using System.Runtime.CompilerServices;

namespace AlriTra.AppTests;

/// <summary>
/// Off Windows, the WinRT runtime's module object throws from its constructor (there is no COM),
/// and its finalizer then throws again on the finalizer thread, which ends the test host. The app
/// catches the failed WinUI lookups (DispatcherQueue.GetForCurrentThread); one module object that
/// is never finalized lets them fail there and nowhere else.
/// </summary>
internal static class WinRTOffWindows
{
    [ModuleInitializer]
    internal static void KeepTheModuleFromFinalizing()
    {
        if (OperatingSystem.IsWindows()) return;
        var moduleType = typeof(WinRT.IObjectReference).Assembly.GetType("WinRT.WinRTModule")!;
        var module = RuntimeHelpers.GetUninitializedObject(moduleType);
        GC.SuppressFinalize(module);
        moduleType.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, module);
    }
}
