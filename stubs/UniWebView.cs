// Stand-in for the UniWebView web view: records the page it loads and whether it shows; the host delivers messages and back presses.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge { None }

public class UniWebViewMessage
{
    public string Path { get; }
    public UniWebViewMessage(string path) => Path = path;
}

public class UniWebView : MonoBehaviour
{
    public string url;
    public bool shown;
    public event Action<UniWebView, UniWebViewMessage> OnMessageReceived;
    public event Action<UniWebView, int, string> OnPageFinished;
    public event Func<UniWebView, bool> OnShouldClose;

    public void Load(string url, bool skipEncoding = false, string readAccessURL = null)
    {
        this.url = url;
        // Raises OnPageFinished at once with 200 and fetches nothing; UniWebView raises it once
        // the page loads.
        OnPageFinished?.Invoke(this, 200, url);
    }

    public void Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        shown = true;
    }

    public void Receive(string path) => OnMessageReceived?.Invoke(this, new UniWebViewMessage(path));

    public void PressBack()
    {
        if (OnShouldClose == null || OnShouldClose(this))
            Destroy(gameObject);
    }
}
