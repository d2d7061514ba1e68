using UnityEngine;

namespace Utilities
{
    public static class NetworkUtilities
    {
        public static bool IsInternetAvailable()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
