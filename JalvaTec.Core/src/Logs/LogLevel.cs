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
		Critical = 4,
		/// <summary>Level given to events that the library's own code registers.</summary>
		Core = 5,
		/// <summary>Level given to events registered through the globalization manager.</summary>
		Logging = 6
	}
}
