using System.Collections.Generic;

namespace DotNetExt.Exception
{
    public class Exception_InnerExceptionsMessageGetter
    {
        /// <summary>
        /// The messages of the inner exceptions, outermost first, joined by a space; with
        /// includeOwnMessage the exception's own message leads.
        /// </summary>
        public string GetInnerExceptionsMessagesAsString(System.Exception exception, bool includeOwnMessage)
        {
            var messages = new List<string>();
            for (System.Exception current = includeOwnMessage ? exception : exception?.InnerException; current != null; current = current.InnerException)
            {
                messages.Add(current.Message);
            }

            return string.Join(" ", messages);
        }
    }
}
