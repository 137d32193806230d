using System;
using System.Configuration;
using System.IO;

namespace JalvaTec.Core.ConfigurationFiles
{
    public class ServerConfiguration : ConfigurationBase, IServerConfiguration
    {
        /// <summary>
        /// The local file must hold this key with the path of the server configuration file.
        /// </summary>
        private const string TORMETRO_CONFIGFILE_KEY = "tormeTroConfigFile";
        private const string TORMETRO_CONFIGFILE_NAME = "tormeTro.config";

        private static Lazy<KeyValueConfigurationCollection> serverValues;
        private static FileSystemWatcher fileSystemWatcher = null;

        #region Singleton properties
        private static readonly Lazy<ServerConfiguration> lazy =
            new Lazy<ServerConfiguration>(() => new ServerConfiguration());

        public static ServerConfiguration Instance { get { return lazy.Value; } }

        /// <summary>
        /// Only the Lazy wrapper is built here; the files are first read on the first GetValue,
        /// and read again on the next one while a read fails.
        /// </summary>
        private ServerConfiguration() { serverValues = new Lazy<KeyValueConfigurationCollection>(GetConfigurationValues, System.Threading.LazyThreadSafetyMode.PublicationOnly);}
        #endregion

        private KeyValueConfigurationCollection GetConfigurationValues()
        {
            var serverConfig = OpenServerConfiguration(OpenLocalConfiguration());
            
            //Watcher definition for server config
            if (fileSystemWatcher == null)
            {
                fileSystemWatcher = CreateFileSystemWatcher(serverConfig.FilePath, "*.config");
                fileSystemWatcher.Changed += (s, e) => { Refresh(); };
            }

            return serverConfig.AppSettings.Settings;
        }

        /// <summary>
        /// Refresh server configuration file data
        /// </summary>
        public void Refresh()
        {
            serverValues = new Lazy<System.Configuration.KeyValueConfigurationCollection>(GetConfigurationValues, System.Threading.LazyThreadSafetyMode.PublicationOnly);
        }

        private Configuration OpenServerConfiguration(Configuration localConfig)
        {
            var serverConfig = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap()
            {
                ExeConfigFilename = GetConfigFileValue(localConfig)
            }, ConfigurationUserLevel.None);

            if (!serverConfig.HasFile)
                throw new FileNotFoundException(string.Format("Arquivo de configuração geral não encontrado: {0}", 
                    serverConfig.FilePath), TORMETRO_CONFIGFILE_NAME);
            return serverConfig;
        }

        private string GetConfigFileValue(Configuration localConfig)
        {
            try
            {
                // A missing key makes the indexer return null, and the resulting
                // NullReferenceException is rethrown as an ArgumentException that names this key.
                return localConfig.AppSettings.Settings[TORMETRO_CONFIGFILE_KEY].Value;
            }
            catch (Exception ex)
            {
                throw new ArgumentException(string.Format("Parâmetro '{0}' é obrigatório no arquivo de configuração local.", TORMETRO_CONFIGFILE_KEY), TORMETRO_CONFIGFILE_KEY, ex);
            }
        }

        /// <summary>
        /// Recupera o valor de uma chave de configuração da configuração em nível de servidor.
        /// </summary>
        /// <typeparam name="TResult">Tipo do valor da chave a ser recuperado.</typeparam>
        /// <param name="configKey">Chave de configuração correspondente ao valor a ser recuperado.</param>
        /// <param name="defaultValue">Valor default da chave de configuração.</param>
        /// <returns>valor da chave de configuração.</returns>
        public TResult GetValue<TResult>(Enum configKey, TResult defaultValue)
        {
            try
            {
                return this.GetValue(serverValues.Value, configKey, defaultValue);
            }
            catch (FileNotFoundException ex)
            {
                // Rethrowing with "throw ex" resets the stack trace. A missing file is passed on
                // to the caller rather than turned into the default value.
                throw ex;
            }
            catch (Exception ex)
            {
                //Se a exceção é de chave de configuração, nao é necessário tentar salvar a chave.
                if (ex is ArgumentException && (ex as ArgumentException).ParamName.Equals(TORMETRO_CONFIGFILE_KEY))
                    throw ex;

                // The default is written into the shared server file, not into the local one.
                try
                {
                    //Se a chave de configuração não existe, adiciona a chave na configuração global.
                    AddValue(OpenServerConfiguration(OpenLocalConfiguration()), configKey, defaultValue.ToString());
                }
                catch { }

                return defaultValue;
            }
        }

        /// <summary>
        /// Altera o valor de uma chave de configuração na configuração de servidor.
        /// </summary>
        /// <param name="configKey">Chave de configuração a ser alterada.</param>
        /// <param name="value">Novo valor</param>
        public void SetValue(Enum configKey, string value)
        {
            SetValue(OpenServerConfiguration(OpenLocalConfiguration()), configKey, value);
            Refresh();
        }

        /// <summary>
        /// Altera o valor de uma chave de configuração na configuração de servidor.
        /// </summary>
        /// <param name="configKey">Chave de configuração a ser alterada.</param>
        /// <param name="value">Novo valor</param>
        public void SetValue(Enum configKey, bool value)
        {
            SetValue(configKey, value.ToString());
        }
    }
}
