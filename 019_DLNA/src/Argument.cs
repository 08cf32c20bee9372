/*
 * Holds one action argument: its name, direction, linked state variable, declared data type and
 * current value as text. Only Value can be changed after construction; the three constructors
 * differ in how many of the other fields they fill, leaving the rest as empty strings.
 */
namespace DLNA
{
    public class Argument
    {
        public Argument(string name, Direction direction, object value)
        {
            Name = name;
            Direction = direction;
            RelatedStateVariable = string.Empty;
            // The value is stored as its ToString text, so a null value throws here and a number
            // such as 5 becomes "5".
            Value = value.ToString();
            DataType = string.Empty;
        }

        public Argument(string name, Direction direction, string relatedStateVariable, object value)
        {
            Name = name;
            Direction = direction;
            RelatedStateVariable = relatedStateVariable;
            Value = value.ToString();
            DataType = string.Empty;
        }

        public Argument(string name, Direction direction, string relatedStateVariable, string type, object value)
        {
            Name = name;
            Direction = direction;
            RelatedStateVariable = relatedStateVariable;
            Value = value.ToString();
            DataType = type;
        }

        public string Name
        {
            get;

            private set;
        }

        public Direction Direction
        {
            get;

            private set;
        }

        public string RelatedStateVariable
        {
            get;
 
            private set;
        }

        /// <summary>
        /// The only settable member, so callers can fill in inputs or read outputs without
        /// rebuilding the argument.
        /// </summary>
        public string Value
        {
            get;
            set;
        }

        public string DataType
        {
            get;

            private set;
        }
    }

}
