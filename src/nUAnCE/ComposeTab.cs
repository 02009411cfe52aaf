using System;
using System.Drawing;
using System.Windows.Forms;

namespace nUAnCE
{
	/// <summary>
	/// Tab for writing a new message or a reply, and posting it
	/// </summary>
	public class ComposeTab : TabPage
	{
		public TextBox textFolder;
		public TextBox textTo;
		public TextBox textSubject;
		public TextBox textBody;
		public Button buttonSend;
		public Button buttonClose;

		private string replyid = "";	// The message replied to, or "" for a new message
		private string toid = "";		// The user id of toname, or ""

		/// <summary>
		/// The controls are made once, here, so Init only fills them in.
		/// </summary>
		public ComposeTab()
		{
			buttonClose = new Button();
			buttonClose.Location = new Point(0, 0);
			buttonClose.Size = new Size(64, 16);
			buttonClose.Text = "Close";
			buttonClose.Click += new EventHandler(buttonClose_Click);

			buttonSend = new Button();
			buttonSend.Location = new Point(64, 0);
			buttonSend.Size = new Size(64, 16);
			buttonSend.Text = "Send";
			buttonSend.Click += new EventHandler(buttonSend_Click);

			Controls.Add(buttonClose);
			Controls.Add(buttonSend);

			textFolder = AddField("Folder:", 18);
			textTo = AddField("To:", 40);
			textSubject = AddField("Subject:", 62);

			textBody = new TextBox();
			textBody.Location = new Point(0, 84);
			textBody.Multiline = true;
			textBody.ScrollBars = ScrollBars.Vertical;
			textBody.Size = new Size(240, 150);
			Controls.Add(textBody);
			formMain.Instance().AddFontChangeControl(textBody);

			Resize += new EventHandler(ComposeTab_Resize);
		}

		/// <summary>
		/// A labelled one-line box at the given top
		/// </summary>
		private TextBox AddField(string label, int top)
		{
			Label l = new Label();
			l.Location = new Point(0, top + 2);
			l.Size = new Size(50, 16);
			l.Text = label;

			TextBox t = new TextBox();
			t.Location = new Point(50, top);
			t.Size = new Size(190, 20);

			Controls.Add(l);
			Controls.Add(t);
			formMain.Instance().AddFontChangeControl(t);
			return t;
		}

		public void Init(string folder, string subject, string toname, string replyid, string toid)
		{
			textFolder.Text = folder;
			textSubject.Text = subject;
			textTo.Text = toname;
			this.replyid = replyid;
			this.toid = toid;
		}

		private void ComposeTab_Resize(object sender, EventArgs e)
		{
			textFolder.Width = textTo.Width = textSubject.Width = ClientSize.Width - textFolder.Left;
			WindowHelpers.SizeControlToTab(this, textBody, false, true);
		}

		private void buttonSend_Click(object sender, EventArgs e)
		{
			EDF.EDFNode node = new EDF.EDFNode();
			node.AddChild("foldername", textFolder.Text);
			node.AddChild("subject", StringHelpers.EncodeQuotes(textSubject.Text));
			// The reader turns "\n" back into "\r\n".
			node.AddChild("text", StringHelpers.EncodeQuotes(textBody.Text.Replace("\r\n", "\n")));
			if (textTo.Text != "")
				node.AddChild("toname", textTo.Text);
			if (toid != "")
				node.AddChildNumber("toid", int.Parse(toid));
			if (replyid != "")
				node.AddChildNumber("replyid", int.Parse(replyid));

			formMain.Instance().StartRPC(node, "message_add", new ResponseFunction(SendResponseHandler), "", null);
		}

		/// <summary>
		/// A posted message closes the tab; on an error it stays open for another try
		/// </summary>
		private void SendResponseHandler(EDF.EDFNode response, string s, object userdata)
		{
			if (response.val == "message_add")
			{
				formMain.Instance().Log("Message added : " + response.GetOnlyChildValue("messageid"));
				CloseTab();
			}
			else
				MessageBox.Show("Post failed : " + response.val);
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			CloseTab();
		}

		private void CloseTab()
		{
			formMain.Instance().RemoveFontChangeControl(textFolder);
			formMain.Instance().RemoveFontChangeControl(textTo);
			formMain.Instance().RemoveFontChangeControl(textSubject);
			formMain.Instance().RemoveFontChangeControl(textBody);
			// Mono's tab control fails when the selected tab is removed while it has the focus.
			formMain.Instance().ShowTab(formMain.Instance().tabMessages);
			formMain.Instance().tabControl.TabPages.Remove(this);
		}
	}
}
