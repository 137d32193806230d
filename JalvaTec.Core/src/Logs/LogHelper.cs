/*
 * Writes entries to the Windows Application event log. Each public Publish overload rejects null
 * required arguments and hands off to PrepareForPublish. That method may take a LogEvent from a
 * HandleException, resolves the heading text and picks an event source. It then builds a
 * multi-section message and writes it, using the event's number as the ID. The internal core
 * methods skip message building and write the given text under a fixed source. Failures inside the
 * write itself are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JalvaTec.Core.Globalization;
using System.Diagnostics;
using System.Configuration;
using System.Reflection;
using JalvaTec.Core.Exceptions;

namespace JalvaTec.Core.Logs
{
    /// <summary>
    /// Classe auxiliar que contém métodos que publica emsagens em log de eventos do Windows.
    /// </summary>
    public sealed class LogHelper
    {
        #region Publicação de erro/mensagem - Métodos Públicos Estáticos

        /// <summary>
        /// With no resource key, the exception's message becomes the heading. The entry is logged
        /// as Error with event ID 0, unless a HandleException carries an event.
        /// </summary>
        public static void Publish(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }

            PrepareForPublish(null, null, null, ex, EventLogEntryType.Error);
        }

        public static void Publish(Exception ex, string resourceString)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }

            if (resourceString == null)
            {
                throw new ArgumentNullException("resourceString");
            }

            PrepareForPublish(resourceString, null, null, ex, EventLogEntryType.Error);
        }

        public static void Publish(Exception ex, string resourceString, LogInfoCollection additionalInfo)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }

            if (resourceString == null)
            {
                throw new ArgumentNullException("resourceString");
            }

            if (additionalInfo == null)
            {
                throw new ArgumentNullException("additionalInfo");
            }

            PrepareForPublish(resourceString, null, additionalInfo, ex, EventLogEntryType.Error);
        }

        /// <summary>
        /// The caller chooses the entry type. There is no exception section, and the event ID is 0
        /// because no LogEvent is involved.
        /// </summary>
        public static void Publish(string resourceString, EventLogEntryType entryType, LogInfoCollection additionalInfo)
        {
            if (resourceString == null)
            {
                throw new ArgumentNullException("resourceString");
            }

            if (additionalInfo == null)
            {
                throw new ArgumentNullException("additionalInfo");
            }

            PrepareForPublish(resourceString, null, additionalInfo, null, entryType);
        }

        public static void Publish(string resourceString, EventLogEntryType entryType)
        {
            if (resourceString == null)
            {
                throw new ArgumentNullException("resourceString");
            }

            PrepareForPublish(resourceString, null, null, null, entryType);
        }

        /// <summary>
        /// Defaults to Information with event ID 0. The key is translated through ResourceHelper
        /// before it is written.
        /// </summary>
        public static void Publish(string resourceString)
        {
            if (resourceString == null)
            {
                throw new ArgumentNullException("resourceString");
            }

            PrepareForPublish(resourceString, null, null, null, EventLogEntryType.Information);
        }

        /// <summary>
        /// Entry type and event ID both come from the event. With no key and no exception, the
        /// message has no heading line.
        /// </summary>
        public static void Publish(LogEvent eventPublish)
        {
            if (eventPublish == null)
            {
                throw new ArgumentNullException("eventPublish");
            }

            PrepareForPublish(null, eventPublish, null, null, eventPublish.EntryType);
        }

        public static void Publish(LogEvent eventPublish, string resourceString)
        {
            if (eventPublish == null)
            {
                throw new ArgumentNullException("eventPublish");
            }

            if (resourceString == null)
            {
                throw new ArgumentNullException("resourceString");
            }

            PrepareForPublish(resourceString, eventPublish, null, null, eventPublish.EntryType);
        }

        public static void Publish(LogEvent eventPublish, string resourceString, LogInfoCollection additionalInfo)
        {
            if (eventPublish == null)
            {
                throw new ArgumentNullException("eventPublish");
            }

            if (resourceString == null)
            {
                throw new ArgumentNullException("resourceString");
            }

            if (additionalInfo == null)
            {
                throw new ArgumentNullException("additionalInfo");
            }

            PrepareForPublish(resourceString, eventPublish, additionalInfo, null, eventPublish.EntryType);
        } 
        #endregion Métodos Públicos Estáticos

        #region Métodos internos - Nucleo 

        /// <summary>
        /// Core events bypass message building: fixed source "JalvaTec Core", event ID 0, and the
        /// text written as given.
        /// </summary>
        internal static void PublishCoreEvent(Exception ex)
        {
            // ex must not be null, since there is no check here before ex.Message is read.
            PublishCoreEvent(ex.Message, EventLogEntryType.Error);
        }

        internal static void PublishCoreEvent(string message, EventLogEntryType entryType)
        {
            WriteEventLog("JalvaTec Core", message, entryType, 0);
        }
        #endregion Métodos internos - Nucleo
        
        #region Métodos Privados

        /// <summary>
        /// An explicit LogEvent takes precedence over one carried by the exception. Its Number
        /// becomes the event ID, and the final entry type is whatever the public overload chose.
        /// </summary>
        private static void PrepareForPublish(string resourceString, LogEvent eventPublish, LogInfoCollection additionalInfo, Exception ex, EventLogEntryType entryType)
        {
            string sourcePublish;
            string messagePublish;
            int idEvent = 0;

            // Only when no event was passed does a HandleException's EventException supply one,
            // along with its number as the event ID.
            if (eventPublish == null && ex != null)
            {
                if (ex is HandleException)
                {
                    if (((HandleException)ex).EventException != null)
                    {
                        eventPublish = ((HandleException)ex).EventException;
                    }
                }
            }

            // Without a key, the exception message is used as the heading verbatim. A given key is
            // instead looked up, so callers pass resource keys, not final text.
            if (resourceString == null)
            {
                if (ex != null)
                {
                    resourceString = ex.Message;
                }
            }
            else
            {
                resourceString = ResourceHelper.GetString(resourceString);
            }

            sourcePublish = GetSourcePublish();
            messagePublish = BuildStringMessage(resourceString, eventPublish, additionalInfo, ex);

            if (eventPublish != null)
            {
                // idEvent stays 0 when neither the caller nor the exception supplied an event.
                idEvent = eventPublish.Number;
            }

            WriteEventLog(sourcePublish, messagePublish, entryType, idEvent);
        }

        /// <summary>
        /// Picks the source in this order: the entry assembly's title, then its simple name. If
        /// there is no entry assembly, it uses the "SourcePublish" app setting. A blank result at
        /// any point ends in the fixed "(INVALID)" name.
        /// </summary>
        private static string GetSourcePublish()
        {
            string sourcePublish = null;

            if (Assembly.GetEntryAssembly() != null)
            {
                Assembly entryAssembly = Assembly.GetEntryAssembly();

                try
                {
                    // If the assembly has no title attribute, the cast yields null and reading
                    // Title throws. The empty catch leaves sourcePublish null, so the name
                    // fallback applies.
                    sourcePublish = ((AssemblyTitleAttribute)(Attribute.GetCustomAttribute(entryAssembly, typeof(AssemblyTitleAttribute)))).Title;
                }
                catch { }

                if (sourcePublish == null || sourcePublish.Trim().Length <= 0)
                {
                    sourcePublish = entryAssembly.GetName().Name + string.Empty;
                }
            }
            else
            {
                try
                {
                    // This setting is read only when there is no entry assembly, and any exception
                    // while reading it leaves the source null.
                    sourcePublish = ConfigurationManager.AppSettings["SourcePublish"];
                }
                catch { };
            }

            if (sourcePublish == null || sourcePublish.Trim().Length <= 0)
            {
                sourcePublish = "JalvaTec Core (INVALID)";
            }

            return sourcePublish;
        }

        /// <summary>
        /// Builds the sections in a fixed order: heading, event info, additional info, exception
        /// details, application info. Each section ends with a blank line, and the section titles
        /// are resource keys rendered in upper case.
        /// </summary>
        private static string BuildStringMessage(string resourceString, LogEvent eventPublish, LogInfoCollection additionalInfo, Exception ex)
        {
            StringBuilder messageBuilder = new StringBuilder();

            // A null or empty heading is skipped entirely, so the message then starts with the
            // first present section.
            if (resourceString != null && resourceString.Length > 0)
            {
                messageBuilder.Append(resourceString + "\n");
                messageBuilder.Append("\n");
            }

            if (eventPublish != null)
            {
                messageBuilder.Append(ResourceHelper.GetString("EventAboutInfo").ToUpper() + ":\n");
                messageBuilder.Append("\n");

                messageBuilder.Append(eventPublish.Message + "\n\n");

                messageBuilder.Append(ResourceHelper.GetString("Number") + ": " + eventPublish.Number + "\n");
                messageBuilder.Append(ResourceHelper.GetString("Level") + ": " + eventPublish.Level + "\n");

                if (eventPublish.HelpLink != null && eventPublish.HelpLink.Length > 0)
                {
                    messageBuilder.Append("Link: " + eventPublish.HelpLink + "\n");
                }

                messageBuilder.Append("\n");
            }

            if (additionalInfo != null)
            {
                messageBuilder.Append(ResourceHelper.GetString("MoreInfo").ToUpper() + ":\n");
                messageBuilder.Append("\n");

                foreach (LogInfo additional in additionalInfo)
                {
                    // Each LogInfo's ResourceString is itself treated as a key and translated. Its
                    // Value is appended unchanged.
                    messageBuilder.Append(ResourceHelper.GetString(additional.ResourceString) + ": " + additional.Value + "\n");
                }

                messageBuilder.Append("\n");
            }

            if (ex != null)
            {
                // Only one level is unwrapped. When an inner exception exists, this section shows
                // it instead of the outer one, though ToString still includes any deeper inner
                // exceptions.
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                messageBuilder.Append(ResourceHelper.GetString("ExceptionDetails").ToUpper() + ":\n");
                messageBuilder.Append("\n");

                messageBuilder.Append(ex.ToString() + "\n");

                if (ex.TargetSite != null)
                {
                    messageBuilder.Append(ResourceHelper.GetString("Function") + ": " + ex.TargetSite.Name + "\n");
                }

                if (ex.StackTrace != null)
                {
                    messageBuilder.Append(ResourceHelper.GetString("Stack") + ": " + ex.StackTrace + "\n");
                }

                messageBuilder.Append("\n");
            }

            // The application section describes the entry assembly or, when there is none, the
            // assembly containing this code.
            Assembly infoDataAssembly = null;

            if (Assembly.GetEntryAssembly() != null)
            {
                infoDataAssembly = Assembly.GetEntryAssembly();
            }
            else if (Assembly.GetExecutingAssembly() != null)
            {
                infoDataAssembly = Assembly.GetExecutingAssembly();
            }

            if (infoDataAssembly != null)
            {
                messageBuilder.Append(ResourceHelper.GetString("Application").ToUpper() + ":\n");
                messageBuilder.Append("\n");
                messageBuilder.Append("Assembly: " + infoDataAssembly.Location + "\n");
                messageBuilder.Append(ResourceHelper.GetString("Version") + ": " + infoDataAssembly.GetName().Version + "\n");
                messageBuilder.Append(ResourceHelper.GetString("Version") + " Framework .Net Runtime: " + infoDataAssembly.ImageRuntimeVersion + "\n");
                messageBuilder.Append("\n");
            }
            else
            {
                messageBuilder.Append(ResourceHelper.GetString("Application").ToUpper() + ":\n");
                messageBuilder.Append("\n");
                messageBuilder.Append(ResourceHelper.GetString("InvalidData") + "\n");
                messageBuilder.Append("\n");
            }

            return messageBuilder.ToString();
        }

        /// <summary>
        /// A new EventLog is opened per call and disposed afterwards, so no handle or source
        /// setting is shared between calls.
        /// </summary>
        private static void WriteEventLog(string source, string message, EventLogEntryType entryType, int eventID)
        {
            EventLog eventlog = new EventLog("Application");
            eventlog.Source = source;

            try
            {
                // IDs of 65535 or more are not passed on, and the entry is written through the
                // overload without an ID. For example, 70000 is written with no ID.
                if (eventID < 65535)
                {
                    // Any exception from either write is swallowed, so a failed write loses the
                    // entry silently and the caller continues.
                    eventlog.WriteEntry(message, entryType, eventID);
                }
                else
                {
                    eventlog.WriteEntry(message, entryType);
                }
            }
            catch { }

            // Reached after both outcomes, because the catch above absorbs write errors.
            eventlog.Dispose();
        }
        #endregion Métodos Privados
    }
}
