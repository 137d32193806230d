
/*
 * Kinds of trace record, numbered from zero in declaration order.
 */
namespace JalvaTec.Core.Diagnostics.TraceManager
{
	public enum TraceRecordType
	{
		Message,
		Method,
		DumpObject,
		DumpStackTrace,
        SystemTrace
	}
}
