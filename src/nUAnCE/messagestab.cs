/*
 * Shows the messages of one folder as a detail list and keeps the folder tab's unread count in
 * step with it. GoToFolder brings this tab forward, shows a wait row and sends a message_list
 * request; ReceiveListOfMessages refills the list by walking the message tree recursively and then
 * recounts the unread rows. Read state is held only in each row's image index, 5 for read and 6
 * for unread, so counting, finding the next unread row and marking as read all work through that
 * index. Init must run before any other call, since it creates the controls the other methods use.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using EDF;
using OpenNETCF.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using OpenNETCF.Win32;

namespace nUAnCE
{
	public class MessagesTab : TabPage
	{
		public Label labelFolderName;
		private ListView listMessages;
		private ColumnHeader columnID;
		private ColumnHeader columnSubject;

		/// <summary>
		/// Creates and lays out the controls
		/// </summary>
		public void Init()
		{
			this.listMessages = new System.Windows.Forms.ListView();
			this.columnSubject = new System.Windows.Forms.ColumnHeader();
			this.labelFolderName = new System.Windows.Forms.Label();
			this.columnID = new ColumnHeader();

			this.labelFolderName.Location = new System.Drawing.Point(0, 0);
			this.labelFolderName.Size = new System.Drawing.Size(240, 16);
			this.labelFolderName.Text = "Folder Name";

			this.listMessages.Columns.Add(this.columnID);
			this.listMessages.Columns.Add(this.columnSubject);

			this.listMessages.FullRowSelect = true;
			this.listMessages.Location = new System.Drawing.Point(0, 16);
			// Both image lists come from the main form's list, which is what image indexes 5 and 6
			// below refer to.
			this.listMessages.SmallImageList = formMain.Instance().imageList;
			this.listMessages.LargeImageList = formMain.Instance().imageList;
			this.listMessages.View = System.Windows.Forms.View.Details;
			this.listMessages.ItemActivate += new System.EventHandler(this.listMessages_ItemActivate);
			this.columnSubject.Text = "Subject";
			this.columnSubject.Width = 120;

			this.columnID.Text = "ID";
			this.columnID.TextAlign = HorizontalAlignment.Right;
			this.columnID.Width = 50;

			this.Controls.Add(this.listMessages);
			this.Controls.Add(this.labelFolderName);
			this.Resize += new EventHandler(MessagesTab_Resize);

			formMain.Instance().AddFontChangeControl(this.listMessages);

			// Leaves the tab showing no folder and an empty list until GoToFolder is called.
			Cleardown();
		}

		private void MessagesTab_Resize(object sender, EventArgs e)
		{
			WindowHelpers.SizeControlToTab(this, listMessages, false, true);
			WindowHelpers.TidyListView(listMessages, 1);
		}

		public void GoToFolder(string id, string name, bool bAll)
		{
			// Selects this tab by finding the main form's messages tab page in its tab control.
			formMain.Instance().tabControl.SelectedIndex = formMain.Instance().tabControl.TabPages.IndexOf(formMain.Instance().tabMessages);
			labelFolderName.Text = name;

			EDFNode node = new EDFNode();
			// The id must parse as an integer; int.Parse throws otherwise, before the list is
			// touched.
			node.AddChildNumber("folderid", int.Parse(id));
			if (!bAll)
			{
				node.AddChildNumber("read", 0);
			}

			listMessages.BeginUpdate();
			listMessages.Items.Clear();
			// The wait row has an empty ID and no image index set, so IsUnread does not count it.
			listMessages.Items.Add( new ListViewItem( new string[] { "", "Please wait" }	) );
			listMessages.EndUpdate();

			formMain.Instance().StartRPC(node, "message_list", new ResponseFunction(ReceiveListOfMessages), "", null);
		}

		/// <param name="s">ignored</param>
		/// <param name="userdata">ignored</param>
		/// <param name="response">when message finished</param>
		public void ReceiveListOfMessages(EDFNode response, string s, object userdata)
		{
			// Process the response
			listMessages.BeginUpdate();
			listMessages.Items.Clear();
			LoadInMessageNode(response, "");
			listMessages.EndUpdate();
			// Passing true scrolls the first unread row into view once the refreshed list has been
			// counted.
			UpdateFoldersTabCounters(true);
		}

		public void HandleMessageAdd(string id, string folder, string subject)
		{
			// The match is on the folder name shown in the label, not on a folder id.
			if (folder == labelFolderName.Text)
			{
				ListViewItem item = new ListViewItem();
				// Rows added this way show as unread, but the folder counter is not recounted
				// here.
				item.ImageIndex = 6;
				item.Text = id;
				item.SubItems.Add(StringHelpers.DecodeQuotes(subject));
				listMessages.Items.Add(item);
			}
		}

		/// <summary>
		/// Load in all the messages as indicated by a message_list response
		/// </summary>
		/// <param name="rootNode">root list node</param>
		/// <param name="prefix">don't really need this</param>
		public void LoadInMessageNode(EDFNode rootNode, string prefix)
		{
			ArrayList children = rootNode.GetChildren("message");
			for (int i=0;i<children.Count;i++)
			{
				EDFNode node=(EDFNode)children[i];

				string id = node.val;
				string subject = StringHelpers.DecodeQuotes(node.GetOnlyChildValue("subject"));
				string read = node.GetOnlyChildValue("read");
				EDFNode fromNode = node.GetOnlyChild("replyto");

				ListViewItem item = new ListViewItem();
				
				// Any read value other than "1" shows the unread image.
				if (read == "1")
					item.ImageIndex = 5;
				else
					item.ImageIndex = 6;
					
				item.Text = id;
				item.SubItems.Add(subject);

				listMessages.Items.Add(item);

				// Recursing into the message node adds its nested message children straight after
				// it, so each reply follows its parent in depth-first order; prefix grows by " -"
				// per level.
				LoadInMessageNode(node, prefix + " -");
			}
		}

		private void listMessages_ItemActivate(object sender, EventArgs e)
		{
			// Uses the first selected row; its text is the message id handed to the message tab.
			ListViewItem item = listMessages.Items[listMessages.SelectedIndices[0]];

			string id = item.Text;
			formMain.Instance().tabMsg.GoToMessage(id);

		}

		private void MarkAsRead(ListViewItem item)
		{
			bool bChanged = false;
			// Only a change from not-read triggers a recount, so marking an already read row again
			// leaves the folder counter alone.
			if (item.ImageIndex != 5)
			{
				bChanged = true;
			}

			item.ImageIndex = 5;

			if (bChanged)
			{
				UpdateFoldersTabCounters(false);
			}
		}

		
		private bool IsUnread(ListViewItem item)
		{
			if (item.ImageIndex == 6)
			{
				return true;
			}
			return false;
		}

		private void UpdateFoldersTabCounters(bool EnsureUnreadVisible)
		{
			// count unread messages
			// get index of first unread message

			int count = 0;
			int itemfound = -1;
			for (int i=0;i<listMessages.Items.Count;i++)
			{
				ListViewItem item = listMessages.Items[i];

				if (IsUnread(item))
				{
					count++;

					if (itemfound < 0)
					{
						// Here item.Index equals i, so rows read, unread, unread give count 2 and
						// itemfound 1.
						itemfound = item.Index;
					}
				}
			}

			string str = string.Format("{0}", count );

			// The counter is keyed by the folder name in the label and given the decimal text of
			// count.
			formMain.Instance().tabFolders.UpdateUnreadCounter(labelFolderName.Text, str);

			if (EnsureUnreadVisible && itemfound >= 0)
				listMessages.EnsureVisible(itemfound);
		}

		/// <summary>
		/// Scans from the top on each call and returns the index of the first unread row, or -1
		/// when none is unread.
		/// </summary>
		public int GetNextUnreadItemIndex()
		{
			for (int i=0;i<listMessages.Items.Count;i++)
			{
				ListViewItem item = listMessages.Items[i];

				if (IsUnread(item))
				{
					return item.Index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns false and opens nothing when no row shows as unread.
		/// </summary>
		public bool GetNextUnread()
		{
			int item = GetNextUnreadItemIndex();
			if (item >= 0)
			{
				string id = listMessages.Items[item].Text;
				formMain.Instance().tabMsg.GoToMessage(id);
				return true;
			}

			return false;
		}

		private ListViewItem FindMessage(string id)
		{
			for (int i=0;i<listMessages.Items.Count;i++)
			{
				ListViewItem item = listMessages.Items[i];

				// Linear search on the ID column text; the first match wins, and null means not
				// found.
				if (item.Text == id)
					return item;
			}

			return null;
		}

		public void MarkAsRead(string foldername, string id)
		{
			if (labelFolderName.Text == foldername)
			{
				ListViewItem item = FindMessage(id);

				// When the folder is shown but the id is not in the list, the counter is set to
				// "?" because the true count is unknown.
				if (item != null)
				{
					MarkAsRead(item);
					return;
				}
				else
				{
					// must have been added - at least update the counter to show it's unread
					formMain.Instance().tabFolders.UpdateUnreadCounter(foldername, "?");
				}
			}
		}

		/// <summary>
		/// Clears down for next times
		/// </summary>
		public void Cleardown()
		{
			// After this, HandleMessageAdd and MarkAsRead ignore every folder unless one is named
			// exactly like this text.
			labelFolderName.Text = "(no folder)";
			listMessages.Items.Clear();
		}

	} // class
} // namespace
