// Stands in for Android.Text.Method.LinkMovementMethod and IMovementMethod: lets a TextView's links be tapped.
namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}
