/*
 * Routes info, warning, error and method-entry messages through one writer. The writer filters
 * each message by a named TraceSwitch, formats a semicolon-separated line and hands it to
 * Trace.WriteLine. Switches are created on first use and cached in a shared dictionary under a
 * lock. The "All" switch supplies the default level for each new name, while "General" is created
 * up front for messages sent without a switch name. The defines make the Conditional methods
 * active in this file; calls from other files survive compilation only where those files define
 * the same symbol.
 */
#define TRACE
#define TRACE_ADVANCED

using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace JalvaTec.Core.Diagnostics
{
    /// <summary>
    /// Classe com objetivo principal de facilitar o trace da aplicacao, permitindo 
    /// diversos niveis de trace.
    /// O programador precisa configurar o arquivo Config da aplicacao, conforme o exemplo abaixo
    /// 
    /// &lt;system.diagnostics&gt;
    /// &lt;switches&gt;
    /// &lt;add name="EscritaDeModulo" value="Verbose" /&gt;
    /// &lt;add name="Output" value="Verbose" /&gt;
    ///     &lt;add name="Acesso Abrangente a Dados (DAL)" value="Verbose" /&gt;
    ///     &lt;add name="Acesso Específico a Dados (DAL)" value="Verbose" /&gt;
    /// &lt;/switches&gt;
    /// &lt;/system.diagnostics&gt;
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// Configured under the name "All" with a default of Off. Its level seeds every switch name
        /// that GetTraceSwitch sees for the first time and, when not Off, also the "General"
        /// switch.
        /// </summary>
        private static TraceSwitch _switchAll;

        /// <summary>
        /// Switches by name, filled lazily by GetTraceSwitch. The dictionary is shared by all
        /// threads, so reads and adds there happen under a lock on it.
        /// </summary>
        private static Dictionary<string, TraceSwitch> _traceSwitchs;

        static TraceHelper()
        {
            _traceSwitchs = new Dictionary<string, TraceSwitch>();
            // The "Off" default applies only when the config has no "All" entry; a configured
            // value replaces it.
            _switchAll = new TraceSwitch("All", "Write trace All Switchs", "Off");
            // With All Off, General still defaults to Verbose, so messages sent without a switch
            // name are written unless the config sets General itself.
            if (_switchAll.Level == TraceLevel.Off)
                _traceSwitchs.Add("General", new TraceSwitch("General", "General", TraceLevel.Verbose.ToString()));
            else
                _traceSwitchs.Add("General", new TraceSwitch("General", "General", _switchAll.Level.ToString()));
        }

        #region TraceInfo

        /// <summary>
        /// Every TraceInfo overload passes Info to WriteInTrace. Omitted switch names and
        /// categories go as null and are replaced there by "General" and "(Unknown)".
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceInfo(string message)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Info, null, null, message, null);
        }

        [Conditional("TRACE")]
        public static void TraceInfo(string switchName, string message)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Info, switchName, null, message, null);
        }

        [Conditional("TRACE")]
        public static void TraceInfo(string switchName, string category, string message)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Info, switchName, category, message, null);
        }

        [Conditional("TRACE")]
        public static void TraceInfo(string switchName, string category, string message, string detailMessage)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Info, switchName, category, message, detailMessage);
        }



        /// <summary>
        /// The bool overloads write only when conditional is true, letting a caller guard a message
        /// inline. The argument expressions are still evaluated before the check.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceInfo(bool conditional, string switchName, string category, string message, string detailMessage)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Info, switchName, category, message, detailMessage);
        }

        [Conditional("TRACE")]
        public static void TraceInfo(bool conditional, string switchName, string category, string message)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Info, switchName, category, message, null);
        }

        [Conditional("TRACE")]
        public static void TraceInfo(bool conditional, string switchName, string message)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Info, switchName, null, message, null);
        }




        [Conditional("TRACE")]
        public static void TraceInfo(bool conditional, string message)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Info, null, null, message, null);
        }
        #endregion

        #region TraceWarning
        /// <summary>
        /// Same shape as TraceInfo but at Warning level, so the message passes any switch set to
        /// Warning or higher.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceWarning(string switchName, string category, string message, string detailMessage)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Warning, switchName, category, message, detailMessage);
        }

        [Conditional("TRACE")]
        public static void TraceWarning(string switchName, string category, string message)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Warning, switchName, category, message, null);
        }

        [Conditional("TRACE")]
        public static void TraceWarning(string switchName, string message)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Warning, switchName, null, message, null);
        }


        [Conditional("TRACE")]
        public static void TraceWarning(string message)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Warning, null, null, message, null);
        }
        #region :: Conditional ::

        [Conditional("TRACE")]
        public static void TraceWarning(bool conditional, string switchName, string category, string message, string detailMessage)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Warning, switchName, category, message, detailMessage);
        }

        [Conditional("TRACE")]
        public static void TraceWarning(bool conditional, string switchName, string category, string message)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Warning, switchName, category, message, null);
        }

        [Conditional("TRACE")]
        public static void TraceWarning(bool conditional, string switchName, string message)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Warning, switchName, null, message, null);
        }


        [Conditional("TRACE")]
        public static void TraceWarning(bool conditional, string message)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Warning, null, null, message, null);
        }
        #endregion
        #endregion

        #region TraceError
        /// <summary>
        /// Error is the lowest level above Off, so these messages pass any switch that is not Off.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceError(string switchName, string category, string message, string detailMessage)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Error, switchName, category, message, detailMessage);
        }

        [Conditional("TRACE")]
        public static void TraceError(string switchName, string category, string message)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Error, switchName, category, message, null);
        }

        [Conditional("TRACE")]
        public static void TraceError(string switchName, string message)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Error, switchName, null, message, null);
        }

        [Conditional("TRACE")]
        public static void TraceError(string message)
        {
            WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Error, null, null, message, null);
        }
        #region :: Conditional ::

        [Conditional("TRACE")]
        public static void TraceError(bool conditional, string switchName, string category, string message, string detailMessage)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Error, switchName, category, message, detailMessage);
        }

        [Conditional("TRACE")]
        public static void TraceError(bool conditional, string switchName, string category, string message)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Error, switchName, category, message, null);
        }

        [Conditional("TRACE")]
        public static void TraceError(bool conditional, string switchName, string message)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Error, switchName, null, message, null);
        }


        [Conditional("TRACE")]
        public static void TraceError(bool conditional, string message)
        {
            if (conditional)
                WriteInTrace(TraceManager.TraceRecordType.Message, TraceLevel.Error, null, null, message, null);
        }
        #endregion
        #endregion

        #region :: TraceMethod ::

        /// <summary>
        /// Records a Method entry at Info level with a fixed message. With TRACE_ADVANCED defined,
        /// the written line names the method that called TraceMethod.
        /// </summary>
        [Conditional("TRACE_ADVANCED")]
        public static void TraceMethod()
        {
            WriteInTrace(TraceManager.TraceRecordType.Method, TraceLevel.Info, null, null, "Trace Method", null);
        }

        [Conditional("TRACE_ADVANCED")]
        public static void TraceMethod(string switchName)
        {
            WriteInTrace(TraceManager.TraceRecordType.Method, TraceLevel.Info, switchName, null, "Trace Method", null);
        }

        [Conditional("TRACE_ADVANCED")]
        public static void TraceMethod(string switchName, string category)
        {
            WriteInTrace(TraceManager.TraceRecordType.Method, TraceLevel.Info, switchName, category, "Trace Method", null);
        }

        #endregion
        /// <summary>
        /// Common path of all public helpers: it normalises the inputs, drops the message if its
        /// level exceeds the switch level, then builds and writes the line. TraceLevel orders
        /// Off=0, Error=1, Warning=2, Info=3, Verbose=4, so with a switch at Warning an Error
        /// passes and an Info is dropped.
        /// </summary>
        [Conditional("TRACE")]
        private static void WriteInTrace(TraceManager.TraceRecordType recordType, TraceLevel level, string switchName, string category, string message, string detailMessage)
        {
            if (message == null)
                message = " - ";
            // An empty name shares the General switch, so these messages are filtered by General's
            // level.
            if (string.IsNullOrEmpty(switchName))
                switchName = "General";

            //Valida se a prioridade da mensagem é maior que a habilitada nas configurações do arquivo de  config da aplicacao
            if (level > GetTraceSwitch(switchName)) return;

            // This runs after the level check, so filtered messages skip it; "(Unknown)" is the
            // same default that TraceRecord gives Category.
            if ((category == null) || (category.Length < 1))
                category = "(Unknown)";

            //Monta a mensagem final de trace
            StringBuilder stringRecord = new StringBuilder();
            // Fields follow the order TraceRecord.Fill reads from its fifth field on. Example:
            // TraceWarning("Db", "Open", "timeout") called from NS.Foo.Bar at depth 3 gives
            // "Trace.Message; Warning; Db; Open; timeout; ; NS.Foo.Bar(); 3;".
            stringRecord.Append("Trace." + recordType + "; ");
            stringRecord.Append(level.ToString() + "; ");
            stringRecord.Append(switchName + "; ");
            stringRecord.Append(category + "; ");
            stringRecord.Append(message + "; ");

            // A missing detail still leaves an empty field, keeping the method name and depth at
            // fixed positions.
            if (detailMessage != null)
                stringRecord.Append(detailMessage + "; ");
            else
                stringRecord.Append("; ");

            // This call is removed at compile time without TRACE_ADVANCED; the line then ends
            // right after the detail field.
            AddMethodDescription(stringRecord);

            stringRecord.Append(";");

            // Reaches every listener configured for Trace.
            System.Diagnostics.Trace.WriteLine(stringRecord.ToString());
        }

        /// <summary>
        /// Kept as its own method so the Conditional attribute can drop the stack lookup. Its frame
        /// is one of the four that GetMethodDescription skips, so adding or removing a call level
        /// between here and the public helpers shifts that index.
        /// </summary>
        [Conditional("TRACE_ADVANCED")]
        private static void AddMethodDescription(StringBuilder stringRecord)
        {
            stringRecord.Append(GetMethodDescription());
        }

        private static string GetMethodDescription()
        {
            string methodDescription;

            try
            {
                // Frames from index 0 are GetMethodDescription, AddMethodDescription,
                // WriteInTrace, the public helper, and then the code that called the helper.
                StackTrace st = new StackTrace();

                //Ignora Trace.Write, TraceManager.WriteInTrace, TraceManager.AddMethodDescription e TraceManager.GetMethodDescription.
                if (st.FrameCount >= 5)
                {
                    System.Reflection.MethodBase mb = st.GetFrame(4).GetMethod();
                    // The depth is the number of frames below the caller and serves as
                    // indentation: with 8 frames the caller is at depth 3. The output has the form
                    // "Type.Method(); depth", so it fills two fields.
                    methodDescription = mb.ReflectedType.FullName + "." + mb.Name + "(); " + (st.FrameCount - 5);
                }
                else
                {
                    // There are too few frames to reach a caller; the placeholder keeps the same
                    // two-field shape with depth 0.
                    methodDescription = "Error Get Method;0";
                }
            }
            catch
            {
                // Any exception while inspecting the stack gives the same placeholder, so building
                // the description never stops the trace write.
                methodDescription = "Error Get Method;0";
            }

            return methodDescription;
        }

        /// <summary>
        /// Returns the current level of the named switch, creating and caching the switch on first
        /// use. The lock keeps concurrent first uses of one name from adding it twice.
        /// </summary>
        private static TraceLevel GetTraceSwitch(string switchName)
        {
            lock (_traceSwitchs)
            {
                if (_traceSwitchs.ContainsKey(switchName))
                    return _traceSwitchs[switchName].Level;

                // A name with no config entry takes All's level. With All at Warning, a new switch
                // "Db" is at Warning; with All Off, nothing on "Db" is written, whereas General
                // would still default to Verbose.
                TraceSwitch newTraceSwitch = new TraceSwitch(switchName, switchName, _switchAll.Level.ToString());
                _traceSwitchs.Add(switchName, newTraceSwitch);
                return newTraceSwitch.Level;
            }
        }
    }
}
