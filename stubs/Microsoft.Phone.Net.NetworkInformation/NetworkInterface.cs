// Stand-in for the phone's Microsoft.Phone.Net.NetworkInformation: this machine reports no network.
namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class NetworkInterface
    {
        public static bool GetIsNetworkAvailable()
        {
            return false;
        }
    }
}
