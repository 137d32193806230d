using System;
using System.Configuration;
using System.Linq;
using System.IO;

namespace JalvaTec.Core.ConfigurationFiles
{
    /// <summary>
    /// Base para implementar termintaçoes que fazem uso do app.config.
    /// </summary>
    public abstract class ConfigurationBase
    {
        /// <summary>
        /// Recupera o local configuration file associado ao executavel
        /// e garante que o diretorio atual do executavel seja o diretorio onde 
        /// o executavel esta contido.
        /// </summary>
        /// <returns></returns>
        protected Configuration OpenLocalConfiguration()
        {
            // OpenExeConfiguration resolves paths relative to the current directory, so it is
            // first set to the application base directory.
            System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            
            // The empty path opens the configuration of the running executable itself.
            var localConfig = ConfigurationManager.OpenExeConfiguration("");
            if (!localConfig.HasFile)
                throw new FileNotFoundException(string.Format("Arquivo de configuração local não encontrado: {0}", 
                    localConfig.FilePath), "app.config");
            return localConfig;
        }

        /// <summary>
        /// Instancia e configura um watcher para alteração do arquivo apontado na propriedade filePath
        /// </summary>
        /// <param name="filePath">Arquivo para ser configurado no watcher</param>
        /// <param name="filter">Filtro do watcher</param>
        protected FileSystemWatcher CreateFileSystemWatcher(string filePath, string filter)
        {
            //Inicia o watcher para o diretorio onde estão os arquivos dos apps (dll e config)
            var watchDir = new FileInfo(filePath);
            // Only LastWrite changes raise events. An editor save may fire Changed more than once.
            return new FileSystemWatcher(watchDir.DirectoryName, filter) { EnableRaisingEvents = true, 
                NotifyFilter = NotifyFilters.LastWrite };
        }

        protected T GetValue<T>(KeyValueConfigurationCollection configurationValues, Enum configKey, T defaultValue)
        {
            // defaultValue is not used here. A missing key throws NullReferenceException and a bad
            // format throws from ChangeType, and callers catch both and fall back to the default.
            return (T)Convert.ChangeType(configurationValues[configKey.ToString()].Value, typeof(T));
        }

        /// <summary>
        /// Set configuration value in configuration file and save new file value.
        /// </summary>
        /// <param name="configurationFile">Configuration file to set the value</param>
        /// <param name="configKey">configuration key</param>
        /// <param name="value">value to set</param>
        protected void SetValue(Configuration configurationFile, Enum configKey, string value)
        {
            // The key must already exist, or the indexer returns null and this throws.
            configurationFile.AppSettings.Settings[configKey.ToString()].Value = value;
            configurationFile.Save();
        }

        /// <summary>
        /// Add a configuration with value in local file and save the value.
        /// </summary>
        /// <param name="configurationFile">Configuration file to add the value</param>
        /// <param name="configKey">New configuration key</param>
        /// <param name="value">The default value</param>
        protected void AddValue(Configuration configurationFile, Enum configKey, string value)
        {
            //Check if the configuration doesn't already exist and add and save file
            if (!configurationFile.AppSettings.Settings.AllKeys.Any(p => p.Equals(configKey.ToString(), 
                StringComparison.InvariantCultureIgnoreCase)))
            {
                configurationFile.AppSettings.Settings.Add(configKey.ToString(), value);
                configurationFile.Save();
            }
        }
    }
}
