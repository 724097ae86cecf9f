// Stand-in for Xamarin.Essentials' Browser and Launcher: the served package's netstandard build
// only throws, since the phone supplies them. Here each writes the address it is asked to open
// to standard output.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[launcher] {uri.OriginalString}");
            return Task.CompletedTask;
        }
    }
}
