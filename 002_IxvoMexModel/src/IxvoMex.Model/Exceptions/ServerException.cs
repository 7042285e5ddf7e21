/*
 * Exception derived from ApplicationException that pairs a message with an integer error code.
 */
using System;

namespace IxvoMex.Model.Exceptions
{
    public class ServerException : ApplicationException
    {
        /// <summary>
        /// Has a public setter, so the code can be changed after the exception is created.
        /// </summary>
        public int ErrorCode { get; set; }

        public ServerException(string message, int errorCode) : base(message)
        {
            this.ErrorCode = errorCode;
        }

    }
}
