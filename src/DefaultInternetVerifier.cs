/*
 * Reports the network as verified offline only when Unity says it is not reachable, and as
 * verified online in every other case.
 */
using DalviRelWrapper.Interfaces;
using UnityEngine;

public class DefaultInternetVerifier : IInternetVerifier
{
    public DalviRelWrapper.STSWNetworkStateType GetNetworkState()
    {
        return Application.internetReachability == NetworkReachability.NotReachable 
            ? DalviRelWrapper.STSWNetworkStateType.STSW_NETWORK_VERIFIED_OFFLINE 
            : DalviRelWrapper.STSWNetworkStateType.STSW_NETWORK_VERIFIED_ONLINE;
    }
}
