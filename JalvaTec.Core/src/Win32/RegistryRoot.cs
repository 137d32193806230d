/*
 * Registry root hives, numbered 0 to 4 in local order rather than by native handle value.
 */
using Microsoft.Win32;

namespace JalvaTec.Core.Win32
{
	#region Enumations
	public enum RegistryRoot
	{
		HKEY_CLASSES_ROOT = 0,
		HKEY_CURRENT_USER = 1,
		HKEY_LOCAL_MACHINE = 2,
		HKEY_USERS = 3,
		HKEY_CURRENT_CONFIG = 4
	}

	#endregion
}
