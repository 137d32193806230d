using System.Configuration;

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
        }
    }
}
