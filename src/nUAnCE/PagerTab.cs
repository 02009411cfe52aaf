using System;
using System.Drawing;
using System.Windows.Forms;

namespace nUAnCE
{
	/// <summary>
	/// Fairly generic tab-style form, made to hold pages for chat rooms etc
	/// </summary>
	public class PagerTab : TabPage, ClipboardSupporter
	{
		public TextBox textHistory;
		public TextBox textEdit;
		public Button buttonSend;
		public Button buttonClose;

        private CheckBox checkBoxCRSends;

		public int toid;		// When used to page users, will be the user id

		private TextBox lastTextBoxWithFocus;

		/// <summary>
		/// Add a line of text to the top of the history
		/// </summary>
		/// <param name="s">The string to add</param>
		public void AddText(string s)
		{
			// New lines go on top, so the history reads newest first; each call re-copies the
			// whole text, so cost grows with history length.
			textHistory.Text = s + "\r\n" + textHistory.Text;
			// Moving the caret to the start keeps the view on the newest line instead of jumping
			// to the end after the text is replaced.
			textHistory.Select(0, 0); // makes the text not scroll
			textHistory.ScrollToCaret();
		}

		/// <summary>
		/// Remove the pager tab from any active stuff they may be subscribed to
		/// </summary>
		public void Shutdown()
		{
            // Undoes the two registrations made in Init; without this the main form keeps these
            // text boxes in its font-change list after the tab is gone.
            formMain.Instance().RemoveFontChangeControl(textEdit);
            formMain.Instance().RemoveFontChangeControl(textHistory);
		}

		/// <summary>
		/// Set up the tab for paging the given user
		/// </summary>
		public void Init(int toid, string user)
		{
			// Construct textHistory and textEdit and add to control list
			InitializeComponent();

			Text = user;
			// Sent as the "toid" child of every page, alongside the tab caption as "toname".
			this.toid = toid;		// Target user id, or 0 for everyone

            formMain.Instance().AddFontChangeControl(textEdit);
            formMain.Instance().AddFontChangeControl(textHistory);
		}

		public void InitializeComponent()
		{
			//
			// textHistory
			//
			textHistory = new TextBox();
			textHistory.Location = new Point(0, 76);
			textHistory.Multiline = true;
			textHistory.ReadOnly = true;
			textHistory.ScrollBars = ScrollBars.Vertical;
			textHistory.Size = new Size(240, 241);
			textHistory.GotFocus += new EventHandler(textHistory_GotFocus);

			//
			// textEdit
			//
			textEdit = new TextBox();
			
            textEdit.Location = new Point(0, 16);
			textEdit.Multiline = true;
            textEdit.ScrollBars = ScrollBars.None;
            textEdit.Size = new Size(240, 60);
			textEdit.GotFocus += new EventHandler(textEdit_GotFocus); 
            textEdit.KeyPress += new KeyPressEventHandler(textEdit_KeyPress);

			//
			// buttonSend
			//
			buttonSend = new Button();
            buttonSend.Location = new Point(64, 0);
			buttonSend.Size = new Size(64, 16);
			buttonSend.Text = "Send";
			buttonSend.Click += new EventHandler(buttonSend_Click);

			//
			// buttonClose
			//
			buttonClose = new Button();
            buttonClose.Location = new Point(0, 0);
            buttonClose.Size = new Size(64, 16);
			buttonClose.Text = "Close";
			buttonClose.Click += new EventHandler(buttonClose_Click);

            //
            // checkBoxCRSends
            //
            checkBoxCRSends = new CheckBox();
            checkBoxCRSends.Checked = true;
            checkBoxCRSends.CheckState = CheckState.Checked;
            checkBoxCRSends.Location = new Point(146, 0);
            checkBoxCRSends.Size = new Size(91, 16);
            checkBoxCRSends.Text = "CR sends";

			//
			// PagerTab
			//
			ClientSize = new Size(240, 320);
            Controls.Add( this.checkBoxCRSends );
			Controls.Add(buttonSend);
			Controls.Add(buttonClose);
			Controls.Add(textEdit);
			Controls.Add(textHistory);

			Resize += new EventHandler(PagerTab_Resize);
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			Shutdown();
			
			// The cast assumes the tab sits in a tab control whose parent is the main form; any
			// other nesting throws here.
			formMain p = (formMain) Parent.Parent; // should be a ref to the tabbed area !!

			int i = p.tabControl.TabPages.IndexOf(this);
			p.ShowTab(p.tabUsers);	// Mono's tab control fails when the selected tab is removed while it has the focus
			p.tabControl.TabPages.RemoveAt(i);
			// The user tab table is keyed by the caption, so Text must not change after Init or
			// this removal misses.
			p.userTabs.Remove(Text);
		}

