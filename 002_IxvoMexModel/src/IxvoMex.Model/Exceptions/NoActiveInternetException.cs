/*
 * Exception type derived from ApplicationException that carries only a caller-supplied message.
 */
using System;

namespace IxvoMex.Model.Exceptions
{
    public class NoActiveInternetException : ApplicationException
    {
        public NoActiveInternetException(string message) : base(message)
        {
        }
    }
}
