// Stands in for AndroidX.CardView.Widget.CardView: a framed card of views.
using Android.Content;
using Android.Widget;

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }
    }
}
