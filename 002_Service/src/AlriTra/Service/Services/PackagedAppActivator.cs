/*
 * Starts a packaged Windows app by its AppUserModelId for the user at the physical console. It
 * finds the active console session, gets that session's user token and wraps it in a
 * SafeAccessTokenHandle. Under that token it creates the COM activation manager from its CLSID and
 * calls ActivateApplication. The HRESULT and process id leave the impersonated lambda through
 * captured locals. Every failure, including a thrown exception, is logged and becomes a false
 * return.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;

namespace AlriTra.Service.Services;

/// <summary>
/// Activates modern (packaged) Windows apps inside the active console session. Impersonates the session-owner token first so
/// the resulting app is started for the user of that session.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class PackagedAppActivator
{
    /// <summary>
    /// Type.GetTypeFromCLSID uses this CLSID to create the COM object that is cast to
    /// IApplicationActivationManager.
    /// </summary>
    private static readonly Guid ApplicationActivationManagerClsid = new("45BA127D-10A8-46EA-8AB7-56EA9078943C");

    private readonly ILogger<PackagedAppActivator> _logger;

    public PackagedAppActivator(ILogger<PackagedAppActivator> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Activates the packaged app with the given AppUserModelId in the active console session, running the COM
    /// activation under the session owner's token. Returns false when there is no session, no token, or activation fails.
    /// </summary>
    public bool TryActivateInActiveSession(string appUserModelId)
    {
        if (string.IsNullOrWhiteSpace(appUserModelId))
        {
            _logger.LogWarning("Cannot activate packaged app without an AppUserModelId.");
            return false;
        }

        var sessionId = WTSGetActiveConsoleSessionId();

        // WTSGetActiveConsoleSessionId returns 0xFFFFFFFF when no session is attached to the
        // console, so there is no user to activate for.
        if (sessionId == uint.MaxValue)
        {
            _logger.LogDebug("No active console session; skipping activation of {AppUserModelId}", appUserModelId);
            return false;
        }

        // A call that succeeds but yields a zero handle is also rejected. GetLastWin32Error is
        // meaningful here because the import sets SetLastError = true.
        if (!WTSQueryUserToken(sessionId, out var token) || token == nint.Zero)
        {
            _logger.LogDebug(
                "WTSQueryUserToken failed for package activation in session {SessionId}. Win32={Error}",
                sessionId,
                Marshal.GetLastWin32Error());
            return false;
        }

        try
        {
            // From here the handle owns the raw token and closes it on dispose, including when the
            // try block throws.
            using var tokenHandle = new SafeAccessTokenHandle(token);
            // These are assigned inside the lambda and read after RunImpersonated returns.
            uint activatedProcessId = 0;
            var hresult = 0;

            // The COM object is created and called while impersonating, so the app starts for the
            // session user and not for the service account.
            WindowsIdentity.RunImpersonated(tokenHandle, () =>
            {
                var type = Type.GetTypeFromCLSID(ApplicationActivationManagerClsid, throwOnError: true)!;
                var manager = (IApplicationActivationManager)Activator.CreateInstance(type)!;
                // With PreserveSig a failing HRESULT comes back as an int instead of an exception,
                // so it is checked below.
                hresult = manager.ActivateApplication(appUserModelId, arguments: null, ActivateOptions.None, out activatedProcessId);
            });

            // Failure HRESULTs have the high bit set, so as an int they are negative; for example
            // 0x80004005 is below zero.
            if (hresult < 0)
            {
                _logger.LogWarning(
                    "ActivateApplication failed for {AppUserModelId}. HRESULT=0x{HResult:X8}",
                    appUserModelId,
                    hresult);
                return false;
            }

            _logger.LogInformation(
                "Activated packaged app {AppUserModelId} in session {SessionId}. ProcessId={ProcessId}",
                appUserModelId,
                sessionId,
                activatedProcessId);
            return true;
        }
        catch (Exception ex)
        {
            // This also catches a failed COM type lookup (throwOnError: true), a failed cast, and
            // errors raised by RunImpersonated.
            _logger.LogError(ex, "Packaged app activation failed for {AppUserModelId}", appUserModelId);
            return false;
        }
    }

    [DllImport("kernel32.dll")]
    private static extern uint WTSGetActiveConsoleSessionId();

    [DllImport("Wtsapi32.dll", SetLastError = true)]
    private static extern bool WTSQueryUserToken(uint sessionId, out nint token);

    /// <summary>
    /// The values are bit flags that can be combined; only None is passed here.
    /// </summary>
    [Flags]
    private enum ActivateOptions
    {
        None = 0,
        DesignMode = 0x1,
        NoErrorUI = 0x2,
        NoSplashScreen = 0x4
    }

    /// <summary>
    /// Calls go through vtable slots by position, so the method order must match the native
    /// interface.
    /// </summary>
    [ComImport]
    [Guid("2E941141-7F97-4756-BA1D-9DECDE894A3D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IApplicationActivationManager
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ActivateApplication(
            [MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            [MarshalAs(UnmanagedType.LPWStr)] string? arguments,
            ActivateOptions options,
            out uint processId);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ActivateForFile(
            [MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            nint itemArray,
            [MarshalAs(UnmanagedType.LPWStr)] string? verb,
            out uint processId);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ActivateForProtocol(
            [MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            nint itemArray,
            out uint processId);
    }
}
