/*
 * Two handlers for InAppBrowser. BrowserOpener opens the configured page with a fixed title and
 * can clear the cache. JSExecute listens to the scene's InAppBrowserBridge and answers a "ping"
 * message by running the configured JavaScript.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class BrowserOpener : MonoBehaviour
{
    public string pageToOpen = "https://www.google.com";
    public void OnButtonClicked()
    {
        InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
        options.displayURLAsPageTitle = false;
        options.pageTitle = "InAppBrowser example";

        InAppBrowser.OpenURL(pageToOpen, options);
    }

    public void OnClearCacheClicked()
    {
        Debug.Log("Clear Cache!");
        InAppBrowser.ClearCache();
    }
}

public class JSExecute : MonoBehaviour
{
    public string javaScriptCode = "alert('pong!')";

    void Start()
    {
        // FindObjectOfType returns null when no InAppBrowserBridge is active in the scene, so the
        // bridge must exist before Start.
        FindObjectOfType<InAppBrowserBridge>().onJSCallback.AddListener(OnMessageFromJS);
    }

    private void OnMessageFromJS(string jsMessage)
    {
        // The comparison is exact and case-sensitive; any other message is ignored.
        if(jsMessage.Equals("ping"))
        {
            Debug.Log("Ping message received!");
            InAppBrowser.ExecuteJS(javaScriptCode);
        }
    }
}
