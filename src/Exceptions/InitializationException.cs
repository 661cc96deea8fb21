#region Using Directives

using System;
using System.Windows;

#endregion


namespace SolleTro.SilverlightApplicationLib.Exceptions
{
    /// <summary>
    /// OVERVIEW: Small utility class used to encapsulate an initialization exception as caused by either an invocation on a method that
    /// must be called at application initialization or by an application being invoked in the wrong running mode.
    /// </summary>
    public class InitializationException : Exception
    {
        #region Properties, Indexers

        /// <summary>
        /// The base constructor is never given the message, so this override is the only place the
        /// caller's text comes from; ToString and handlers reading Message see this value.
        /// </summary>
        public override string Message
        {
            get
            {
                return m_Message;
            }
        }
        private string m_Message = String.Empty;
        #endregion //Properties, Indexers

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the InitializationException class.
        /// </summary>
        public InitializationException( string message )
        {
            // Stored as given, without a check, so a null argument makes Message return null
            // rather than the empty default.
            m_Message = message;
        }

        #endregion //Constructors
    }
}