		private void DoSend()
		{
			// Whitespace-only input counts as empty; the edit box is left untouched so nothing
			// typed is lost.
			if (textEdit.Text.Trim() == "")
			{
				AddText("*Not sending an empty page*");
				return;
			}

			string pageText = textEdit.Text;
			// Cleared before the request starts, so an Enter keypress during the send cannot
			// resend the same text.
			textEdit.Text = "";

			// Force a page. Uses contact command in order to bypass other user settings etc
			EDF.EDFNode node = new EDF.EDFNode();
			node.AddChild("toname", Text);
			node.AddChild("contacttype", "0");	// force page through any settings
			node.AddChild("text", StringHelpers.EncodeQuotes(pageText));
			node.AddChildNumber("toid", toid);
			
			formMain fm = (formMain)Parent.Parent;
			fm.StartRPC(node, "user_contact", new ResponseFunction(PageSendResponseHandler), Text, this);

			// Echoed right away, before any reply; a failed send shows this line first and the
			// error lines above it later.
			AddText("You : " + pageText);
		}

		private void buttonSend_Click(object sender, EventArgs e)
		{
			DoSend();
		}


		public void ReceiveText(string msg)
		{
			// Some servers use \n as newline, not \r\n
			msg = msg.Replace("\r\n","\n").Replace("\n","\r\n");

			// Lines from the other user are labelled with the tab caption, that is, their user
			// name.
			AddText(Text + " : " + msg);
		}


		/// <summary>
		/// Handle the response to a sent page, reporting any error in the history
		/// </summary>
		public void PageSendResponseHandler(EDF.EDFNode response, string s, object userdata)
		{
			// Any reply value other than the command name is taken as an error and its value is
			// shown.
			if (response.val != "user_contact")
			{	// we got an error!
				try
				{
					PagerTab p = (PagerTab)userdata;
					// Added before the generic line, so with newest-on-top the history shows
					// "*Pager error" above the reason.
					AddText("*" + response.val);
					AddText("*Pager error");
				}
				catch (Exception ex)
				{
					AddText("*Pager error " + response.val);
					AddText("*Caused exception " + ex.Message);
				}
			}
		}

		// Pass down to main form
		public void Log(string s)
		{
			formMain.Instance().Log(s);
		}

		private void PagerTab_Resize(object sender, EventArgs e)
		{
			textEdit.Width = ClientSize.Width;
			textHistory.Width = ClientSize.Width;
			// The history fills the space from its fixed top of 76 down to the bottom of the tab.
			textHistory.Height = ClientSize.Height - textHistory.Top;
		}

        private void textEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // With the box checked, Enter sends and is swallowed so no line break reaches the edit
            // box; unchecked, Enter inserts a newline.
            if ( e.KeyChar == '\r' && checkBoxCRSends.Checked )
            {
                DoSend();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns whichever box last had focus, or null before either has been focused.
        /// </summary>
        TextBox ClipboardSupporter.GetTextbox()
        {
            return lastTextBoxWithFocus;
        }

		private void textEdit_GotFocus(object sender, EventArgs e)
		{
			lastTextBoxWithFocus = textEdit;
		}

		private void textHistory_GotFocus(object sender, EventArgs e)
		{
			lastTextBoxWithFocus = textHistory;
		}

	}
}
