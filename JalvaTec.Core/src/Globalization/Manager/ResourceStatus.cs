/*
 * Translation status filter: NoPendencs is 0, PendentTranslate 1, and All is -1.
 */
namespace JalvaTec.Core.Globalization.Manager
{
    public enum ResourceStatus
    {
        All = -1,
        NoPendencs = 0,
        PendentTranslate
    }
}
