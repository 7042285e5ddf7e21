// Stands in for Java.Util.Date: a moment, as milliseconds since 1970.
namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public long Time { get; } = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
