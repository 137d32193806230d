/*
 * Resource kinds numbered from 1: concept 1, string 2, event 3.
 */
namespace JalvaTec.Core.Globalization.Manager
{
    public enum ResourceType
    {
        ResourceConcept = 1,
        ResourceString,
        ResourceEvent
    }
}
