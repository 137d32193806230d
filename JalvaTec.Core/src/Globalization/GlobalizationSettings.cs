/*
 * Chooses where globalization settings are stored and exposes them as static properties. On first
 * use, a lazily created backend is picked: it reads the server configuration when the local
 * configuration has a value for tormeTroConfigFile, and the machine registry otherwise. Each
 * culture getter parses the stored name into a CultureInfo and falls back to the current thread's
 * culture when parsing fails. Each culture setter saves the name and then reapplies both cultures
 * to the calling thread through InitializeCulture. ResourceHelper caches one ResourceReader from
 * these settings and marks keys it cannot resolve. Both backends implement IGlobalizationSettings,
 * so callers only work through GlobalizationSettings.
 */
using System;
using System.Globalization;
using System.Threading;
using JalvaTec.Core.ConfigurationFiles;
using JalvaTec.Core.DataAccess;
using JalvaTec.Core.Globalization.Manager;

namespace JalvaTec.Core.Globalization
{
    /// <summary>
    /// Classe que possui métodos genéricos para se trabalhar com Globalization
    /// </summary>
    /// <version>2.5.18</version>
    /// <stereotype>assembler</stereotype>
    public class GlobalizationSettings
    {
        #region Métodos de Configuração de Leitura/Escrita
        /// <summary>
        /// Lazy delays picking the backend until a property is first used. With this constructor,
        /// concurrent first reads share a single instance. The backend chosen is then kept for the
        /// life of the process, so changing the local configuration later does not switch backends.
        /// </summary>
        private static Lazy<IGlobalizationSettings> globalizationSettings = new Lazy<IGlobalizationSettings>(GetConfigurationValues);

        /// <summary>
        /// Picks the registry backend when the tormeTroConfigFile local setting is missing, empty
        /// or whitespace. The default is an empty string, so a missing setting counts as empty. Any
        /// other text selects the server-configuration backend. An exception while reading the
        /// local configuration also falls back to the registry.
        /// </summary>
        private static IGlobalizationSettings GetConfigurationValues()
        {
            try
            {
                if ((string.IsNullOrWhiteSpace(LocalConfiguration.Instance.GetValue<string>(BasicLocalConfigurationKeys.tormeTroConfigFile, string.Empty))))
                    return new GlobalizationSettingsRegistry();
                else
                    return new GlobalizationSettingsConfig();
            }
            catch
            {
                return new GlobalizationSettingsRegistry();
            }
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Define as construções do Locale da aplicação em execução
        /// </summary>
        public static CultureInfo RegionalFormats
        {
            get
            {
                // The current culture's name is passed to the backend as the default, so if
                // nothing is stored the result is a new CultureInfo for that same culture.
                CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                string cultureName = globalizationSettings.Value.GetRegionalFormats(currentCulture.Name);
                try
                {
                    // Trim is inside the try, so a null from the backend ends in the catch like an
                    // unknown name. For example, a stored " pt-BR " is parsed as "pt-BR".
                    return new CultureInfo(cultureName.Trim());
                }
                catch
                {
                    // Returns the thread's existing culture object itself, not a copy of it.
                    return currentCulture;
                }
            }
            set
            {
                // Only the culture name is saved. InitializeCulture then reads both settings back
                // and applies them, so this thread shows the new value at once.
                globalizationSettings.Value.SetRegionalFormats(value.Name);
                InitializeCulture();
            }
        }

        /// <summary>
        /// Define o localização da aplicação em execução
        /// </summary>
        public static CultureInfo LocalizeLanguage
        {
            get
            {
                // Works like RegionalFormats but for the UI culture. ManagerReader uses the UI
                // culture when no culture is given.
                CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    return new CultureInfo(globalizationSettings.Value.GetLocalizeLanguage(currentUICulture.Name).Trim());
                }
                catch
                {
                    return currentUICulture;
                }
            }
            set
            {
                globalizationSettings.Value.SetLocalizeLanguage(value.Name);
                InitializeCulture();
            }
        }

