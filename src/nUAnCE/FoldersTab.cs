/*
 * Shows the board's folders as rows holding a name, an unread count and a zero-width id column,
 * and opens a folder's message list on request. Init builds the list view, so it must run before
 * any other member touches listFolders. GetFolderListStart sends a folder_list request through
 * formMain, and its reply reaches GetFolderListFinish, which rebuilds every row. Activating a row,
 * or calling GetNextUnread, passes that row's id and name to the messages tab. The unread column
 * is kept as text and is changed in place by folder name.
 */
using System;
using System.Windows.Forms;

namespace nUAnCE
{
	/// <summary>
	/// This is the folder list tab, with each folder's unread count
	/// </summary>
	public class FoldersTab : TabPage
	{
		private ListView listFolders;

		private ColumnHeader columnName;
		private ColumnHeader columnUnread;
		/// <summary>
		/// Holds the folder id as sub-item 2.
		/// </summary>
		private ColumnHeader columnID;

		public void Init()
		{
			columnName = new ColumnHeader();
			columnName.Text = "Name";
			columnName.Width = 100;

			columnUnread = new ColumnHeader();
			columnUnread.Text = "Unread";
			columnUnread.TextAlign = HorizontalAlignment.Right;
			columnUnread.Width = 50;

			columnID = new ColumnHeader();
			columnID.Text = "ID";
			columnID.Width = 0;			// but we never show it

			listFolders = new ListView();
			Controls.Add(listFolders);
			listFolders.Columns.Add(columnName);
			listFolders.Columns.Add(columnUnread);
			listFolders.Columns.Add(columnID);
			listFolders.FullRowSelect = true;
			listFolders.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			listFolders.View = View.Details;
			listFolders.ItemActivate += new EventHandler(listFolders_ItemActivate);

			// Image 0 of the shared list is the folder icon.
			listFolders.LargeImageList = formMain.Instance().imageList;
			listFolders.SmallImageList = formMain.Instance().imageList;

			Resize += new EventHandler(FoldersTab_Resize);

			formMain.Instance().AddFontChangeControl(listFolders);
		}

		private void FoldersTab_Resize(object sender, EventArgs e)
		{
			WindowHelpers.SizeControlToTab(this, listFolders, true, true);
			WindowHelpers.TidyListView(listFolders, 0);
		}

		public void GetFolderListStart()
		{
			Log("Requesting folder list...");
			formMain.Instance().StartRPC(new EDF.EDFNode(), "folder_list", new ResponseFunction(GetFolderListFinish), "", null);
		}

		/// <summary>
		/// Callback handler for folder list (from the request in GetFolderListStart)
		/// </summary>
		public void GetFolderListFinish(EDF.EDFNode response, string s, object userdata)
		{
			System.Collections.ArrayList al = response.GetChildren("folder");

			listFolders.BeginUpdate();
			// Clearing first makes each reply replace the rows rather than add to them, and
			// BeginUpdate holds off redrawing until EndUpdate.
			listFolders.Items.Clear();
			for (int i = 0; i < al.Count; i++)
			{
				EDF.EDFNode fn = (EDF.EDFNode)al[i];

				ListViewItem item = new ListViewItem();
				item.Text = fn.GetOnlyChildValue("name");
				item.SubItems.Add(fn.GetOnlyChildValue("unread"));
				// The folder node's own value is its id, and OpenFolder reads it back from this
				// third cell.
				item.SubItems.Add(fn.val);
				item.ImageIndex = 0;
				listFolders.Items.Add(item);
			}
			WindowHelpers.TidyListView(listFolders, 0);
			listFolders.EndUpdate();

			Log("Folders loaded");
		}

		private void listFolders_ItemActivate(object sender, EventArgs e)
		{
			OpenFolder(listFolders.Items[listFolders.SelectedIndices[0]]);
		}

		/// <summary>
		/// Lists the folder's messages, only the unread ones while View > Get Unread is checked
		/// </summary>
		private void OpenFolder(ListViewItem item)
		{
			// bAll is true exactly when that menu item is unchecked.
			bool bAll = !formMain.Instance().MenuItemGetReadMessages.Checked;
			formMain.Instance().tabMessages.GoToFolder(item.SubItems[2].Text, item.Text, bAll);
		}

		/// <summary>
		/// Opens the first folder whose unread count is above 0.
		/// </summary>
		public bool GetNextUnread()
		{
			for (int i = 0; i < listFolders.Items.Count; i++)
			{
				ListViewItem item = listFolders.Items[i];
				int count;
				// Rows are tried in list order, and a count that is not a number is passed over:
				// with counts 0, x and 2, the third row opens.
				if (int.TryParse(item.SubItems[1].Text, out count) && count > 0)
				{
					OpenFolder(item);
					return true;
				}
			}
			return false;
		}

		private ListViewItem FindFolder(string foldername)
		{
			for (int i = 0; i < listFolders.Items.Count; i++)
			{
				// This matches the shown name, so when two folders share a name only the first is
				// found.
				if (listFolders.Items[i].Text == foldername)
					return listFolders.Items[i];
			}
			return null;
		}

		public void IncrementUnreadCount(string foldername)
		{
			ListViewItem item = FindFolder(foldername);
			int count;
			// An unknown folder, or a count that is not a number, is left as it is; otherwise "4"
			// becomes "5".
			if (item != null && int.TryParse(item.SubItems[1].Text, out count))
				item.SubItems[1].Text = (count + 1).ToString();
		}

		public void UpdateUnreadCounter(string foldername, string count)
		{
			ListViewItem item = FindFolder(foldername);
			// The text is stored as given; if it is not a number, IncrementUnreadCount and
			// GetNextUnread pass the row over.
			if (item != null)
				item.SubItems[1].Text = count;
		}

		public void Log(string s)
		{
			formMain.Instance().Log(s);
		}
	}
}
