using System;
using Microsoft.Win32;

namespace JalvaTec.Core.Win32
{
	/// <summary>
	/// Reads and writes single registry values. Write uses the process's own view of the registry,
	/// Write64 and Read64 the 64-bit view.
	/// </summary>
	public static class Registry
	{
		/// <summary>Returns the value, or defaultValue when the key or the value is missing.</summary>
		public static object Read64(RegistryRoot root, string subKey, string valueName, object defaultValue)
		{
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(ToHive(root), RegistryView.Registry64))
			using (RegistryKey key = baseKey.OpenSubKey(subKey))
			{
				return key == null ? defaultValue : key.GetValue(valueName, defaultValue);
			}
		}

		public static void Write(RegistryRoot root, string subKey, string valueName, object value)
		{
			Write(root, RegistryView.Default, subKey, valueName, value);
		}

		public static void Write64(RegistryRoot root, string subKey, string valueName, object value)
		{
			Write(root, RegistryView.Registry64, subKey, valueName, value);
		}

		private static void Write(RegistryRoot root, RegistryView view, string subKey, string valueName, object value)
		{
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(ToHive(root), view))
			using (RegistryKey key = baseKey.CreateSubKey(subKey))
			{
				key.SetValue(valueName, value);
			}
		}

		private static RegistryHive ToHive(RegistryRoot root)
		{
			// RegistryRoot holds plain indexes: map by name.
			switch (root)
			{
				case RegistryRoot.HKEY_CLASSES_ROOT: return RegistryHive.ClassesRoot;
				case RegistryRoot.HKEY_CURRENT_USER: return RegistryHive.CurrentUser;
				case RegistryRoot.HKEY_USERS: return RegistryHive.Users;
				case RegistryRoot.HKEY_CURRENT_CONFIG: return RegistryHive.CurrentConfig;
				default: return RegistryHive.LocalMachine;
			}
		}
	}
}