        /// <summary>
        /// Define o IResourceReader oara leitura de recursos do Assemlby Satélite
        /// </summary>
        public static ResourceReader ResourceReaderSetting
        {
            get
            {
                // Creates a new SatelliteAssemblyReader on every read, whatever
                // ResourceReaderValueSetting holds. Callers that need one shared reader use
                // ResourceHelper.ResourceReader.
                return new SatelliteAssemblyReader();
            }
        }

        public static string ResourceReaderValueSetting
        {
            get
            {
                // The reader type's simple name is the default, and a null from the backend
                // becomes an empty string.
                string value = globalizationSettings.Value.GetResourceReaderValueSetting(typeof(SatelliteAssemblyReader).Name);
                if (value == null)
                    return string.Empty;
                else
                    return value;
            }
            set
            {
                globalizationSettings.Value.SetResourceReaderValueSetting(value);
            }
        }

        /// <summary>
        /// Define o fornecedor de dados para manipulação dos dados do recurso
        /// </summary>
        public static IGlobalizationStore ManagerStoreSetting
        {
            get
            {
                // Only "dbglobalizationstore", compared without regard to case, produces a store.
                // It is built for SQL Server with ManagerStoreAttributesSetting as its attributes.
                // Any other stored value throws ArgumentException. Under
                // GlobalizationSettingsConfig the default comes back unchanged, so this check
                // always passes there.
                string value = globalizationSettings.Value.GetManagerStoreSetting(typeof(DBGlobalizationStore).Name.ToLower());
                if (value != null && value.Equals(typeof(DBGlobalizationStore).Name.ToLower(), StringComparison.InvariantCultureIgnoreCase))
                    return new DBGlobalizationStore(DataBaseProviders.SQLServer, ManagerStoreAttributesSetting);
                else
                    throw new ArgumentException("Configuração inválida", "ManagerIGlobalizationStore");
            }
            set
            {
                // Saves the store's runtime type name, such as "DBGlobalizationStore". The getter
                // compares without regard to case, so this value reads back as a match. The config
                // backend throws NotSupportedException here.
                globalizationSettings.Value.SetManagerStoreSetting(value.GetType().Name);
            }
        }
        
        /// <summary>
        /// Define os atributos de inicialização da fonte de dados onde as informações de globalização serão gravadas
        /// </summary>
        public static string ManagerStoreAttributesSetting
        {
            get
            {
                // Both backends default to an empty string. The value goes to DBGlobalizationStore
                // and to DataBaseProvider.CreateProvider in ManagerNamespaceID.
                return globalizationSettings.Value.GetManagerStoreAttributesSetting();
            }
            set
            {
                globalizationSettings.Value.SetManagerStoreAttributesSetting(value);
            }
        }
        
        /// <summary>
        /// Nome do Namespace que está sendo utilizado pelo Resource Manager
        /// </summary>
        public static string ManagerNamespaceNameSetting
        {
            get
            {
                // The literal root namespace name is used when nothing is stored.
                return globalizationSettings.Value.GetManagerNamespaceNameSetting("JalvaTec.Core");
            }
            set
            {
            }
        }
        
        /// <summary>
        /// Identificador numérico do nome do namespace utilizado pelo Resource Manager, é recuperado com base no nome configurado em InternalNamespaceName
        /// </summary>
        public static string ManagerNamespaceID
        {
            get
            {
                // Looks up the namespace name through the backend, with
                // ManagerNamespaceNameSetting as the default. It then asks SQL Server for its
                // identifier through proc_Namespaces_RetrieveID, using a provider built from the
                // store attributes.
                string namespaceName = globalizationSettings.Value.GetManagerNamespaceID(ManagerNamespaceNameSetting);
                DataBaseProvider dataBaseProvider = DataBaseProvider.CreateProvider(DataBaseProviders.SQLServer, ManagerStoreAttributesSetting);
                DataBaseParameters parameters = new DataBaseParameters(dataBaseProvider);
                parameters.Add("NamespaceName", namespaceName);
                // Convert.ToString turns a null scalar into an empty string, so the result is
                // empty rather than null when no row matches.
                return Convert.ToString(DataBaseHelper.ExecuteScalar(dataBaseProvider, "proc_Namespaces_RetrieveID", parameters));
            }
            set
            {
                globalizationSettings.Value.SetManagerNamespaceID(value.ToString());
                ManagerNamespaceNameSetting = value.ToString();
            }
        }
        
