// Stands in for Java.Lang.String and Java.Lang.ICharSequence: text as the platform hands it around.
namespace Java.Lang
{
    public interface ICharSequence
    {
    }

    public class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
