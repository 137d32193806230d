/*
 * Lists the keys for server-level settings, grouped by name prefix: admin e-mail texts, db
 * connections, timeouts and pool sizes, dir paths, glob globalization settings, then the kb, mail,
 * misc, pro, sds and signalR groups. The configuration interfaces take their key as an Enum, so
 * any member here can be passed to their GetValue and SetValue methods. No member has an explicit
 * value, so each one takes its position from zero.
 */
namespace JalvaTec.Core.ConfigurationFiles

{
    public enum BasicServerConfigurationKeys

    {
    admin_CancelationEmailInfo1,
    admin_CancelationEmailInfo2,
    admin_ConfirmationDownloadLink,
    admin_ConfirmationEmailInfo1,
    admin_ConfirmationEmailInfo2,
    admin_ConfirmationtormeTroWebSite,
    admin_CreateEnterpriseAddress,
    admin_RegistrationEmails,
    /// <summary>
    /// Positions are implicit: the eight admin keys take 0 to 7, so db_CommandTimeout is 8, and
    /// adding a member above any key changes that key's number.
    /// </summary>
    db_CommandTimeout,
    db_ConnectionTimeout,
    db_BICacheCommandTimeout,
    db_BICacheConnectionTimeout,
    db_EventsInputsConnection,
    db_LogsInputsConnection,
    db_LogsInputsNSLConnection,
    db_LogsInputsNSUConnection,
    db_MasterConnection,
    db_MasterConnection2,
    db_BICacheConnection,
    db_SingleEnterpriseConnection,
    db_360QueuesConnection,
    db_360QueuesConnection2,
    db_WatcherConnection,
    db_MaxPoolSize,
    db_BICacheMaxPoolSize,
    dir_PathInstall,
    dir_ScriptsFolder,
    dir_WorkFolder,
    glob_LocalizeLanguage,
    glob_ManagerNamespaceID,
    glob_ManagerNamespaceName,
    glob_ManagerStoreAttributes,
    glob_RegionalFormats,
    glob_ResourceReader,
    kb_SyncMaxBlock,
    kb_WSServerAddress,
    mail_EmailCco,
    mail_EmailFrom,
    mail_ServerMailAddress,
    mail_ServerMailBackgroundAlternative,
    mail_ServerMailBackgroundDefault,
    mail_ServerMailEnableSSL,
    mail_ServerMailLogonName,
    mail_ServerMailLogonPassword,
    misc_AdjustingTime,
    misc_BingMapKey,
    misc_CachingTCPAddress,
    misc_GeoNameCredentials,
    misc_IsLockProcessing,
    misc_IsLockProcessingEventsDB,
    misc_MonitoringPivotPath,
    misc_MultiEnterprises,
    misc_Version,
    pro_EnterpriseKey,
    pro_EnterpriseName,
    sds_ApiAddress,
    sds_ApiKey,
    sds_ApiSecret,
    sds_TokenExpirationSeconds,
    signalR_ApiHubAddress,
    /// <summary>
    /// C# accepts the trailing comma after the last member, and it adds no value.
    /// </summary>
    signalR_ApiHubName,

    }

}
