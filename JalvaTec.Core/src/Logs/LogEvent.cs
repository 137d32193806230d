/*
 * Loads one event's message, number, help link, entry type and level from resources, all keyed by
 * a lowercased base key, and exposes them through read-only properties. If any lookup or parse
 * fails, the whole input string is used as a plain resource key for the message alone. If that
 * also throws, the message records the failure text instead.
 */
using System;
using System.Text;
using System.Diagnostics;
using JalvaTec.Core.Globalization;

namespace JalvaTec.Core.Logs
{
    public class LogEvent
    {
        #region Atributos

        private string _resourceKey;
        private int _number;
        private string _message;
        private string _helpLink;
        private EventLogEntryType _entryType;
        private LogLevel _level;

        #endregion Atributos

        #region Construtor

        public LogEvent(string resourceString)
        {
            string numberargs = string.Empty;

            // A comma at index 0 does not count. For "Foo.EventMessage,2", temp[0] is
            // "Foo.EventMessage", the key becomes "foo" and numberargs becomes ",2".
            if (resourceString.IndexOf(',') > 0)
            {
                // Foi enviado o número de argumentos
                string[] temp = resourceString.Split(',');

                // The string is lowercased before ".eventmessage" is removed, so the suffix is
                // stripped in any casing. The stored key is lowercase.
                _resourceKey = temp[0].ToLower().Replace(".eventmessage", "");
                // numberargs keeps the comma and all that follows it, such as ",2". It is appended
                // only to the message key below, so one event can have message variants by
                // argument count.
                numberargs = resourceString.Replace(temp[0], "");
            }
            else
            {
                _resourceKey = resourceString.ToLower().Replace(".eventmessage", "");
            }

            ResourceReader resourceReader = ResourceHelper.ResourceReader;
            try
            {
                _message = resourceReader.GetString(_resourceKey + ".EventMessage" + numberargs);
                _number = int.Parse(resourceReader.GetString(_resourceKey + ".EventNumber"));
                _helpLink = resourceReader.GetString(_resourceKey + ".EventHelpLink");
                _entryType = (EventLogEntryType)Enum.Parse(typeof(EventLogEntryType), resourceReader.GetString(_resourceKey + ".EventEntryType"));
                _level = (LogLevel)Enum.Parse(typeof(LogLevel), resourceReader.GetString(_resourceKey + ".EventLevel"));
            }
            catch
            {
                // Fields assigned before the failing lookup keep their values. Later ones stay at
                // their defaults, for example Number 0 if the number text did not parse.
                try
                {
                    _message = resourceReader.GetString(resourceString);
                }
                catch (Exception e)
                {
                    _message = "(EVENT NOT FOUND): " + e.Message;
                }
            }
        }
        #endregion Construtor

        #region Propriedades

        public string ResourceKey
        {
            get { return _resourceKey; }
        }

        public int Number
        {
            get { return _number; }
        }

        public string Message
        {
            get { return _message; }
        }

        public string HelpLink
        {
            get { return _helpLink; }
        }

        public EventLogEntryType EntryType
        {
            get { return _entryType; }
        }

        public LogLevel Level
        {
            get { return _level; }
        }

        #endregion Propriedades
    }
}
