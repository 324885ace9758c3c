using System;

namespace ZenroLin.Shared.Exceptions
{
    /// <summary>
    /// Base for sync failures, code 600, kept apart from the 5xx integration and mobile codes.
    /// </summary>
    public class ZenroLinSyncException : ZenroLinException
    {
        public ZenroLinSyncException(string errorMessage) : base(errorMessage)
        {
            ErrorCode = 600;
        }
        public ZenroLinSyncException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
        {
            ErrorCode = 600;
        }
    }
    /// <summary>
    /// Business-intelligence sync failure. Code 601 overrides the 600 set by the base constructor;
    /// catching ZenroLinSyncException also catches this type.
    /// </summary>
    public class ZenroLinBISyncException : ZenroLinSyncException
    {
        public ZenroLinBISyncException(string errorMessage) : base(errorMessage)
        {
            ErrorCode = 601;
        }
        public ZenroLinBISyncException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
        {
            ErrorCode = 601;
        }
    }
}
