/*
 * Resource container formats, numbered 0 to 3 starting with SatelliteAssembly.
 */
namespace JalvaTec.Core.Globalization.Manager
{
	public enum AssembliesTypes
	{
		SatelliteAssembly = 0,
		Binary,
		ResX,
        Json
	}
}
