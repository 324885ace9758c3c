using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Net;
using System.Windows.Forms;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Exceptions;

namespace ZenroLin.Exceptions
{
    /// <summary>
    /// Central error handling: an exception is written to the exception log file and to the local
    /// ExceptionLogs table (which sync uploads), and shown to the user when MessageBoxException is
    /// set. A thread being aborted is not an error, and web exceptions are ignored while
    /// IgnoreWebExceptions is set. Logging never throws.
    /// </summary>
    public static class ExceptionHandling
    {
        private const string ExceptionLogFileName = "ZenroLinExceptions.log";

        /// <summary>
        /// The exception log beside the application; the admin menu uploads and then deletes it.
        /// </summary>
        public static string ExceptionLogFileNameFullPath
        {
            get { return Path.Combine(AppConfig.ApplicationStartupPath, ExceptionLogFileName); }
        }

        public static void HandleException(this Exception ex)
        {
            HandleException(ex, false);
        }

        /// <summary>
        /// A fatal exception is logged under the type "Fatal: " + its type name.
        /// </summary>
        public static void HandleException(this Exception ex, bool fatal)
        {
            Handle(ex, fatal, null, null);
        }

        /// <summary>
        /// The information, e.g. the command text that failed, is logged above the exception.
        /// </summary>
        public static void HandleException(this Exception ex, string information)
        {
            Handle(ex, false, information, null);
        }

        public static void HandleExceptionWithOwnerForm(this Exception ex, Form ownerForm)
        {
            Handle(ex, false, null, ownerForm);
        }

        public static void HandleExceptionWithOwnerForm(this Exception ex, bool fatal, Form ownerForm)
        {
            Handle(ex, fatal, null, ownerForm);
        }

        private static void Handle(Exception ex, bool fatal, string information, Form ownerForm)
        {
            if (ex == null || ZenroLin.Shared.Exceptions.ExceptionHelper.IsThreadAbortException(ex))
                return;

            if (AppConfig.IgnoreWebExceptions && ex.IsException<WebException>())
                return;

            string type = (fatal ? "Fatal: " : String.Empty) + ex.GetType().FullName;
            string message = ex.FormatException();
            if (!String.IsNullOrEmpty(information))
                message = information + Environment.NewLine + message;

            LogToFile(type, message);
            LogDataToLocalDatabase(type, message);

            if (AppConfig.MessageBoxException)
            {
                try
                {
                    if (ownerForm != null && !ownerForm.IsDisposed)
                        ZenroLin.Mobile.Core.MessageBox.Show(ownerForm, ex.FormatException(false), "Error");
                    else
                        ZenroLin.Mobile.Core.MessageBox.Show(ex.FormatException(false), "Error");
                }
                catch (Exception showException)
                {
                    LogDataToLocalLogFile(showException);
                }
            }
        }

        /// <summary>
        /// Writes the exception to the exception log file only.
        /// </summary>
        public static void LogDataToLocalLogFile(Exception ex)
        {
            if (ex == null)
                return;

            LogToFile(ex.GetType().FullName, ex.FormatException());
        }

        /// <summary>
        /// Writes an entry to the local ExceptionLogs table, which sync uploads; at most
        /// MaxLogExceptions entries wait there for an upload, later ones go to the log file only.
        /// Nothing is written while there is no local database.
        /// </summary>
        public static void LogDataToLocalDatabase(string type, string message)
        {
            try
            {
                if (!DataAccess.LocalDatabaseExists())
                    return;

                if (DataAccess.ExecuteScalar<int>(QueryHelper.ExceptionLogs_Count) >= AppConfig.MaxLogExceptions)
                    return;

                DataAccess.ExecuteNonQueryParams(QueryHelper.ExceptionLogs_Insert,
                    new SqlCeParameter("ExceptionLogGuid", Guid.NewGuid()),
                    new SqlCeParameter("UserGuid", GlobalData.CurrentUser != null ? (object)GlobalData.CurrentUser.UserGuid : DBNull.Value),
                    new SqlCeParameter("ExceptionType", type),
                    new SqlCeParameter("ExceptionMessage", message));
            }
            catch (Exception ex)
            {
                LogDataToLocalLogFile(ex);
            }
        }

        /// <summary>
        /// Logs a problem that is not an exception, in the log file and the local database.
        /// </summary>
        public static void LogException(string type, string message)
        {
            LogToFile(type, message);
            LogDataToLocalDatabase(type, message);
        }

        /// <summary>
        /// Sends the exception to the server's Mobile service (AddException) without waiting for
        /// the answer; the server URL is the data service URL with Mobile.asmx for Data.asmx. A
        /// failure to send is written to the log file.
        /// </summary>
        public static void LogExceptionThroughWebService(Exception ex, string userName)
        {
            try
            {
                var service = new ZenroLin.Mobile.Core.MobileWebService.Mobile();
                service.Url = AppConfig.ZenroLinServiceDataUrl.ToLower().Replace("/sync", "/services").Replace("/data.asmx", "/Mobile.asmx");
                ZenroLinException zenroLinException = ex as ZenroLinException;
                service.BeginAddException(ex.GetType().FullName, ex.FormatException(), userName,
                    zenroLinException != null ? zenroLinException.ErrorCode.ToString() : String.Empty,
                    ar =>
                    {
                        try
                        {
                            service.EndAddException(ar);
                        }
                        catch (Exception sendException)
                        {
                            LogDataToLocalLogFile(sendException);
                        }
                    }, null);
            }
            catch (Exception sendException)
            {
                LogDataToLocalLogFile(sendException);
            }
        }

        private static void LogToFile(string type, string message)
        {
            try
            {
                Logging.ForceLogToFile(ExceptionLogFileNameFullPath, String.Format("{0:yyyy/MM/dd HH:mm:ss} UTC {1}{2}{3}",
                    DateTime.UtcNow, type, Environment.NewLine, message));
            }
            catch
            {
                // Nowhere left to report to.
            }
        }
    }
}
