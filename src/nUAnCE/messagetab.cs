/*
 * Shows one message as formatted text and offers actions on it. GoToMessage brings the tab
 * forward, clears the text and sends a message_list request for one message id;
 * ReceiveMessageContent builds the header, body, notes, reply links and repliers into one string
 * and then tells the main form which message was shown. The id, sender, subject and folder fields
 * are set only by that response and are read later by the Reply and Note buttons, so those buttons
 * need a message to have loaded first. The Go button opens a selected web address in the browser
 * or jumps to a selected message number.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using OpenNETCF.Diagnostics;
using EDF;
using Microsoft.WindowsCE.Forms;
using OpenNETCF.Windows.Forms;

namespace nUAnCE
{
	/// <summary>
	/// Tab showing the content of a single message
	/// </summary>
	public class MessageTab : TabPage, ClipboardSupporter
	{
		private System.Windows.Forms.TextBox textMsgContent;
		private System.Windows.Forms.Button buttonUseSelection;
		private System.Windows.Forms.Button buttonReply;
		private System.Windows.Forms.Button buttonAddNote;

		/// <summary>
		/// Set from the last loaded message; all are null until the first response arrives.
		/// </summary>
		private string id, from, fromid, subject, folder, folderid;

		/// <summary>
		/// Constructor
		/// </summary>
		public MessageTab()
		{
		}

		/// <summary>
		/// Initialize the component
		/// </summary>
		public void Init()
		{
			this.textMsgContent = new System.Windows.Forms.TextBox();
			this.buttonUseSelection = new System.Windows.Forms.Button();
			this.buttonReply = new System.Windows.Forms.Button();
			this.buttonAddNote = new System.Windows.Forms.Button();

			this.textMsgContent.Enabled = true;
			this.textMsgContent.Location = new System.Drawing.Point(0, 16);
			this.textMsgContent.Multiline = true;
			this.textMsgContent.ScrollBars = ScrollBars.Vertical;
			this.textMsgContent.Size = new System.Drawing.Size(100, 100);
			// Placeholder text stays until a loaded message or Cleardown replaces it.
			this.textMsgContent.Text = "This is where message content goes!";

			// The three buttons sit side by side at x 0, 60 and 120 across the top 16 pixels,
			// above the text box.
			this.buttonUseSelection.Location = new System.Drawing.Point(0,0);
			this.buttonUseSelection.Size = new System.Drawing.Size(60,16);
			this.buttonUseSelection.Text = "Go";
			this.buttonUseSelection.Click += new System.EventHandler(this.buttonUseSelection_Click);

			this.buttonReply.Location = new System.Drawing.Point(60,0);
			this.buttonReply.Size = new System.Drawing.Size(60,16);
			this.buttonReply.Text = "Reply";
			this.buttonReply.Click += new System.EventHandler(this.buttonReply_Click);

			this.buttonAddNote.Location = new System.Drawing.Point(120,0);
			this.buttonAddNote.Size = new System.Drawing.Size(60,16);
			this.buttonAddNote.Text = "Note";
			this.buttonAddNote.Click += new System.EventHandler(this.buttonAddNote_Click);

			this.Controls.Add(this.textMsgContent);
			this.Controls.Add(this.buttonUseSelection);
			this.Controls.Add(this.buttonReply);
			this.Controls.Add(this.buttonAddNote);

			this.Resize += new System.EventHandler(this.MessageTab_Resize);

			formMain.Instance().AddFontChangeControl(this.textMsgContent);
		}

		private void MessageTab_Resize(object sender, EventArgs e)
		{
			// Only the text box follows the tab's size; the buttons keep fixed positions.
			WindowHelpers.SizeControlToTab(this, textMsgContent, false, true);
		}

		public void GoToMessage(string id)
		{
			formMain.Instance().ShowTab(this);

			// clear down before loading...
			textMsgContent.Text = "";

			EDFNode node = new EDFNode();
			// The id must parse as an integer, else int.Parse throws after the text has already
			// been cleared.
			node.AddChildNumber("messageid", int.Parse(id));

			// Same request name as the folder list, but with a messageid child; the answer is
			// handled by ReceiveMessageContent.
			formMain.Instance().StartRPC(node, "message_list", new ResponseFunction(ReceiveMessageContent), "", null);
		}

		private void ReceiveMessageContent(EDFNode response, string s, object userdata)
		{
			// Load message into controls.

			EDFNode messageNode = response.GetOnlyChild("message");
			// Kept in fields so the Reply and Note buttons can reuse them after the text is built.
			id = messageNode.val;
			from = messageNode.GetOnlyChildValue("fromname");
			fromid = messageNode.GetOnlyChildValue("fromid");
			subject = StringHelpers.DecodeQuotes(messageNode.GetOnlyChildValue("subject"));
			folder = response.GetOnlyChildValue("foldername"); 
			folderid = response.GetOnlyChildValue("folderid");

			string to = messageNode.GetOnlyChildValue("toname");
			// Newlines become CRLF because a multiline TextBox only breaks lines on \r\n.
			string text = StringHelpers.DecodeQuotes(messageNode.GetOnlyChildValue("text").Replace("\n", "\r\n"));
			string numreplies = messageNode.GetOnlyChildValue("numreplies");

			String str = "";

			str += "ID:" + id + "  NumReplies:"+numreplies+"\r\n";
			str += "From:"+ from + "\r\n";
			str += "To:"+ to + "\r\n";
			str += "Folder:" + folder + "\r\n";
			str += "Subject:" + subject + "\r\n";

			str += text+"\r\n";

			ArrayList attachmentNodes = messageNode.GetChildren("attachment");
			for (int i=0;i<attachmentNodes.Count;i++)
			{
				EDFNode attachmentNode = (EDFNode)attachmentNodes[i];

				string attachmentFrom = attachmentNode.GetOnlyChildValue("fromname");
				string attachmentContentType =  attachmentNode.GetOnlyChildValue("content-type");
				string attachmentText =  attachmentNode.GetOnlyChildValue("text");

				// Only annotation attachments show their text; any other type shows just its
				// sender and content type.
				if (attachmentContentType == "text/x-ua-annotation")
				{
					str += "Note from " + attachmentFrom + "\r\n" + attachmentText + "\r\n";
				}
				else
				{
					str += "Unknown attachment type from " + attachmentFrom + "\r\n" + attachmentContentType + "\r\n";
				}
			}

			ArrayList replyTos = messageNode.GetChildren("replyto");
			if (replyTos.Count > 0)
			{
				string replyToStr = "";

				for (int i=0;i<replyTos.Count;i++)
				{
					EDFNode replyToNode = (EDFNode)replyTos[i];

					string replyToVal = replyToNode.val;
					string replyToFrom = replyToNode.GetOnlyChildValue("fromname");

					// Entries are joined with ", ", so replies 12 from A and 15 from B give "12
					// (A), 15 (B)".
					if (replyToStr.Length > 0)
						replyToStr += ", ";
					replyToStr += replyToVal;
					replyToStr += " (" + replyToFrom + ")";
				}

				str += "In reply to : " + replyToStr + "\r\n";
			}

			ArrayList replyBys = messageNode.GetChildren("replyby");
			if (replyBys.Count > 0)
			{
				string replyByStr = "";

				for (int i=0;i<replyBys.Count;i++)
				{
					EDFNode replyByNode = (EDFNode)replyBys[i];

					string replyByVal = replyByNode.val;
					string replyByFrom = replyByNode.GetOnlyChildValue("fromname");

					if (replyByStr.Length > 0)
						replyByStr += ", ";
					replyByStr += replyByVal + " (" + replyByFrom + ")";
				}

				str += "Replied by : " + replyByStr + "\r\n";
			}

			textMsgContent.Text = str;

			// Reports the folder and id just displayed, after the text box has been filled.
			formMain.Instance().MarkAsRead(folder, id);
		}

		private void Log(string s)
		{
			formMain.Instance().Log(s);
		}

		private void AddNoteResponseHandler(EDFNode response, string s, object userdata)
		{
			// Shows the raw response as text; the message itself is not reloaded.
			MessageBox.Show(response.MakeEDFString());
		}

		private void buttonAddNote_Click(object sender, EventArgs e)
		{
			// Null or empty note text sends nothing.
			string str = FormAnnotation.GetText(textMsgContent.Text);
			if (str == null)
				return;
			if (str == "")
				return;

			Log("Adding note");

			EDFNode messageEdit = new EDFNode();
			// Needs a loaded message: folderid and id are null before the first response, and
			// Int32.Parse throws on null.
			messageEdit.AddChildNumber("folderid", Int32.Parse(folderid));
			messageEdit.AddChildNumber("messageid", Int32.Parse(id));

			// The attachment child carries "add" as its value, with the content type and note text
			// as its children.
			EDFNode attachment = messageEdit.AddChild("attachment", "add");
			attachment.AddChild("content-type", "text/x-ua-annotation");
			attachment.AddChild("text", str);
			MessageBox.Show("Annotating - you'll need to refresh the message yourself!");

			formMain.Instance().StartRPC(messageEdit, "message_edit", new ResponseFunction(AddNoteResponseHandler), "", null);
		}

		private void buttonReply_Click(object sender, EventArgs e)
		{
			ComposeTab ctab = formMain.Instance().MakeNewComposeTab();
			// Hands the loaded message's folder, subject, sender name, id and sender id to a new
			// compose tab.
			ctab.Init(folder, subject, from, id, fromid);
		}

		private void buttonUseSelection_Click(object sender, EventArgs e)
		{
			if (this.textMsgContent.SelectionLength > 0)
			{
				string selected = this.textMsgContent.SelectedText.Trim();

				// Jump to the URL, launching a browser.
				if ((selected.Length >= 5 && string.Compare(selected.Substring(0,5),"http:",true) == 0)
					|| (selected.Length >= 4 && string.Compare(selected.Substring(0,4),"www.",true) == 0))
				{
					OpenNETCF.Diagnostics.Process.Start(@"\Windows\iexplore.exe", selected);
				}

				// Jump to a message
				try
				{
					// Parsing only tests that the selection is an integer; a selection that is not
					// one ends in the empty catch and nothing else happens.
					int.Parse(this.textMsgContent.SelectedText);

					// The trimmed text is passed on, so selecting " 1234 " opens message 1234.
					this.GoToMessage(selected);
				}
				catch( Exception )
				{
				}
			}
		}

		/// <summary>
		/// Clears down for next times
		/// </summary>
		public void Cleardown()
		{
			// The stored fields still hold the previous message after this.
			textMsgContent.Text = "(no message)";
		}

		public TextBox GetTextbox()
		{
			// Returns the content text box itself, so callers act on its live text and selection.
			return this.textMsgContent;
		}

	} // class
} // namespace
