#region Using Directives

using System;
using System.Windows;

#endregion


namespace SolleTro.SilverlightApplicationLib.Exceptions
{
    /// <summary>
    /// OVERVIEW: Small utility class used to encapsulate a running mode exception as triggered by an invocation in
    /// an incorrect running mode.
    /// </summary>
    public class RunningModeException : Exception
    {
        #region Properties, Indexers

        /// <summary>
        /// Returns the stored text instead of the base message, because the base constructor here
        /// receives none.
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
        /// Initializes a new instance of the RunningModeException class.
        /// </summary>
        public RunningModeException( string message )
        {
            // Overwrites the empty initializer on every construction; a null argument is kept as
            // null.
            m_Message = message;
        }

        #endregion //Constructors
    }
}
