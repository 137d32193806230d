namespace JalvaTec.Core.ConfigurationFiles
{
    public enum BasicLocalConfigurationKeys
    {
        /// <summary>
        /// The name must match ServerConfiguration's key "tormeTroConfigFile" exactly, because
        /// keys are looked up by the enum name.
        /// </summary>
        tormeTroConfigFile,
        Debug,
        DebugCaching,
        DebugDir,
        DebugIPMode,
        TotalThreads,
        db_ApplicationName,
    }
}
