// Stands in for Square.Picasso: loading an image URL into an ImageView records the URL on the view.
using Android.Content;
using Android.Widget;

namespace Square.Picasso
{
    /// <summary>
    /// Into sets the view's Image to the given path instead of loading a picture; resizing,
    /// placeholders and cancelling do nothing.
    /// </summary>
    public class Picasso : Java.Lang.Object
    {
        private static readonly Picasso _instance = new Picasso();

        public static Picasso Get()
        {
            return _instance;
        }

        public static Picasso With(Context context)
        {
            return _instance;
        }

        public RequestCreator Load(string path)
        {
            return new RequestCreator(path);
        }

        public void CancelRequest(ImageView view)
        {
        }
    }

    public class RequestCreator : Java.Lang.Object
    {
        private readonly string _path;

        internal RequestCreator(string path)
        {
            _path = path;
        }

        public RequestCreator Fit()
        {
            return this;
        }

        public RequestCreator Resize(int targetWidth, int targetHeight)
        {
            return this;
        }

        public RequestCreator Placeholder(int placeholderResId)
        {
            return this;
        }

        public void Into(ImageView target)
        {
            target.Image = _path;
        }
    }
}
