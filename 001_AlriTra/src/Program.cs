using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace AlriTra;
public static class Program
{
    // Using the generated Main method allows the application to be packaged as MSIX without a MSIX package project
    // For standard WinUI3 projects, Do NOT use the generated Main method. Instead, remove its default XAML and create a Program.cs class
    // This Program.cs class should NOT use the generated Main
    // Instead, it should use the standard Application.Start and the DispatcherQueueSynchronizationContext as done below
    // Source: https://github.com/microsoft/microsoft-ui-xaml/issues/7382
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", "3.0.0.2409")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.STAThreadAttribute]
    static void Main(string[] args)
    {
        // This must run before any WinRT object is created.
        WinRT.ComWrappersSupport.InitializeComWrappers();
        global::Microsoft.UI.Xaml.Application.Start((p) => {
            // Installs a context so that awaited continuations resume on the UI thread's
            // dispatcher queue.
            var context = new global::Microsoft.UI.Dispatching.DispatcherQueueSynchronizationContext(
                global::Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread());
            global::System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            // The App is created inside the start callback, so it lives on the UI thread with the
            // context already set.
            new global::AlriTra.App();
        });
    }
}
