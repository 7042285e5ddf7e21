/*
 * Marker attribute; applying it with no arguments sets AllMembers to true.
 */
using System;
namespace Android.Runtime
{
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public PreserveAttribute()
        {
            AllMembers = true;
        }
    }
}
