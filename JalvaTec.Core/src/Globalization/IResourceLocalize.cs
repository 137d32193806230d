/*
 * Contract for an object with a single read-write ResourceString property.
 */
namespace JalvaTec.Core.Globalization
{
    public interface IResourceLocalize
    {
        string ResourceString { get; set; }
    }
}
