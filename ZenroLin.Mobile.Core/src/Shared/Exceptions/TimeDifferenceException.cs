/*
 * Clock-mismatch integration error with code 501 and the user's Guid attached.
 */
using System;

namespace ZenroLin.Shared.Exceptions
{
    public class TimeDifferenceException : IntegrationException
    {
        /// <summary>
        /// Minutes are device minus server with format "##.##": 30.25 prints as 30.25, -5 as -5,
        /// and zero as an empty string.
        /// </summary>
        public TimeDifferenceException(Guid? userId, DateTime deviceTime, DateTime serverTime)
            : base(String.Format("Device Time [{0}] UTC. Server Time [{1}] UTC. Minutes : [{2}]{3}", deviceTime, serverTime,
                                 (deviceTime - serverTime).TotalMinutes.ToString("##.##"), Environment.NewLine))
        {
            UserId = userId;
            ErrorCode = 501;
        }
    }
}