        #endregion

        #region Métodos
        /// <summary>
        /// Only the calling thread is changed. The UI culture takes the stored language and the
        /// formatting culture takes the stored regional formats.
        /// </summary>
        public static void InitializeCulture()
        {
            Thread.CurrentThread.CurrentUICulture = LocalizeLanguage;
            Thread.CurrentThread.CurrentCulture = RegionalFormats;
        }

        /// <summary>
        /// Applies the given cultures directly and leaves stored settings untouched. The thread
        /// culture properties throw ArgumentNullException for a null argument.
        /// </summary>
        public static void InitializeCulture(CultureInfo regionalFormats, CultureInfo localizeLanguage)
        {
            Thread.CurrentThread.CurrentUICulture = localizeLanguage;
            Thread.CurrentThread.CurrentCulture = regionalFormats;
        }
        #endregion
    }

    /// <summary>
    /// Registry backend. Every value is a named value under one key below HKEY_LOCAL_MACHINE. Reads
    /// go through Read64 with the caller's default, and most writes go through Write64.
    /// </summary>
    public sealed class GlobalizationSettingsRegistry : IGlobalizationSettings
    {
        private const string REGISTRY_KEY = "SOFTWARE\\JalvaTec\\Framework\\Globalization";
        public string GetRegionalFormats(string defaultCultureName)
        {
            return Win32.Registry.Read64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "RegionalFormats", defaultCultureName).ToString();
        }

