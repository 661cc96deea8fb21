/*
 * Exception that keeps its own message: the constructor stores the given text, and the overridden
 * Message property returns it in place of the base Exception message.
 */
using System;

namespace SolleTro.SilverlightApplicationLib.Exceptions
{
    public class InvalidDomainException : Exception
    {   
        private string m_Message = string.Empty;

        public override string Message
        {
            get
            {
                return m_Message;
            }
        }

        public InvalidDomainException(string message)
        {
            m_Message = message;
        }
    }
}
