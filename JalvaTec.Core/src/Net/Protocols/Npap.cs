/*
 * Declares Npap, a public class with no fields or methods.
 */
namespace JalvaTec.Core.Net.Protocols
{
    public class Npap
    {
    }
}
