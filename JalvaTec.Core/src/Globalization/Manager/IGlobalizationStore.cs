/*
 * Contract for a disposable store of localized resources, keyed by culture, namespace and resource
 * ID. Callers read a culture's resources as a ResourcesCultureDataset, or as DataTables joined
 * with the neutral culture. They write resources back with UpdateResources and can move a resource
 * to another namespace. SetCulture returns an int. Each ResourceType (concept, string, event) has
 * its own update method returning bool, and each takes the neutral and translated texts as pairs.
 */
using System;
using System.Data;
using System.Globalization;
using JalvaTec.Core.Logs;

namespace JalvaTec.Core.Globalization.Manager
{
	public interface IGlobalizationStore : IDisposable
    {
        void UpdateResources(ResourcesCultureDataset resources, CultureInfo culture, int namespaceID, string namespacesList);
        ResourcesCultureDataset RetrieveResources(CultureInfo culture, string namespaceName);
        DataTable RetrieveResourcesNeutralJoin(CultureInfo cultureNeutral, string namespaceName, bool isTranslation);
        DataTable RetrieveOthersCultures(CultureInfo cultureNeutral, int resourceID, ResourceType resourceType);
        void NamespaceUpdate(int resourceID, int namespaceID, string namespacesList);
        DataSet RetrieveResourcesTranslation(ResourceType resourceType, CultureInfo culture, ResourceStatus resourceStatus, string namespaceName);

        int SetCulture(int CultureID, string cultureInfo, string cultureDescription);
        bool UpdateConceptCulture(int cultureID, int resourceID, string shortNameNeutral, string ShortNameTranslated, string ShortNamePluralNeutral, string ShortNamePluralTranslated, string FullNameNeutral, string FullNameTranslated, string FullNamePluralNeutral, string FullNamePluralTranslated, string ExplanationNeutral, string ExplanationTranslated);
        bool UpdateStringCulture(int cultureID, int resourceID, string stringTextNeutral, string stringTextTranslated);
        bool UpdateEventCulture(int cultureID, int resourceID, string eventMessageNeutral, string eventMessageTranslated);
        /// <summary>
        /// Beyond the message pair of the overload above, this overload also takes the event log
        /// entry type, a LogLevel, an event number and a help link.
        /// </summary>
        bool UpdateEventCulture(int cultureID, int resourceID, string eventMessageNeutral, string eventMessageTranslated, System.Diagnostics.EventLogEntryType eventEntryType, LogLevel eventLevel, int eventNumber, string eventHelpLink);
    }
}
