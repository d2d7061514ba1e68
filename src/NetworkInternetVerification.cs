using System;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Tells whether the app is online: the network is reachable and the account server answers a
/// connection at the address WebService uses.
/// </summary>
public class NetworkInternetVerification
{
    public enum NET_STATES
    {
        NOT_REACHABLE,
        VERIFIED_OFFLINE,
        VERIFIED_ONLINE
    }

    private const int TimeoutMilliseconds = 2000;

    public static readonly NetworkInternetVerification instance = new NetworkInternetVerification();

    public NET_STATES VerifyInternetAvailability()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return NET_STATES.NOT_REACHABLE;
        try
        {
            var server = new Uri(WebService.BaseUrl);
            using (var client = new TcpClient())
            {
                bool connected = client.ConnectAsync(server.Host, server.Port).Wait(TimeoutMilliseconds);
                return connected && client.Connected ? NET_STATES.VERIFIED_ONLINE : NET_STATES.VERIFIED_OFFLINE;
            }
        }
        catch (Exception)
        {
            return NET_STATES.VERIFIED_OFFLINE;
        }
    }
}
