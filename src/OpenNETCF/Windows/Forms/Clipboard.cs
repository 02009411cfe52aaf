/*
 * Forwards clipboard text to the desktop Windows Forms clipboard.
 */
namespace OpenNETCF.Windows.Forms
{
	/// <summary>
	/// Text on the machine's clipboard.
	/// </summary>
	public class Clipboard
	{
		public static void SetText(string text)
		{
			// Windows Forms SetText rejects an empty string, so empty text clears the clipboard
			// instead.
			if (text == "")
				System.Windows.Forms.Clipboard.Clear();
			else
				System.Windows.Forms.Clipboard.SetText(text);
		}

		public static string GetText()
		{
			return System.Windows.Forms.Clipboard.GetText();
		}
	}
}
