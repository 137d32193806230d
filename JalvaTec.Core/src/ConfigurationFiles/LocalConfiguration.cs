using System;
using System.Configuration;
using System.IO;

namespace JalvaTec.Core.ConfigurationFiles
{
    public class LocalConfiguration : ConfigurationBase, ILocalConfiguration
    {
        /// <summary>
        /// This is replaced with a fresh Lazy on every Refresh, so the next read reloads the file.
        /// </summary>
        private static Lazy<KeyValueConfigurationCollection> localValues;
        /// <summary>
        /// The watcher is static and is created only once, so reloading does not add more handlers.
        /// </summary>
        private static FileSystemWatcher fileSystemWatcher = null;

        #region Singleton properties
        private static readonly Lazy<LocalConfiguration> lazy =
            new Lazy<LocalConfiguration>(() => new LocalConfiguration());

        /// <summary>
        /// Singleton Instance
        /// </summary>
        public static LocalConfiguration Instance { get { return lazy.Value; } }

        private LocalConfiguration()
        {
            localValues = new Lazy<KeyValueConfigurationCollection>(GetConfigurationValues);
        }
        #endregion

        private KeyValueConfigurationCollection GetConfigurationValues()
        {
            var localConfig = OpenLocalConfiguration();

            //Watcher definition for local config
            if (fileSystemWatcher == null)
            {
                fileSystemWatcher = CreateFileSystemWatcher(localConfig.FilePath, "*.config");
                fileSystemWatcher.Changed += (s, e) =>
                {
                    Refresh();
                    //server config must be refreshed once a change in local config affects it.
                    ServerConfiguration.Instance.Refresh();
                };
            }

            return localConfig.AppSettings.Settings;            
        }

        /// <summary>
        /// Refresh local configuration file data
        /// </summary>
        private void Refresh()
        {
            localValues = new Lazy<System.Configuration.KeyValueConfigurationCollection>(GetConfigurationValues);
        }
        
        /// <summary>
        /// Recupera o valor de uma chave de configuração local.
        /// </summary>
        /// <typeparam name="TResult">Tipo do valor da chave a ser recuperado.</typeparam>
        /// <param name="configKey">Chave de configuração correspondente ao valor a ser recuperado.</param>
        /// <param name="defaultValue">Valor default da chave de configuração.</param>
        /// <returns>valor da chave de configuração.</returns>
        public TResult GetValue<TResult>(Enum configKey, TResult defaultValue)
        {
            try
            {
                return this.GetValue(localValues.Value, configKey, defaultValue);
            }
            catch (Exception)
            {
                // Any failure, including a bad conversion of a value that is present, ends here.
                // The default is then added only if the key is missing, and any error during that
                // write is ignored.
                try
                {
                    //If configuration key doesn't exist, add it.
                    AddValue(OpenLocalConfiguration(), configKey, defaultValue.ToString());
                }
                catch { }
                
                return defaultValue; 
            }
        }

        /// <summary>
        /// Altera o valor de uma chave de configuração local.
        /// </summary>
        /// <param name="configKey">Chave de configuração a ser alterada.</param>
        /// <param name="value">Novo valor</param>
        public void SetValue(Enum configKey, string value)
        {
            SetValue(OpenLocalConfiguration(), configKey, value);
        }

        /// <summary>
        /// Altera o valor de uma chave de configuração local.
        /// </summary>
        /// <param name="configKey">Chave de configuração a ser alterada.</param>
        /// <param name="value">Novo valor</param>
        public void SetValue(Enum configKey, bool value)
        {
            SetValue(configKey, value.ToString());
        }
    }
}
