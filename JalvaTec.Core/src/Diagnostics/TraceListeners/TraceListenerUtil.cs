/*
 * Shared helpers for the trace listeners: the first message each listener writes, and the prefix
 * put in front of every message. Entries are semicolon-separated fields of time, process id and
 * thread id. The remote listeners also add the entry module name, which is looked up once and
 * cached.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.Reflection;
using System.Threading;

namespace JalvaTec.Core.Diagnostics.TraceListeners
{
    internal static class TraceListenerUtil
    {
        private static string _entryAssemblyName = null;
        private static string EntryAssemblyName
        {
            get
            {
                // Cached after the first read; with no entry assembly or an empty name, a
                // placeholder is stored so the lookup is not repeated.
                if (_entryAssemblyName == null)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    if (entryAssembly != null)
                        _entryAssemblyName = entryAssembly.ManifestModule.Name;

                    if (string.IsNullOrEmpty(_entryAssemblyName))
                        _entryAssemblyName = "Assembly unknowd";
                }
                return _entryAssemblyName;
            }
        }

        public static string TraceInitializeMessage
        {
            get
            {
                try
                {
                    if (HttpContext.Current != null)
                        return "Trace.Message; Info; General; (Unknown); Trace Initialized; ASP.NET Application;" +
                               "[ Start Trace ]; 1;";

                    // GetEntryAssembly can return null; the dereference then throws and the catch
                    // returns the fallback line.
                    Assembly mainAssembly = Assembly.GetEntryAssembly();
                    return "Trace.Message; Info; General; (Unknown); Trace Initialized; Assembly:" + mainAssembly.FullName +
                           ", CLR Version:" + mainAssembly.ImageRuntimeVersion + ";[ Start Trace ]; 1;";
                }
                catch
                {
                    return "Trace.Message; Info; General; (Unknown); Trace Initialized; Error get entry Assembly Info;" +
                           "[ Start Trace ]; 1;";
                }
            }
        }

        /// <summary>
        /// Example: at 14:03:07.125 in process 4120, thread 9, the flag gives "14:03:07.125;4120;9;
        /// App.exe; msg". Without it the name column is left empty ("; ; msg"), so both forms keep
        /// the same number of fields.
        /// </summary>
        public static string GetFormatedMessage(string message, bool addEntryAssemblyName)
        {
            if (addEntryAssemblyName)
                return DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + ";" +
                       Process.GetCurrentProcess().Id.ToString() + ";" + Thread.CurrentThread.ManagedThreadId.ToString() + "; " +
                       EntryAssemblyName + "; " + message;
            else
                return DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + ";" +
                       Process.GetCurrentProcess().Id.ToString() + ";" + Thread.CurrentThread.ManagedThreadId.ToString() + "; ; " +
                       message;
        }
    }
}
