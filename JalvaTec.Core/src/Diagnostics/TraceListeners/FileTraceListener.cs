using System;
using System.Diagnostics;
using System.IO;
using JalvaTec.Core.Logs;
using System.Windows.Forms;
using System.Threading;
using System.Web;

namespace JalvaTec.Core.Diagnostics.TraceListeners
{
    /// <summary>
    /// Gera um TraceListener que grava LOG em arquivo.
    /// </summary>
    public class FileTraceListener : TraceListener
    {
        #region Fields

        /// <summary>
        /// Identifies the default file extension.
        /// </summary>
        public const string FileExtensionDefault = "ndt";

        /// <summary>
        /// Folder always ends with a directory separator, so PathFile and the write path are built by
        /// plain concatenation.
        /// </summary>
        private string _pathFolder;
        private string _fileName;
        private string _fileExtension;
        private bool _splitFileDay;
        private bool _splitFileHour;
        private bool _splitFileProcessID;
        private bool _splitFileThreadID;
        private bool _lockFile;

        private System.IO.StreamWriter _fileWriter;
        private int _currentSplitDay;
        private int _currentSplitHour;
        private string _currentPathFileWrite;
        private bool _wasLogErrorWrite;

        /// <summary>
        /// Set once by EnsureInitializeListener; until then the public getters and WriteLine
        /// trigger reading the config attributes.
        /// </summary>
        private bool _initializedAttributes;
        
        #endregion

        #region Public properties

