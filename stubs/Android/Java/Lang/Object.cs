// Stands in for Java.Lang.Object: the base of every platform object the app subclasses or keeps in a Tag.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new String(value);
        }

        public static implicit operator Object(int value)
        {
            return new Boxed(value);
        }

        public static explicit operator string(Object value)
        {
            return value?.ToString();
        }

        public static explicit operator int(Object value)
        {
            return (int)((Boxed)value).Value;
        }

        private sealed class Boxed : Object
        {
            public Boxed(object value)
            {
                Value = value;
            }

            public object Value { get; }

            public override string ToString()
            {
                return Value.ToString();
            }
        }
    }
}
