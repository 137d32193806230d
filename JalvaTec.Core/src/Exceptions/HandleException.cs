/*
 * An ApplicationException whose Message is text taken either from a LogEvent, together with its
 * help link, or from ResourceHelper by resource key. TreatException turns any exception into one
 * of these, keeping the original as the inner exception. SqlException numbers pick a database
 * resource key, and other exceptions use their own message as the key.
 */
using System;

namespace JalvaTec.Core.Exceptions
{
    public class HandleException : ApplicationException
    {
        private Logs.LogEvent _eventException;
        /// <summary>
        /// Backs the Message override, so the exception reports this text instead of any base
        /// message.
        /// </summary>
        private string _message;

        public HandleException(Logs.LogEvent eventException)
        {
            _eventException = eventException;
            _message = _eventException.Message;
            this.HelpLink = _eventException.HelpLink;
        }

        public HandleException(Logs.LogEvent eventException, Exception innerException) : base(null, innerException)
        {
            _eventException = eventException;
            _message = _eventException.Message;
            this.HelpLink = _eventException.HelpLink;
        }

        public HandleException(string resourceString)
        {
            _message = Globalization.ResourceHelper.GetString(resourceString);
        }

        public HandleException(string resourceString, Exception innerException) : base(null, innerException)
        {
            _message = Globalization.ResourceHelper.GetString(resourceString);
        }

        public Logs.LogEvent EventException
        {
            get { return _eventException; }
        }

        public override string Message
        {
            get { return _message; }
        }

        /// <summary>
        /// Example: a SqlException with Number 4060 becomes
        /// HandleException("IP_ERRADO_DO_BANCO_DE_DADOS", ex). An SqlException with any number
        /// other than 17 or 4060 gets the generic database key.
        /// </summary>
        public static HandleException TreatException(Exception ex)
        {
            if (ex is System.Data.SqlClient.SqlException)
                switch (((System.Data.SqlClient.SqlException)ex).Number)
                {
                    case 17:
                        return new HandleException("BANCO_DE_DADOS_PARADO", ex);
                    case 4060:
                        return new HandleException("IP_ERRADO_DO_BANCO_DE_DADOS", ex);
                    default:
                        return new HandleException("ERRO_NO_BANCO_DE_DADOS", ex);
                }
            else
                return new HandleException(ex.Message, ex);
        }
    }
}
