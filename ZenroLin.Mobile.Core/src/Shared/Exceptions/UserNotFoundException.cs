/*
 * Integration error with code 502 whose message embeds the user id, shown as [] when null.
 */
using System;

namespace ZenroLin.Shared.Exceptions
{
    public class UserNotFoundException : IntegrationException
    {
        /// <summary>
        /// This string UserId hides the inherited one, so FormatException, reading through a
        /// ZenroLinException reference, does not see it.
        /// </summary>
        public string UserId { get; set; }
        public UserNotFoundException(string userId) : base(String.Format("User not found : [{0}]", (userId ?? string.Empty)))
        {
            UserId = userId;
            ErrorCode = 502;
        }
        /// <summary>
        /// message is appended with no separator: ("abc", "x") gives "User not found : [abc]x".
        /// </summary>
        public UserNotFoundException(string userId, string message)
            : base(String.Format("User not found : [{0}]", (userId ?? string.Empty)) + message)
        {
            UserId = userId;
            ErrorCode = 502;
        }
    }
}
