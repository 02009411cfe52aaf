/*
 * Log tab whose list box fills the page, plus a static Main.Log that reaches that tab through the
 * main form's singleton.
 */
using System;
using System.Windows.Forms;
using EDF;
using OpenNETCF.Net;

namespace nUAnCE
{
	/// <summary>
	/// Tab page showing the session log.
	/// </summary>
	public class LogTab : System.Windows.Forms.TabPage
	{
		public System.Windows.Forms.ListBox listBoxLog;

		public void Init()
		{
			listBoxLog = new ListBox();
			Controls.Add(listBoxLog);
			Resize += new EventHandler(LogTab_Resize);

			formMain.Instance().AddFontChangeControl(listBoxLog);
		}

		private void LogTab_Resize(object sender, EventArgs e)
		{
			WindowHelpers.SizeControlToTab(this, listBoxLog, true, true);

		}

		/// <summary>
		/// Selecting the new last entry keeps it in view, and Update repaints at once.
		/// </summary>
		public void Log(string s)
		{
			listBoxLog.Items.Add(s);
			listBoxLog.SelectedIndex = listBoxLog.Items.Count-1;
			listBoxLog.Update();
		}

		/// <summary>
		/// Leaves a single entry saying the log was cleared.
		/// </summary>
		public void Reset()
		{
			listBoxLog.Items.Clear();
			Log("Log cleared");
		}
	}

	public class Main
	{
		public static void Log(string s)
		{
			formMain.Instance().Log(s);
		}
	}
}
