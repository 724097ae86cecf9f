// Stand-in for Syncfusion.Licensing, which no registry here serves. It validates no key and
// makes none: the app runs unlicensed, as it does with the real library and this placeholder key.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
