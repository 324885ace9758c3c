using System;

namespace ZenroLin.Shared.Exceptions
{
    /// <summary>
    /// Base of the project's coded exceptions. Subclasses set ErrorCode in their constructors;
    /// UserId names the user the failure concerns, when known.
    /// </summary>
    public class ZenroLinException : Exception
    {
        public int ErrorCode { get; set; }

        public Guid? UserId { get; set; }

        public ZenroLinException(string errorMessage) : base(errorMessage)
        {
        }

        public ZenroLinException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
        {
        }
    }
}
