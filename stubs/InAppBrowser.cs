// Stand-in for the in-app browser plug-in (a native web view): what it would show or run in the page
// is written to the console; the page's messages reach InAppBrowserBridge.onJSCallback from the host.
using System;
using UnityEngine;
using UnityEngine.Events;

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public bool displayURLAsPageTitle = true;
        public string pageTitle;
    }

    public static void OpenURL(string url, DisplayOptions options) =>
        Console.WriteLine($"InAppBrowser opens {url} titled \"{(options.displayURLAsPageTitle ? url : options.pageTitle)}\"");

    public static void ClearCache() => Console.WriteLine("InAppBrowser cache cleared");

    public static void ExecuteJS(string javaScript) => Console.WriteLine("InAppBrowser runs " + javaScript);
}

public class InAppBrowserBridge : MonoBehaviour
{
    public UnityEvent<string> onJSCallback = new UnityEvent<string>();
}
