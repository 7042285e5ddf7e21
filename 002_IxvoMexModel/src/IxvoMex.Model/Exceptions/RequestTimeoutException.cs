/*
 * Exception derived from ApplicationException that wraps an inner exception together with a
 * message.
 */
using System;

namespace IxvoMex.Model.Exceptions
{
    public class RequestTimeoutException : ApplicationException
    {
        /// <summary>
        /// Copy of the message that is also passed to the base constructor.
        /// </summary>
        private readonly string message;
        public RequestTimeoutException(string message, Exception e) : base(message, e)
        {
            this.message = message;
        }
    }
}
