// Stands in for Android.Webkit.WebView, WebViewClient and WebSettings: a web view records what it loads (URL and
// posted data); the device's "web URL" is the page navigating to URL, which the client may take over.
namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        private WebViewClient _client;

        public WebView(Android.Content.Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public byte[] PostData { get; private set; }

        public void SetWebViewClient(WebViewClient client)
        {
            _client = client;
        }

        public void LoadUrl(string url)
        {
            PostData = null;
            Load(url);
        }

        public void PostUrl(string url, byte[] postData)
        {
            PostData = postData;
            Load(url);
        }

        // The device's "web URL".
        public void Navigate(string url)
        {
            if (_client == null || !_client.ShouldOverrideUrlLoading(this, url))
            {
                Load(url);
            }
        }

        private void Load(string url)
        {
            Url = url;
            _client?.OnPageFinished(this, url);
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }
    }
}
