/*
 * Declares a contract for giving out a text box for clipboard use.
 */
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;

namespace nUAnCE
{
	public interface ClipboardSupporter
	{
		/// <summary>
		/// PagerTab returns its text box that last got focus, or null before any has.
		/// </summary>
		TextBox GetTextbox();
	}
}
