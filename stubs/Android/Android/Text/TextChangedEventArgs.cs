// Stands in for Android.Text.TextChangedEventArgs and the InputTypes flags of a text field.
using System;
using System.Collections.Generic;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text)
        {
            Text = text;
        }

        public IEnumerable<char> Text { get; }
    }

    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        TextVariationEmailAddress = 0x20,
        TextVariationPassword = 0x80,
        TextVariationVisiblePassword = 0x90,
        TextFlagNoSuggestions = 0x80000,
    }
}
