// Stands in for Java.Net (URL, URLConnection, HttpURLConnection, UnknownHostException): opening a URL asks the host for it.
using System.Net.Http;

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        private readonly string _spec;

        public URL(string spec)
        {
            _spec = spec;
        }

        public URLConnection OpenConnection()
        {
            // Sends a GET at once, while Java's OpenConnection makes no request until the
            // connection is used.
            try
            {
                using (var client = new HttpClient())
                {
                    return new HttpURLConnection(client.GetAsync(_spec).Result.Content.Headers.ContentLength ?? -1);
                }
            }
            catch (System.AggregateException ex) when (ex.InnerException is HttpRequestException)
            {
                throw new UnknownHostException(ex.InnerException.Message);
            }
        }
    }

    public class URLConnection : Java.Lang.Object
    {
        internal URLConnection(long contentLength)
        {
            ContentLength = (int)contentLength;
        }

        public int ContentLength { get; }
    }

    // The answer is read whole when the connection opens, so there is nothing left to close.
    public class HttpURLConnection : URLConnection
    {
        internal HttpURLConnection(long contentLength) : base(contentLength)
        {
        }

        public void Disconnect()
        {
        }
    }

    public class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string message) : base(message)
        {
        }
    }
}
