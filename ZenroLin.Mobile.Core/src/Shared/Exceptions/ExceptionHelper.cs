/*
 * Helpers that walk an exception's InnerException chain, outermost first, to format it as text,
 * find a member of a given type or test for one. GetEnumerator drives all of them; FormatException
 * also takes per-exception text from ZenroLin.Exceptions.ExceptionHelper and reads UserId from
 * ZenroLinException entries. FormatMethodInfo separately prints a method's declaring class, name
 * and argument values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using ZenroLin.Exceptions;

namespace ZenroLin.Shared.Exceptions
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Rule written on both sides of the StackTrace heading, giving one line of rule,
        /// StackTrace, rule, and again after each exception block.
        /// </summary>
        private const string hr = "---------------------------------------------------------------------------";


        public static string FormatException(this Exception ex)
        {
            return FormatException(ex, true);
        }

        /// <summary>
        /// Writes one block per exception in the chain, outermost first, each closed by the hr
        /// rule. ZenroLinException entries also get a UserGuid line.
        /// </summary>
        public static string FormatException(this Exception ex, bool showStacTrace)
        {
            StringBuilder sb = new StringBuilder();

            foreach (Exception exception in GetEnumerator(ex))
            {
                if (exception is ZenroLinException)
                {
                    sb.AppendFormat("UserGuid:{0}{1}", ((ZenroLinException)exception).UserId, Environment.NewLine);
                }

                // Fully qualified because an unqualified ExceptionHelper here would name this
                // class; a null or empty result falls back to Message.
                String extraInfo = ZenroLin.Exceptions.ExceptionHelper.VersionSpecificFormatException(exception);
                if (String.IsNullOrEmpty(extraInfo))
                    sb.AppendLine(exception.Message);
                else
                    sb.AppendLine(extraInfo);      

                if (showStacTrace)
                {
                    if (exception.StackTrace != null)
                    {
                        sb.Append(hr);
                        sb.Append("StackTrace");
                        sb.Append(hr);
                        sb.AppendLine();
                    }
                    // Runs even when StackTrace is null, in which case AppendLine adds only a line
                    // break and the heading above is skipped.
                    sb.AppendLine(exception.StackTrace);
                }
                sb.AppendLine(hr);
            }

            // Each exception appends at least the hr rule, so the builder is empty only for a null
            // ex, whose chain yields nothing.
            if (sb.ToString() == string.Empty)
            {
                return string.Format("The exception was null{0}", Environment.NewLine);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The whole chain formatted with its stack traces, as FormatException(ex) gives it.
        /// </summary>
        public static string FormattedExceptionMessage(Exception ex)
        {
            return FormatException(ex, true);
        }

        /// <summary>
        /// Returns the outermost exception whose type is exceptionType or derives from it, since
        /// IsAssignableFrom covers both, or null when none matches or ex is null.
        /// </summary>
        public static Exception GetExcecption(Type exceptionType, Exception ex)
        {
            foreach (Exception exception in GetEnumerator(ex))
            {
                if (exception.GetType() == exceptionType || exceptionType.IsAssignableFrom(exception.GetType()))
                {
                    return exception;
                }
            }
            return null;
        }

        /// <summary>
        /// Yields ex, then each InnerException in turn until null; a null ex yields nothing, and
        /// nothing runs until the result is enumerated.
        /// </summary>
        public static IEnumerable<Exception> GetEnumerator(this Exception ex)
        {
            Exception tmp = ex;
            while (tmp != null)
            {
                var toYield = tmp;
                tmp = tmp.InnerException;

                yield return toYield;
            }
        }

        public static string FormatMethodInfo(MethodInfo method, params object[] args)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("");
            sb.AppendFormat("Class  : {0}", method.DeclaringType.FullName);
            sb.AppendLine("");
            sb.AppendFormat("Method Name : {0}", method.Name);
            sb.AppendLine("");
            sb.AppendLine("Arguments : ");
            // args are matched to parameters by position, so args must hold at least as many items
            // as the method has parameters; a null item prints as null.
            int count = 0;
            foreach (ParameterInfo info in method.GetParameters())
            {
                sb.AppendFormat(
                    "{0} ({1}) : {2}", info.Name,
                    info.ParameterType.FullName, args[count] == null ? "null" : args[count].ToString());
                sb.AppendLine("");
                sb.AppendLine("");
                count += 1;
            }
            sb.AppendLine("");
            return sb.ToString();
        }


        public static bool IsThreadAbortException(Exception ex)
        {
            return IsException<ThreadAbortException>(ex);
        }
        public static bool IsException<T>(this Exception ex)
        {
            return IsException(typeof(T), ex);
        }
        public static bool IsException(Type t, Exception ex)
        {
            // ex itself is checked first; a null ex throws here because GetType is called on it.
            if (t.IsAssignableFrom(ex.GetType()))
                return true;

            foreach (Exception exception in GetEnumerator(ex))
            {
                // Skipping ex itself stops endless recursion; each recursive call rescans its own
                // inner chain, so for chain A, B, C with only C matching, A fails, then
                // IsException(t, B) fails on B and finds C.
                if (exception != ex && IsException(t, exception))
                    return true;
            }

            return false;
        }
    }



}
