// Stands in for Android.Media.MediaPlayer and Android.Widget.VideoView: a video view given a URI is prepared on the UI
// thread; once started it reports a playing position.
namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        public interface IOnPreparedListener
        {
            void OnPrepared(MediaPlayer mp);
        }
    }
}

namespace Android.Widget
{
    public class VideoView : Android.Views.View
    {
        private Android.Media.MediaPlayer.IOnPreparedListener _listener;

        public VideoView(Android.Content.Context context) : base(context)
        {
        }

        public Android.Net.Uri VideoUri { get; private set; }

        public int CurrentPosition { get; private set; }

        public void SetVideoURI(Android.Net.Uri uri)
        {
            VideoUri = uri;
        }

        public void SetOnPreparedListener(Android.Media.MediaPlayer.IOnPreparedListener listener)
        {
            _listener = listener;
            Android.OS.Looper.MainLooper.Post(() => _listener.OnPrepared(new Android.Media.MediaPlayer()));
        }

        public void SetZOrderOnTop(bool onTop)
        {
        }

        public void SeekTo(int msec)
        {
            CurrentPosition = msec;
        }

        public void Start()
        {
            CurrentPosition++;
        }
    }
}
