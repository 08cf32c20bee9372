/*
 * A named element with a list of attributes, read by attribute name without regard to case.
 */
using System;
using System.Collections.Generic;

namespace DLNA
{
    public class Property
    {
        public Property(string name, List<NameValue> attributes)
        {
            Name = name;
            Attributes = attributes;
        }

        public string Name
        {
            get;

            private set;
        }

        public List<NameValue> Attributes
        {
            get;

            private set;
        }

        public string this[string name]
        {
            get
            {
                try
                {
                    // When no attribute matches, Find returns null and reading Value throws; the
                    // catch turns that, and a null attribute list, into an empty string.
                    return Attributes.Find(t => t.Name.ToLower() == name.ToLower()).Value;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
    }
}
