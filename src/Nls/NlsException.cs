using System;

namespace Agilent.B1500.Nls
{
    /// <summary>
    /// An error with a message for the user.
    /// </summary>
    public class NlsException : Exception
    {
        /// <summary>
        /// Builds the exception with the message shown to the user.
        /// </summary>
        public NlsException(string nlsMessage) : base(nlsMessage)
        {
        }

        /// <summary>
        /// Builds the exception with the message shown to the user and its cause.
        /// </summary>
        public NlsException(string nlsMessage, Exception innerException) : base(nlsMessage, innerException)
        {
        }

        /// <summary>
        /// The message shown to the user.
        /// </summary>
        public string NlsMessage
        {
            get { return Message; }
        }
    }
}
