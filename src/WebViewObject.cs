/*
 * Wraps an Android Java web view plugin object for Unity. Init must run first: it stores the
 * callback, creates the Java object and hands it this GameObject's name. Until then every instance
 * call returns quietly and Loading reports false. CallFromJS passes any incoming string to the
 * stored callback.
 */
using UnityEngine;
using System;

public class WebViewObject : MonoBehaviour
{
    Action<string> callback;
    AndroidJavaObject webView;
    Vector2 offset;

    private bool mIsKeyboardVisible;

    public void SetKeyboardVisible(String pIsVisible)
    {
        // Only the exact string "true" counts; any other value, including null, gives false.
        mIsKeyboardVisible = (pIsVisible == "true");
    }

    public bool IsKeyboardVisible
    {
        get { return mIsKeyboardVisible; }
    }

    public void Init(Action<string> cb = null)
    {
        callback = cb;
        offset = new Vector2(0, 0);
        webView = new AndroidJavaObject("com.lanritix.webviewplugin.WebViewPlugin");
        webView.Call("Init", name);
    }

    void OnDestroy()
    {
        if (webView == null) return;
        webView.Call("Destroy");
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        if (webView == null) return;
        offset = new Vector2(left, top);
        webView.Call("SetMargins", left, top, right, bottom);
    }

    public void SetVisibility(bool v)
    {
        if (webView == null) return;
        webView.Call("SetVisibility", v);
    }

    public void LoadURL(string url)
    {
        if (webView == null) return;
        webView.Call("LoadURL", url);
    }

    //POSTでのページ遷移対応
    public void PostURL(string url, string postData)
    {
        if (webView == null) return;
        webView.Call("PostUrl", url, postData);
    }

    public void EvaluateJS(string js)
    {
        if (webView == null) return;
        // The script runs through LoadURL with a javascript: scheme prefix rather than through a
        // separate plugin call.
        webView.Call("LoadURL", "javascript:" + js);
    }

    public void CallFromJS(string message)
    {
        if (callback != null) callback(message);
    }

    public bool Loading
    {
        // Check Android Web View is loading
        get
        {
            if (webView == null)
            {
                return false;
            }

            return webView.Call<bool>("IsLoading");
        }
    }

    void OnGUI()
    {
    }

    public static void OpenApp(string bootUrl, string installUrl)
    {

        // A temporary plugin object, disposed by the using block, exists only to reach the Java
        // static OpenApp.
        using (var webview = new AndroidJavaObject("com.lanritix.webviewplugin.WebViewPlugin"))
            webview.CallStatic("OpenApp", bootUrl, installUrl);

    }

}
