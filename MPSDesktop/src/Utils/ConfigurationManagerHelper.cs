using System.Configuration;
using System.Reflection;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop.Utils
{
    public static class ConfigurationManagerHelper
    {
        public static void Add(string key, string value)
        {
            // Writes to the executable's own config file, so the process needs write access to its
            // folder.
            var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // Removing first replaces an existing key, because Add would otherwise combine the
            // values.
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);

            configuration.Save(ConfigurationSaveMode.Modified);

            // Without this refresh, AppSettings would keep returning the previously cached value.
            ConfigurationManager.RefreshSection("appSettings");

            // Mono's RefreshSection does nothing, so its cached configuration is dropped here and
            // the next read loads the saved file.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            configSystem?.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(configSystem, null);
        }
    }
}