        /// <summary>
        /// Define o caminho do arquivo onde este listener ira gravar o log. Este valo pode ser o diretório onde
        /// será gravado o log ou o diretório mais o nome do arquivo, como uma extensão.
        /// </summary>
        /// <remarks>
        /// Este listener cria diretórios de acordo com o valor passado neste campo, se continuar dando erro ao
        /// criar ou acessar a pasta definida agui, a pasta Traces será criada diretamente no diretório do 
        /// executável do sistema.
        /// </remarks>
        public string PathFile
        {
            // Reading this getter can run the whole initialization, including writing the first
            // trace line.
            get
            {
                EnsureInitializeListener();

                return _pathFolder + _fileName + "." + _fileExtension;
            }
            set
            {
                try
                {
                    // Clearing the cached write path forces GetPathFileWrite to rebuild the file
                    // name with the new folder and name.
                    _currentPathFileWrite = null;
                    _fileExtension = FileExtensionDefault;

                    // define caminho e nome do arquivo padrão.
                    if (HttpContext.Current != null)
                    {
                        // Under ASP.NET the default goes under the bin folder and the file is
                        // always named "Trace".
                        _pathFolder = Path.Combine(System.Web.HttpRuntime.BinDirectory, "Traces") + Path.DirectorySeparatorChar;
                        _fileName = "Trace";
                    }
                    else
                    {
                        _pathFolder = Path.Combine(Application.StartupPath, "Traces") + Path.DirectorySeparatorChar;
                        int posLastSlash = Application.ExecutablePath.LastIndexOf(Path.DirectorySeparatorChar);
                        int posIni = Application.ExecutablePath.LastIndexOf('.', Application.ExecutablePath.Length - 1);
                        // Searches for a second dot before the last one, so a name like "app.exe"
                        // or "app.vshost.exe" keeps only the text between that dot (or the last
                        // separator) and the end. Example: for "C:\Bin\App.exe" posIni falls back
                        // to the separator and the name becomes "App.exe".
                        posIni = Application.ExecutablePath.LastIndexOf('.', Application.ExecutablePath.Length - (Application.ExecutablePath.Length - posIni + 2));
                        // With no earlier dot the name starts right after the last separator.
                        if (posIni < posLastSlash) posIni = posLastSlash;
                        _fileName = Application.ExecutablePath.Substring(posIni + 1);
                    }
                    // An empty or null value keeps the defaults chosen above.
                    if (value != null && value.Length > 0)
                    {
                        // A value ending in a separator is a folder only; the default name and
                        // extension stay.
                        if (value.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            _pathFolder = value;
                        }
                        else
                        {
                            int posIni = -1;
                            int posFim = -1;
                            // With no separator posIni stays 0, so the default folder is kept and
                            // the whole value is treated as name plus extension.
                            if ((posIni = value.LastIndexOf(Path.DirectorySeparatorChar) + 1) > 0)
                                _pathFolder = value.Substring(0, posIni);

                            // Looks for the last dot only after the folder part, so dots in
                            // directory names are ignored. Example: "C:\Logs\app.log" gives folder
                            // "C:\Logs\", name "app", extension "log".
                            if ((posFim = value.LastIndexOf('.', value.Length - 1, value.Length - 1 - posIni)) > 0)
                                _fileExtension = value.Substring(posFim + 1);
                            else
                                posFim = value.Length;

                            // A one-character or empty name is ignored and the default name kept.
                            if (posIni < posFim - 1)
                                _fileName = value.Substring(posIni, posFim - posIni);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.PublishCoreEvent("Erro ao criar PathFile (Folder,FileName e Extension): " +
                                               ex.Message, EventLogEntryType.Warning);
                }
                finally
                {
                    // Verificar falha ao criar diretório
                    if (!Directory.Exists(_pathFolder))
                    {
                        // Runs even after a parsing failure, so a usable folder is always
                        // attempted.
                        try
                        {
                            Directory.CreateDirectory(_pathFolder);
                        }
                        catch (Exception exDir)
                        {
                            // Tentar criar diretorio Traces na pasta atual
                            bool erro = true;
                            // Falls back first to a Traces folder next to the executable, unless
                            // that was the folder that just failed.
                            if (_pathFolder.ToLower() != (Path.Combine(Application.StartupPath, "Traces") + Path.DirectorySeparatorChar).ToLower())
                            {
                                _pathFolder = Path.Combine(Application.StartupPath, "Traces") + Path.DirectorySeparatorChar;
                                if (!Directory.Exists(_pathFolder))
                                {
                                    try
                                    {
                                        Directory.CreateDirectory(_pathFolder);
                                    }
                                    catch
                                    {
                                        // Here "erro" false means the fallback failed too; the
                                        // temp folder is then used.
                                        erro = false;
                                    }
                                }
                            }
                            else
                            {
                                erro = false;
                            }

                            // definir temp caso não consiga acesso a outra pasta
                            if (!erro)
                            {
                                // GetTempPath already ends in a separator.
                                _pathFolder = System.IO.Path.GetTempPath();
                            }

                            LogHelper.PublishCoreEvent("Erro ao criar Diretório. Detalhes do erro: " + exDir.Message + "\r\n" + 
                                                       "\r\nDiretório padrão foi definido: " + _pathFolder, EventLogEntryType.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Define ou retorna se para cada dia será criado um novo arquivo de Log, este campo concatena
        /// no nome do arquivo a data atual no padrão: {Ano}-{Mes}-{Dia}.
        /// </summary>
        /// <remarks>
        /// Cuidado: Este listener criará varios arquivos no diretório definido com = de dias), o valor
        /// default é: False.
        /// </remarks>
        public bool SplitFileDay
        {
            get
            {
                EnsureInitializeListener();
                return _splitFileDay;
            }
            set { _splitFileDay = value; }
        }

        /// <summary>
        /// Define ou retorna se para cada hora será criado um novo arquivo de Log, este campo concatena
        /// no nome do arquivo a data atual no padrão: {Ano}-{Mes}-{Dia}h{Hora}.
        /// </summary>
        /// <remarks>
        /// Cuidado: Este listener criará varios arquivos no diretório definido com 
        /// (ou 48 se for selecionado SplitFileHour e SplitFileDay), o valor default desta propriedade é: False.
        /// </remarks>
        public bool SplitFileHour
        {
            get
            {
                EnsureInitializeListener();
                return _splitFileHour;
            }
            set { _splitFileHour = value; }
        }

        /// <summary>
        /// Este campo concatena no nome do arquivo o ID do processo atual.
        /// </summary>
        public bool SplitFileProcessID
        {
            get
            {
                EnsureInitializeListener();
                return _splitFileProcessID;
            }
            set { _splitFileProcessID = value; }
        }

        /// <summary>
        /// Este campo concatena no nome do arquivo o ID do processo e o ID da thead atual, ao definir este
        /// campo como True, automaticamente este listener definirá LockFile como False.
        /// </summary>
        public bool SplitFileThreadID
        {
            get
            {
                EnsureInitializeListener();
                return _splitFileThreadID;
            }
            set
            {
                _splitFileThreadID = value; 
                // Per-thread files cannot share one locked writer, so thread splitting turns
                // locking off.
                if (_splitFileThreadID) _lockFile = false;
            }
        }

        /// <summary>
        /// Selecione este valor caso deseja que o listener trave o arquivo o qual esta gravando
        /// para escrita dificultando o acesso por outros programas.
        /// </summary>
        /// <remarks>
        /// Cuidado: Definir este campo para true acarretará em queda de desempenho e travamento do arquivo
        /// de Log, retornando erro ao tentar efetuar leitura por outros programas, é recomendado ao um programa
        /// legado que necessite de somente um processo aguardar a escrita do log definindo esta campo como 
        /// True/1/Yes.
        /// </remarks>
        public bool LockFile
        {
            get
            {
                return _lockFile;
            }
            set
            {
                // Keeps LockFile false while thread splitting is on, whatever order the attributes
                // are set in.
                if (_splitFileThreadID)
                {
                    _lockFile = false;
                    return;
                }
                _lockFile = value;
            }
        }
        #endregion

        #region TraceListener impl {XX}

        protected override string[] GetSupportedAttributes()
        {
            return new string[] { "PathFile", "SplitFileDay", "SplitFileHour", "SplitFileProcessID", 
                                  "SplitFileThreadID", "LockFile" };
        }

        /// <summary>
        /// Attribute names from the config file are matched without regard to case. Any conversion
        /// error returns the default.
        /// </summary>
        private T GetAttributeValue<T>(string name, T defaultValue)
        {
            name = name.ToLower();

            try
            {
                foreach (System.Collections.DictionaryEntry item in Attributes)
                {
                    if (item.Key.ToString().ToLower() == name)
                    {
                        string valueString = item.Value.ToString().Trim();
                        // A value starting with a digit counts as true only when it is exactly
                        // "1"; other text goes through bool parsing, e.g. "True".
                        if (typeof(T) == typeof(bool))
                        {
                            // converter int 1 ou string "1" para true
                            if (char.IsNumber(item.Value.ToString(), 0))
                                return (T)((object)valueString.Equals("1"));
                            else
                                return (T)Convert.ChangeType(valueString, typeof(bool));
                        }
                        else
                        {
                            return (T)Convert.ChangeType(valueString, typeof(T));
                        }
                    }
                }
            }
            catch { }

            return defaultValue;
        }

        #endregion

        /// <summary>
        /// Cria uma nova instancia de TraceListener que grava em arquivo de texto.
        /// </summary>
        public FileTraceListener()
            : base()
        {

        }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        #region TraceListener members

        /// <summary>
        /// Escreve uma mensagem na saída de Log.
        /// </summary>
        /// <param name="message">Mensagem a ser gravada no log.</param>
        public override void Write(string message)
        {
            // mesmo método...
            WriteLine(message);
        }

        /// <summary>
        /// Escreve uma mensagem na saída de Log adicionando um caracter de nova linha ao final.
        /// </summary>
        /// <param name="message">Mensagem a ser gravada no log.</param>
        public override void WriteLine(string message)
        {
            // Initialization itself calls WriteLine; the flag is set first, so that inner call
            // does not recurse.
            EnsureInitializeListener();

            try
            {
                bool wasChanged;
                string pathFileWrite = GetPathFileWrite(out wasChanged);

                // Locked mode keeps one writer open on the current file and reopens it only when
                // the file name changes.
                if (_lockFile)
                {
                    if (wasChanged || _fileWriter == null)
                    {
                        if (_fileWriter != null)
                        {
                            _fileWriter.Dispose();
                            _fileWriter = null;
                        }

                        _fileWriter = new StreamWriter(pathFileWrite, true);
                    }

                    _fileWriter.WriteLine(TraceListenerUtil.GetFormatedMessage(message, false));
                    // Flushing each line keeps the file current even though the writer stays open.
                    _fileWriter.Flush();
                }
                else
                {
                    // Unlocked mode opens, appends and closes per call, so other programs can read
                    // the file between writes.
                    File.AppendAllText(pathFileWrite, TraceListenerUtil.GetFormatedMessage(message + "\r\n", false));
                }
            }
            catch (Exception ex)
            {
                // Only the first write failure is published, so a broken path does not flood the
                // event log.
                if (!_wasLogErrorWrite)
                {
                    _wasLogErrorWrite = true;
                    LogHelper.PublishCoreEvent("Não foi possível escrever com FileTraceListener: " +
                                               ex.Message, EventLogEntryType.Warning);
                }
            }
        }

        /// <summary>
        /// Fecha o arquivo atual.
        /// </summary>
        public override void Close()
        {
            if (_fileWriter != null)
            {
                _fileWriter.Dispose();
                _fileWriter = null;
            }

            base.Close();
        }
        #endregion

        #region Internal

        /// <summary>
        /// Obtem o nome do arquivo que deverá ser escrito.
        /// </summary>
        /// <param name="wasChanged">
        /// Identifica se o arquivo a ser escrico sofreu alteração de acordo com o tipo de Split selecionado.
        /// </param>
        /// <returns></returns>
        private string GetPathFileWrite(out bool wasChanged)
        {
            // Day is compared along with hour, so the same hour on another day still opens a new
            // file.
            if (_splitFileHour)
                wasChanged = _currentSplitHour != DateTime.Now.Hour || _currentSplitDay != DateTime.Now.Day;
            else if (_splitFileDay)
                wasChanged = _currentSplitDay != DateTime.Now.Day;
            else
                wasChanged = false;

            // The first call always builds a path, and the caller then sees it as changed.
            if (wasChanged || _currentPathFileWrite == null)
            {
                wasChanged = true;
                _currentSplitHour = DateTime.Now.Hour;
                _currentSplitDay = DateTime.Now.Day;

                string partOfName;
                // Without day or hour splitting, the name takes the time down to the second at the
                // first write and is reused until PathFile is set again.
                if (_splitFileHour)
                    partOfName = DateTime.Now.ToString("yyyy-MM-dd'h'HH");
                else if (_splitFileDay)
                    partOfName = DateTime.Now.ToString("yyyy-MM-dd");
                else
                    partOfName = DateTime.Now.ToString("yyyy-MM-dd'h'HH'm'mm's'ss");

                // Thread splitting implies the process ID is also in the name.
                if (_splitFileProcessID || _splitFileThreadID)
                    _currentPathFileWrite = _pathFolder + _fileName + "_" + partOfName + "_" + Process.GetCurrentProcess().Id.ToString();
                else
                    _currentPathFileWrite = _pathFolder + _fileName + "_" + partOfName;

                // With thread splitting the extension is added after the thread ID on each call.
                // Example: "App_2024-01-05h09_1234-7.ndt".
                if (!_splitFileThreadID)
                    _currentPathFileWrite += "." + _fileExtension;
            }

            if (_splitFileThreadID)
                return _currentPathFileWrite + "-" + Thread.CurrentThread.ManagedThreadId.ToString() + "." + _fileExtension;
            else
                return _currentPathFileWrite;
        }

        #endregion

        #region Initialize and Atributes

        #region Private

        private void InitializeListener()
        {
            // PathFile goes first; LockFile goes after SplitFileThreadID so thread splitting can
            // force it off.
            PathFile = GetAttributeValue<string>("PathFile", null);
            SplitFileDay = GetAttributeValue<bool>("SplitFileDay", false);
            SplitFileHour = GetAttributeValue<bool>("SplitFileHour", false);
            SplitFileProcessID = GetAttributeValue<bool>("SplitFileProcessID", false);
            SplitFileThreadID = GetAttributeValue<bool>("SplitFileThreadID", false);
            LockFile = GetAttributeValue<bool>("LockFile", false);
        }

        private object _sync = new object();

        /// <summary>
        /// Double-checked lock so concurrent first writes initialize only once.
        /// </summary>
        private void EnsureInitializeListener()
        {
            if (!_initializedAttributes)
            {
                lock (_sync)
                {
                    if (!_initializedAttributes)
                    {
                        InitializeListener();
                        // Must be true before the WriteLine below, which would otherwise re-enter
                        // this method.
                        _initializedAttributes = true;

                        // imprimir primeira linha do Trace
                        WriteLine(TraceListenerUtil.TraceInitializeMessage);
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
