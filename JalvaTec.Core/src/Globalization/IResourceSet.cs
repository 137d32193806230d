/*
 * Contract for objects that localize their controls from a ResourceReader.
 */
using System.Resources;

namespace JalvaTec.Core.Globalization
{
	public interface IResourceSet
    {
        void LocalizeControls(ResourceReader resReader);
    }
}
