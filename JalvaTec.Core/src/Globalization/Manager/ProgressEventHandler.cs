/*
 * Handler signature for progress events, in the usual sender-plus-event-args form.
 */
namespace JalvaTec.Core.Globalization.Manager
{
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
