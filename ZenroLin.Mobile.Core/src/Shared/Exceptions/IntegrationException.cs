/*
 * Integration failure carrying ErrorCode 500 from either constructor; derived types overwrite that
 * code in their own constructor bodies, which run after this one.
 */
using System;

namespace ZenroLin.Shared.Exceptions
{
    public class IntegrationException : ZenroLinException
    {
        public IntegrationException(string errorMessage) : base(errorMessage)
        {
            ErrorCode = 500;
        }
        public IntegrationException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
        {
            ErrorCode = 500;
        }
    }
}
