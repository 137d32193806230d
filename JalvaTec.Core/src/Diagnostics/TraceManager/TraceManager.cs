using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Text;


namespace JalvaTec.Core.Diagnostics.TraceManager
{
    /// <summary>
    /// Classe encarrgeda de abrir/salvar arquivo de texto com registros de Trace
    /// </summary>
    public class TraceFile
    {
        /// <summary>
        /// Registros do trace - arquivo atual
        /// </summary>
        private List<TraceRecord> _records;

        /// <summary>
        /// Localizacao do arquivo de trace.
        /// </summary>
        private string _pathFile;

        /// <summary>
        /// Obtém ou define o caminho do arquivo de trace
        /// </summary>
        /// <value>
        /// Caminho do Arquivo
        /// </value>
        public string PathFile
        {
            get { return _pathFile; }
            set { _pathFile = value; }
        }

        /// <summary>
        /// Obtém ou define registros do arquivo de trace
        /// </summary>
        /// <value>
        /// A lista de registros.
        /// </value>
        public List<TraceRecord> Records
        {
            get { return _records; }
            set { _records = value; }
        }

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="TraceFile"/>.
        /// </summary>
        public TraceFile()
        {
            _records = new List<TraceRecord>();
        }

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="TraceFile"/>.
        /// </summary>
        /// <param name="pathFile">Caminho do arquivo.</param>
        public TraceFile(string pathFile)
        {
            _records = new List<TraceRecord>();
            _pathFile = pathFile;
        }
        /// <summary>
        /// Faz o salvamento do arquivo de trace.
        /// </summary>
        public void Save()
        {
            Save(true);
        }

        /// <summary>
        /// Faz o salvamento do arquivo de trace.
        /// </summary>
        /// <param name="overwrite">Se true sobreescreve o arquivo existente.</param>
        public void Save(bool overwrite)
        {
            StreamWriter streamWriteFile = null;
            try
            {
                
                // With overwrite false, saving to an existing file fails, so the append mode below
                // only ever writes to a new file. With overwrite true, the file is truncated.
                if (!overwrite && System.IO.File.Exists(_pathFile))
                    throw new ApplicationException("Arquivo já existente!");

                streamWriteFile = new StreamWriter(_pathFile, !overwrite);

                foreach (TraceRecord record in _records)
                {

                    StringBuilder stringRecord = new StringBuilder();

                    // Only the time of day is written, so the date is lost and Load rebuilds
                    // intervals modulo one day. Every field ends in ";", so splitting gives 13
                    // items and Fill reads the method name and depth. No field may itself contain
                    // ';', or later fields shift.
                    stringRecord.Append(record.DateTime.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + ";");
                    stringRecord.Append(record.ProcessID + ";");
                    stringRecord.Append(record.ThreadID + "; ");
                    stringRecord.Append(record.EntryAssemblyName + "; ");

                    stringRecord.Append("Trace." + record.RecordType + "; ");
                    stringRecord.Append(record.Level + "; ");
                    stringRecord.Append(record.SwitchName + "; ");
                    stringRecord.Append(record.Category + "; ");
                    stringRecord.Append(record.Message + "; ");
                    stringRecord.Append(record.MessageDetails + "; ");


                    stringRecord.Append(record.MethodName + "; ");
                    stringRecord.Append(record.IndentStackFrame + "; ");


                    streamWriteFile.WriteLine(stringRecord.ToString());
                }

                streamWriteFile.Flush();
            }

            catch (Exception ex)
            {
                // Every failure, including the existing-file check, surfaces as FileLoadException
                // with the original as inner exception.
                throw new FileLoadException("Não foi possível salvar arquivo: " + ex.Message, _pathFile, ex);
            }
            finally
            {
                if (streamWriteFile != null)
                {
                    streamWriteFile.Close();
                    streamWriteFile.Dispose();
                }
            }
        }

