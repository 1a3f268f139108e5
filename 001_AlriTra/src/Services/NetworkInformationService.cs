/*
 * Reports whether the internet is reachable. It first asks Windows for the internet connection
 * profile. If that profile does not report internet access, it pings a public address and then a
 * server host, each with a 3000 ms timeout. Failures are logged and never thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Services;

public class NetworkInformationService(ApplicationInsights.Core.Interfaces.ILoggerService logger) : INetworkInformationService
{
    private readonly ApplicationInsights.Core.Interfaces.ILoggerService _logger = logger;

    public bool IsInternetAvailable()
    {
        try
        {
            var profile = Windows.Networking.Connectivity.NetworkInformation.GetInternetConnectionProfile();
            if (profile != null && profile.GetNetworkConnectivityLevel() == Windows.Networking.Connectivity.NetworkConnectivityLevel.InternetAccess)
            {
                return true;
            }

            return CanPingServer();
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Error checking internet availability", ex));
            // A failure of the profile check counts as online, so an error never reports the
            // device as disconnected.
            return true;
        }
    }

    private bool CanPingServer()
    {
        try
        {
            using Ping ping = new();

            // Try ping Google DNS
            PingReply? reply = ping.Send("8.8.8.8", 3000);
            // A null reply fails this comparison, so a missing reply falls through to the second
            // host.
            if (reply?.Status == IPStatus.Success)
            {
                return true;
            }

            // Fallback to our server
            try
            {
                reply = ping.Send("www.app-server.example", 3000);
                return reply is not null && reply.Status == IPStatus.Success;
            }
            catch (Exception ex)
            {
                // A failure of the second ping is logged as an event and gives false. The outer
                // catch covers failures of the first ping.
                _logger.LogEvent("NetworkPingFallback", new Dictionary<string, string>
                {
                    ["Error"] = ex.GetType().Name,
                    ["Message"] = ex.Message
                });
                return false;
            }
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Ping operation failed", ex));
            return false;
        }
    }
}
