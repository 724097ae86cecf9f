namespace App.Escola.Service
{
    /// <summary>
    /// Settings of this build of the app.
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// Sent as the idsistema header of every request, so the servers can tell this app apart.
        /// </summary>
        public static string IdSistema()
        {
            return "YOUR_SYSTEM_ID";
        }

        public static string OneSignalAppId()
        {
            return "YOUR_ONESIGNAL_APP_ID";
        }
    }
}
