/*
 * Declares two exception types that add nothing beyond a parameterless constructor.
 */
using System;

namespace AllShareCore
{
    public class BadMetaException : Exception
    {
        public BadMetaException()
        {
        }
    }

    public class UnknownException : Exception
    {
        public UnknownException()
        {
        }
    }
}
