/*
 * Export file formats, numbered from zero in declaration order.
 */
using System.Resources;

namespace JalvaTec.Core.Output
{
	public enum OutputFormat
	{
		Csv,
		Xml,
		Pdf,
		Doc,
		Xls
	}
}
