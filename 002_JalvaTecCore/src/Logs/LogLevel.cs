namespace JalvaTec.Core.Logs
{
	/// <summary>
	/// Stored as a byte. Values rise with severity from 1 to 4, and 0 names no level.
	/// </summary>
	public enum LogLevel : byte
	{
		Low = 1,
		Middle = 2,
		High = 3,
		Critical = 4
	}
}