        /// <summary>
        /// Carrega o arquivo de trace atual e popula a lista de registro.
        /// </summary>
        public void Load()
        {

            try
            {

                // FileShare.ReadWrite lets this read a file that another process is still writing.
                // Records are appended to the current list, so loading twice duplicates them. The
                // first new record's interval is then measured from the last old one.
                using (StreamReader reader = new StreamReader(new FileStream(_pathFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    while (!reader.EndOfStream)
                    {
                        // Wrap example: 23:59:59.900 followed by 00:00:00.100 differs by minus
                        // 23:59:59.800; adding one day gives 200 ms. IntervalTime falls on the
                        // first day, so its TimeOfDay holds the interval. The first record keeps
                        // DateTime(0).
                        _records.Add(new TraceRecord(reader.ReadLine()));

                        // Só a hora do dia é gravada: um horário menor que o anterior é do dia seguinte.
                        if (_records.Count > 1)
                            _records[_records.Count - 1].IntervalTime = new DateTime((_records[_records.Count - 1].DateTime.Subtract(_records[_records.Count - 2].DateTime).Ticks + TimeSpan.TicksPerDay) % TimeSpan.TicksPerDay);
                    }
                }
            }
            catch (Exception ex)
            {
                // A malformed line stops loading, and the records read before it stay in Records.
                throw new ApplicationException("Não foi possível carregar arquivo: " + ex.Message, ex);
            }

        }

    }

    [Serializable()]
    public class TraceRecord
    {
        /// <summary>
        /// -1 remains only where Fill does not reach the field, such as the depth on lines with 11
        /// or fewer items. The switch and category defaults match what TraceHelper substitutes for
        /// missing values.
        /// </summary>
        private int _processID = -1;
        private int _threadID = -1;
        private string _switchName = "General";
        private string _category = "(Unknown)";
        private int _indentStackFrame = -1;
        private TraceLevel _level = TraceLevel.Info;
        private DateTime _intervalTime = new DateTime(0);

        #region :: Properties ::
        private DateTime _dateTime;
        private TraceRecordType _recordType;
        private string _message;
        private string _messageDetails;
        private string _methodName;
        private string _entryAssemblyName;
        public string EntryAssemblyName
        {
            get { return _entryAssemblyName; }
            set { _entryAssemblyName = value; }
        }

        public string MessageDetails
        {
            get { return _messageDetails; }
            set { _messageDetails = value; }
        }

        public TraceLevel Level
        {
            get { return _level; }
            set { _level = value; }
        }


        /// <summary>
        /// Obtém ou define a data quando o registro foi gerado.
        /// </summary>
        /// <value>
        /// Data e hora quando o registro foi criado.
        /// </value>
        public DateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }

        /// <summary>
        /// Obtém ou define o tipo do registro.
        /// </summary>
        /// <value>
        /// Tipo do registro.
        /// </value>
        public TraceRecordType RecordType
        {
            get { return _recordType; }
            set { _recordType = value; }
        }

        /// <summary>
        /// Obtém ou define o ID do processo da aplicaação que gerou o trace.
        /// </summary>
        /// <value>
        /// ID do processo.
        /// </value>
        public int ProcessID
        {
            get { return _processID; }
            set { _processID = value; }
        }
        /// <summary>
        /// Obtém ou define o ID da Thread da aplicação que gerou o trace.
        /// </summary>
        /// <value>
        /// ID da thread.
        /// </value>
        public int ThreadID
        {
            get { return _threadID; }
            set { _threadID = value; }
        }

        /// <summary>
        /// Obtém ou define o nome da categoria do trace.
        /// </summary>
        /// <value>
        /// Nome da catagoria.
        /// </value>
        public string SwitchName
        {
            get { return _switchName; }
            set { _switchName = value; }
        }

        /// <summary>
        /// Obtém ou define a categoria do trace referente ao módulo da aplicação o com o funcionalidade do sistema.
        /// </summary>
        /// <value>
        /// Categoria.
        /// </value>
        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }
        /// <summary>
        /// Obtém ou define a mensagem do trace.
        /// </summary>
        /// <value>
        /// Mesagem.
        /// </value>
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        /// <summary>
        /// Obtém ou define o nome do método que gerou o trace.
        /// </summary>
        /// <value>
        /// Nome do método.
        /// </value>
        public string MethodName
        {
            get { return _methodName; }
            set { _methodName = value; }
        }
        /// <summary>
        /// Obtém ou define a indentação do método na pilha de chamadas.
        /// </summary>
        /// <value>
        /// Indentação.
        /// </value>
        public int IndentStackFrame
        {
            get { return _indentStackFrame; }
            set { _indentStackFrame = value; }
        }

