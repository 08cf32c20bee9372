using System;
using Common.Resources;

namespace AllShare.XML
{
    /// <summary>
    /// Version 비교 결과값
    /// </summary>
    public enum VERSION_RESULT
    {
        EQUALS,
        GREATER_THAN,
        LESS_THAN,
        FAIL
    }
}