        public void SetRegionalFormats(string newCultureName)
        {
            Win32.Registry.Write64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "RegionalFormats", newCultureName);
        }

        public string GetLocalizeLanguage(string defaultCultureName)
        {
            return Win32.Registry.Read64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "LocalizeLanguage", defaultCultureName).ToString();
        }

        public void SetLocalizeLanguage(string newCultureName)
        {
            Win32.Registry.Write64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "LocalizeLanguage", newCultureName);
        }

        public string GetResourceReaderValueSetting(string defaultValue)
        {
            return Win32.Registry.Read64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "IResourceReader", defaultValue).ToString();
        }

        public void SetResourceReaderValueSetting(string newValue)
        {
            Win32.Registry.Write64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "IResourceReader", newValue);
        }

        public string GetManagerStoreSetting(string defaultValue)
        {
            return Win32.Registry.Read64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "ManagerIGlobalizationStore", defaultValue).ToString();
        }

        public void SetManagerStoreSetting(string newValue)
        {
            Win32.Registry.Write64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "ManagerIGlobalizationStore", newValue);
        }

        public string GetManagerStoreAttributesSetting()
        {
            // Uses an empty default, like the config backend.
            return Win32.Registry.Read64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "ManagerStoreAttributes", string.Empty).ToString();
        }

        public void SetManagerStoreAttributesSetting(string newValue)
        {
            Win32.Registry.Write64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "ManagerStoreAttributes", newValue);
        }

        public string GetManagerNamespaceNameSetting(string defaultValue)
        {
            return Win32.Registry.Read64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "CurrentNamespaceName", defaultValue).ToString();
        }

        public string GetManagerNamespaceID(string defaultValue)
        {
            return Win32.Registry.Read64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "CurrentNamespaceName", defaultValue).ToString();
        }

        public void SetManagerNamespaceID(string newValue)
        {
            // The same value is written through both Write and Write64 under the same key and
            // value name.
            Win32.Registry.Write(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "CurrentNamespaceName", newValue);
            Win32.Registry.Write64(Win32.RegistryRoot.HKEY_LOCAL_MACHINE, REGISTRY_KEY, "CurrentNamespaceName", newValue);
        }
    }

    /// <summary>
    /// Server-configuration backend. Values come from the ServerConfiguration instance captured
    /// when it is created, under glob_ keys, except the store type, which is fixed.
    /// </summary>
    public sealed class GlobalizationSettingsConfig : IGlobalizationSettings
    {
        private ServerConfiguration _serverConfiguration;

        public GlobalizationSettingsConfig()
        {
            _serverConfiguration = ServerConfiguration.Instance;
        }
        public string GetRegionalFormats(string defaultCultureName)
        {
            return _serverConfiguration.GetValue<string>(BasicServerConfigurationKeys.glob_RegionalFormats, defaultCultureName);
        }

        public void SetRegionalFormats(string newCultureName)
        {
            _serverConfiguration.SetValue(BasicServerConfigurationKeys.glob_RegionalFormats, newCultureName);
        }

        public string GetLocalizeLanguage(string defaultCultureName)
        {
            return _serverConfiguration.GetValue<string>(BasicServerConfigurationKeys.glob_LocalizeLanguage, defaultCultureName);
        }

        public void SetLocalizeLanguage(string newCultureName)
        {
            _serverConfiguration.SetValue(BasicServerConfigurationKeys.glob_LocalizeLanguage, newCultureName);
        }

        public string GetResourceReaderValueSetting(string defaultValue)
        {
            return _serverConfiguration.GetValue<string>(BasicServerConfigurationKeys.glob_ResourceReader, defaultValue);
        }

        public void SetResourceReaderValueSetting(string newValue)
        {
            _serverConfiguration.SetValue(BasicServerConfigurationKeys.glob_ResourceReader, newValue);
        }

        public string GetManagerStoreSetting(string defaultValue)
        {
            // Ignores the configuration and returns the caller's default. As a result,
            // GlobalizationSettings.ManagerStoreSetting resolves to a DBGlobalizationStore
            // whenever this backend is active.
            return defaultValue;
        }

        public void SetManagerStoreSetting(string newValue)
        {
            // The store type cannot be changed under this backend, so the ManagerStoreSetting
            // setter throws.
            throw new NotSupportedException();
        }

        public string GetManagerStoreAttributesSetting()
        {
            return _serverConfiguration.GetValue<string>(BasicServerConfigurationKeys.glob_ManagerStoreAttributes, string.Empty);
        }

        public void SetManagerStoreAttributesSetting(string newValue)
        {
            _serverConfiguration.SetValue(BasicServerConfigurationKeys.glob_ManagerStoreAttributes, newValue);
        }

        public string GetManagerNamespaceNameSetting(string defaultValue)
        {
            return _serverConfiguration.GetValue<string>(BasicServerConfigurationKeys.glob_ManagerNamespaceName, defaultValue);
        }

        public string GetManagerNamespaceID(string defaultValue)
        {
            return _serverConfiguration.GetValue<string>(BasicServerConfigurationKeys.glob_ManagerNamespaceID, defaultValue);
        }

        public void SetManagerNamespaceID(string newValue)
        {
            _serverConfiguration.SetValue(BasicServerConfigurationKeys.glob_ManagerNamespaceID, newValue);
        }
    }

    /// <summary>
    /// Classe que disponibiliza métodos para leitura do resources de acordo com configuração de ambiente
    /// </summary>
    /// <version>2.5.18</version>
    /// <stereotype>assembler</stereotype>
    public sealed class ResourceHelper
    {
        /// <summary>
        /// A reader shared by all callers. It is created on the first read of ResourceReader and
        /// can be replaced through the setter.
        /// </summary>
        private static ResourceReader _resourceReader;
        public static ResourceReader ResourceReader
        {
            get
            {
                if (_resourceReader == null)
                {
                    _resourceReader = GlobalizationSettings.ResourceReaderSetting;
                }
                return _resourceReader;
            }
            set
            {
                _resourceReader = value;
            }
        }

        public static string GetString(string resourceString)
        {
            string resourceText = ResourceReader.GetString(resourceString);
            // A missing or empty text becomes a marker around the key, so untranslated keys show
            // up visibly instead of blank. For example, the key "Title" becomes "* NFD: Title *".
            if (string.IsNullOrEmpty(resourceText))
            {
                return "* NFD: " + resourceString + " *";
            }
            else
            {
                return resourceText;
            }
        }

        public static string GetString(string resourceString, CultureInfo culture)
        {
            // Same as the overload above, but reads for an explicit culture and applies the same
            // missing-text marker.
            string resourceText = ResourceReader.GetString(resourceString, culture);
            if (string.IsNullOrEmpty(resourceText))
            {
                return "* NFD: " + resourceString + " *";
            }
            else
            {
                return resourceText;
            }
        }
    }
}
