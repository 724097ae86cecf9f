using System.Net.NetworkInformation;

namespace App.Escola.Service
{
    public class NetworkService
    {
        /// <summary>
        /// True when the device has a network interface up, other than loopback and tunnels.
        /// </summary>
        public static bool Check()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
