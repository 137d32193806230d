using System.Web.UI.WebControls;
using JalvaTec.Core.Globalization;

namespace WebSite
{
	/// <summary>
	/// A label whose text is the string named by ResourceString, set when GlobalizationHttpModule
	/// localizes the page.
	/// </summary>
	public class LocalizedLabel : Label, IResourceSet, IResourceLocalize
	{
		public string ResourceString { get; set; }

		public void LocalizeControls(ResourceReader resReader)
		{
			Text = resReader.GetString(ResourceString);
		}
	}
}
