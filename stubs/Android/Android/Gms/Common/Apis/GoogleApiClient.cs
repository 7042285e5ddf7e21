// Stands in for Android.Gms.Common.Apis.GoogleApiClient and ConnectionResult: Connect reports OnConnected on the UI
// thread (Google Play services are taken as present).
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common.Apis
{
    public class GoogleApiClient : Java.Lang.Object
    {
        private readonly List<IConnectionCallbacks> _callbacks = new List<IConnectionCallbacks>();

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            // Always connects, whatever APIs were added, where the real client may fail or need
            // Google Play services updated.
            Looper.MainLooper.Post(() =>
            {
                IsConnected = true;
                _callbacks.ForEach(c => c.OnConnected(null));
            });
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        public interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);

            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        public class Builder : Java.Lang.Object
        {
            private readonly GoogleApiClient _client = new GoogleApiClient();

            public Builder(Context context)
            {
            }

            public Builder AddApi(Api api)
            {
                return this;
            }

            public Builder AddConnectionCallbacks(IConnectionCallbacks listener)
            {
                _client._callbacks.Add(listener);
                return this;
            }

            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener)
            {
                // The listener is dropped, so failure is never reported.
                return this;
            }

            public GoogleApiClient Build()
            {
                return _client;
            }
        }
    }

    public class Api : Java.Lang.Object
    {
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public int ErrorCode { get; set; }
    }
}
