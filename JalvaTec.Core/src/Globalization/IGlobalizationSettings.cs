/*
 * Contract for reading and writing globalization settings: the regional-format and
 * localize-language culture names, the resource reader value, and the manager store, its
 * attributes, namespace name and namespace ID. Most getters take a default value;
 * GetManagerStoreAttributesSetting takes none. The namespace name has a getter but no matching
 * setter.
 */
using System.Resources;

namespace JalvaTec.Core.Globalization
{
	/// <summary>
	/// Determina os métodos necessários para salvar e recuperar configurações de globalização.
	/// </summary>
	public interface IGlobalizationSettings
	{
		string GetRegionalFormats(string defaultCultureName);
		void SetRegionalFormats(string newCultureName);

		string GetLocalizeLanguage(string defaultCultureName);
		void SetLocalizeLanguage(string newCultureName);

		string GetResourceReaderValueSetting(string defaultValue);
		void SetResourceReaderValueSetting(string newValue);

		string GetManagerStoreSetting(string defaultValue);
		void SetManagerStoreSetting(string newValue);
		string GetManagerStoreAttributesSetting();
		void SetManagerStoreAttributesSetting(string newValue);
		string GetManagerNamespaceNameSetting(string defaultValue);


		string GetManagerNamespaceID(string defaultValue);
		void SetManagerNamespaceID(string newValue);
	}
}
