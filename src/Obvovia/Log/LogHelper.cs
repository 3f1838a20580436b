/*
 * Writes exceptions at error level to a log4net logger named after a given type, and can rethrow
 * them after logging.
 */
using System;
using System.Runtime.ExceptionServices;
using log4net;
using log4net.Config;

namespace Obvovia.Log
{
    public class LogHelper
    {
        #region private value
        private ILog _log = null;
        #endregion

        #region construct
        /// <summary>
        /// Runs once before the first LogHelper is used, loading log4net settings from the
        /// application configuration.
        /// </summary>
        static LogHelper()
        {
            XmlConfigurator.Configure();
        }

        public LogHelper(Type type)
        {
            _log = LogManager.GetLogger(type);
        }
        #endregion

        #region public method
        public void Log(Exception ex)
        {
            Log(ex, false);
        }

        public void Log(Exception ex, bool throwException)
        {
            _log.Error(ex.Message, ex);

            // Capture keeps the exception's original stack trace, which a plain throw ex would
            // reset.
            if (throwException)
                ExceptionDispatchInfo.Capture(ex).Throw();
        }
        #endregion
    }
}
