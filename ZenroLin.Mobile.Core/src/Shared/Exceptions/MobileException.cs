using System;

namespace ZenroLin.Shared.Exceptions
{
    /// <summary>
    /// Device-side failure, code 503. It derives straight from ZenroLinException, not
    /// IntegrationException.
    /// </summary>
    public class MobileException : ZenroLinException
    {
        public MobileException(string errorMessage) : base(errorMessage)
        {
            ErrorCode = 503;
        }
        public MobileException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
        {
            ErrorCode = 503;
        }
    }
}
