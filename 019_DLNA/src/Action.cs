/*
 * Represents one service action as a name plus a mutable list of arguments, and lets callers fetch
 * an argument by name without regard to case. ServiceParser builds these from a service
 * description, and Service sends them and returns a parsed reply as one.
 */
using System;
using System.Collections.Generic;

namespace DLNA
{
    public class Action : IAction
    {
        /// <summary>
        /// Builds a fresh instance on every read, so changes to one Empty action never show up in
        /// another.
        /// </summary>
        public static Action Empty
        {
            get
            {
                return new Action(string.Empty, new List<Argument>());
            }
        }

        public string Name
        {
            get;
            set;
        }

        public List<Argument> ArgumentList
        {
            get;
            set;
        }
        public Action(string name, IEnumerable<Argument> arguments)
        {
            Name = name;
            // Copies the sequence into a new list, so later changes to the caller's collection do
            // not affect this action.
            ArgumentList = new List<Argument>(arguments);
        }
        public Argument this[string name]
        {
            get
            {
                return FindArgumentByName(name);
            }
        }

        /// <summary>
        /// Compares upper-cased names and returns the first match, or null when none matches; a
        /// null name throws.
        /// </summary>
        private Argument FindArgumentByName(string name)
        {
            string _name = name.ToUpper();

            foreach (var argument in ArgumentList)
            {
                if (argument.Name.ToUpper() == _name)
                {
                    return argument;
                }
            }

            return null;
        }
    }
}
