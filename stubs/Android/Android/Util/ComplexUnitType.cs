// Stands in for Android.Util.ComplexUnitType: the unit of a text size.
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Dip = 1,
        Sp = 2,
    }
}
