/*
 * Name and value pair, read-only after construction; Property keeps lists of these and looks them
 * up by name.
 */
namespace DLNA
{
    public class NameValue
    {
        public string Name
        {
            get;
            private set;
        }

        public string Value
        {
            get;
            private set;
        }

        public NameValue(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