        /// <summary>
        /// Obtém ou define o tempo entre o registro do trace anterior.
        /// </summary>
        /// <value>
        /// Tempo entre a execução do metodo anterior.
        /// </value>
        public DateTime IntervalTime
        {
            get { return _intervalTime; }
            set { _intervalTime = value; }
        }

        #endregion

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="TraceRecord"/>.
        /// </summary>
        public TraceRecord()
        {
        }

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="TraceRecord"/>.
        /// </summary>
        /// <param name="recordString">Registro obtido do arquivo de trace.</param>
        public TraceRecord(string recordString)
        {
            Fill(recordString);
        }

        /// <summary>
        /// Preenche os dados do registro do trace a aprtir do registro obtido no arquivo de trace
        /// </summary>
        /// <param name="recordString">Registro obtido do arquivo de trace</param>
        public void Fill(string recordString)
        {
            // Expected layout: 0 time, 1 process, 2 thread, 3 assembly, 4 "Trace.<type>", 5 level,
            // 6 switch, 7 category, 8 message, 9 details, 10 method, 11 depth. A line with no ';'
            // is rejected at once. A shorter line fails on a missing index and is rethrown below
            // as ArgumentOutOfRangeException. Fields assigned before a failure keep their new
            // values.
            string[] items = recordString.Split(';');

            if (items.Length <= 1)
                throw new ArgumentOutOfRangeException("recordString", recordString, "Registro de trace não é válido");

            try
            {

                // Only a time is parsed, so the date part is the current date and only time-of-day
                // comparisons between records are meaningful.
                _dateTime = DateTime.ParseExact(items[0], "HH:mm:ss.fff", new CultureInfo("pt-BR", true));
                _processID = int.Parse(items[1]);
                _threadID = int.Parse(items[2]);
                _entryAssemblyName = items[3].Trim();

                if (items[4].Trim().StartsWith("Trace."))
                {
                    // Substring(6) drops "Trace.", so "Trace.Method" yields Method.
                    _recordType = (TraceRecordType)Enum.Parse(typeof(TraceRecordType), items[4].Trim().Substring(6));
                    _level = (TraceLevel)Enum.Parse(typeof(TraceLevel), items[5]);
                    _switchName = items[6].Trim();
                    _category = items[7].Trim();
                    _message = items[8].Trim();
                    _messageDetails = items[9].Trim();

                    // Method and depth are read only when the line has at least 12 items. An
                    // unparsable depth becomes 0, not -1, because TryParse sets its output on
                    // failure.
                    if (items.Length > 11)
                    {
                        _methodName = items[10].Trim();
                        int.TryParse(items[11].Trim(), out _indentStackFrame);
                    }
                }
                else
                {
                    // A line without the "Trace." marker keeps everything from field 4 on as the
                    // message, rejoined with ';'. The trims remove the spaces around each
                    // separator.
                    _recordType = TraceRecordType.SystemTrace;
                    this.Message = items[4].Trim();
                    for (int iWord = 5; iWord < items.Length; iWord++)
                        this.Message += ";" + items[iWord].Trim();

                }
            }
            catch (Exception ex)
            {

                throw new ArgumentOutOfRangeException("recordString", recordString, "Registro de trace não é válido: " + ex.Message);

            }
        }
    }
}
