using System;
using System.Windows.Forms;

namespace nUAnCE
{
	/// <summary>
	/// This is the user list tab
	/// </summary>
	public class UsersTab : TabPage
	{
		// Docked controls
		private ListView listUsers;

		// Various list view columns
		private ColumnHeader columnName;
		/// <summary>
		/// Holds the numeric user id, which lookups and paging read back as sub-item 1.
		/// </summary>
		private ColumnHeader columnID;
        private ColumnHeader columnLocation;

		private ContextMenu UserContextMenu;
		private MenuItem menuItemPage;

		public void Init()
		{
			// Contruct the controls. I sometimes dislike
			// how the Designer does this

			// Column header sizes
			columnName = new ColumnHeader();	// Name
			columnName.Text = "Name";
			columnName.Width = 100;

			columnID = new ColumnHeader();	// ID
			columnID.Text = "ID";
			// Zero width hides the id column while keeping it as sub-item 1 for lookups.
			columnID.Width = 0;			// but we never show it

            columnLocation = new ColumnHeader();
            columnLocation.Text = "Location";
            columnLocation.Width = 70;

			// User list context menu
			UserContextMenu = new ContextMenu();
			menuItemPage = new MenuItem();
			UserContextMenu.MenuItems.Add(menuItemPage);

			// User list setup

			listUsers = new ListView();
			Controls.Add(listUsers);
			listUsers.Columns.Add(columnName);
			listUsers.Columns.Add(columnID);
            listUsers.Columns.Add(columnLocation);
			listUsers.ContextMenu = UserContextMenu;
			listUsers.FullRowSelect = true;
			listUsers.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			listUsers.View = View.Details;			
			listUsers.ItemActivate += new EventHandler(listUsers_ItemActivate);
			listUsers.ColumnClick += new ColumnClickEventHandler(listUsers_ColumnClick);

			// Status image indexes 1 to 4 from UserStatusToImage refer to this shared list.
			listUsers.LargeImageList = formMain.Instance().imageList;
			listUsers.SmallImageList = formMain.Instance().imageList;

			Resize += new EventHandler(UsersTab_Resize);

            // This registration is never removed.
            formMain.Instance().AddFontChangeControl(listUsers);

			menuItemPage.Text = "Page";
			menuItemPage.Click += new EventHandler(menuItemPage_Click);
		}

		// Resize our children
		private void UsersTab_Resize(object sender, EventArgs e)
		{
			//
			// Resize the list view. Tabs don't
			// seem to auto-resize children like other windows
			//

			WindowHelpers.SizeControlToTab(this, listUsers, true, true);
			Tidyup();
		}

		/// <summary>
		/// Set widths etc of list view
		/// </summary>
		private void Tidyup()
		{
			WindowHelpers.TidyListView(listUsers, 0);
		}


		/// <summary>
		/// Begin chatting with the selected user
		/// </summary>
		private void PageSelectedUser()
		{
			if (listUsers.SelectedIndices.Count == 0)
				return;

			// Only the first selected row is used.
			ListViewItem	item = listUsers.Items[listUsers.SelectedIndices[0]];
			string			users_id = item.SubItems[1].Text;
			string			users_name = item.Text;
			// Throws if the id cell is not an integer; every row is built with the id as sub-item
			// 1.
			int				ui = int.Parse(users_id);

			formMain p = (formMain)Parent.Parent;
			p.PagerTabForUser(ui, users_name);			
		}


		/// <summary>
		/// Add a line to the list view
		/// </summary>
		public void AddUserItem(EDF.EDFNode node)
		{
			// ignore while we are locked out
			if (!formMain.Instance().bLoggedIn)
				return;

			// Although the returned data is supposed to replace current
			// user info if matched by UID, why bother ? just search the
			// current user database to see if we can find it

			string	useridStr = node.GetOnlyChildValue("userid");
			string	name = node.GetOnlyChildValue("username");
			string	timeoff = node.GetOnlyChildValue("timeoff");
			string	statusStr = node.GetOnlyChildValue("status");
			string	locationStr = node.GetOnlyChildValue("location");

			// Throws FormatException if the node has no integer userid.
			ListViewItem item = FindUserItem(int.Parse(useridStr));
			if (item != null)
			{
				// An existing row only has its status icon refreshed; name and location stay as
				// first added.
				UpdateUserItem(node);
				return;
			}

			item = new ListViewItem();
			item.Text			= name;
			item.SubItems.Add( useridStr );
			item.SubItems.Add( locationStr );

			// Rows are added without Tidyup, so column widths are not recalculated here.
			item.ImageIndex = UserStatusToImage(statusStr);

			listUsers.Items.Add(item);
		}

		/// <summary>
		/// Update the item, tell main form anything else (user desc / offline time etc)
		/// </summary>
		public void UpdateUserItem(EDF.EDFNode node)
		{
			int			userid = int.Parse( node.GetOnlyChildValue("userid") );
			string		desc = StringHelpers.DecodeQuotes(node.GetOnlyChildValue("statusmsg") ?? "");
			string		name = node.GetOnlyChildValue("username");
			string		statusStr = node.GetOnlyChildValue("status");

			ListViewItem item = FindUserItem(userid);
			if (item == null)
			{
                // Reached when a status update arrives for a user not in the list; the update is
                // logged and dropped.
                formMain.Instance().Log("Warning : AWOL user " + name);
				return;
			}

			item.ImageIndex = UserStatusToImage(statusStr);
			// Example: status 6 gives flags "BI" and image 4.
			formMain.Instance().Log("Status : " + name + " " + UserStatusToString(statusStr) + " " + desc);
		}


		public ListViewItem FindUserItem(int userid)
		{
            for (int i = 0; i < listUsers.Items.Count; i++)
            {
                ListViewItem item = listUsers.Items[i];
                // A linear scan over all rows that parses each id cell; cost grows with the number
                // of users listed.
                if (int.Parse(item.SubItems[1].Text) == userid)
                {
                    return item;
                }
            }

            // otherwise
            return null;
		}

		public void DeleteUserItem(EDF.EDFNode node)
		{
			int userid = int.Parse( node.GetOnlyChildValue("userid") );
			ListViewItem item = FindUserItem(userid);
			if (item != null)
			{
				listUsers.Items.Remove(item);
			}
		}

		public int UserStatusToImage(string status)
		{
			// Only bits 2 and 4 choose the icon; other bits are ignored. Example: status 2 gives
			// image 3, status 0 gives image 1.
			uint v = uint.Parse(status);		

			bool b = ((v & 2) != 0);
			bool i = ((v & 4) != 0);

			if (!b)
			{
				if (!i)
					return 1;	// Offline
				else
					return 2;	// Inactive
			}
			else
			{
				if (!i)
					return 3;	// Online
				else
					return 4;	// Idle
			}

		}

		public string UserStatusToString(string status)
		{
			uint v = uint.Parse(status);		
			string s = "";

			// One letter per set bit from 2 to 512, in bit order; bit 1 and bits above 512 add
			// nothing. Example: 2 + 8 + 512 = 522 gives "BTF".
			if ( (v & 2) != 0 ) s += "B";
			if ( (v & 4) != 0 ) s += "I";
			if ( (v & 8) != 0 ) s += "T";
			if ( (v & 16) != 0) s += "A";
			if ( (v & 32) != 0) s += "G";
			if ( (v & 64) != 0) s += "S";
			if ( (v & 128) != 0)s += "N";
			if ( (v & 256) != 0)s += "s";
			if ( (v & 512)!= 0) s += "F";
			
			return s;
		}

		public void PopulateUserListViewItem(ListViewItem item, EDF.EDFNode node)
		{
			// In this reply format the user id is the node's own value, not a "userid" child as in
			// AddUserItem.
			string		userid = node.val;
			string		name = node.GetOnlyChildValue("name");
			// Every user node must hold a login child; without one the next line dereferences
			// null.
			EDF.EDFNode loginNode = node.GetOnlyChild("login");
			string		timeoff = loginNode.GetOnlyChildValue("timeoff");
			string		statusStr = loginNode.GetOnlyChildValue("status");
			string		locationStr = loginNode.GetOnlyChildValue("location");
			
			item.Text = name;
			item.SubItems.Add( userid );
			item.SubItems.Add( locationStr );

			item.ImageIndex = UserStatusToImage(statusStr);
		}


		/// <summary>
		/// Callback handler for user list (from the request in GetUserListStart)
		/// </summary>
		public void GetUserListFinish(EDF.EDFNode response, string s, object userdata)
		{
			// <response>
			//   user
			//     userid      = 73250
			//     name        = "Test"
			//     wins        = 0
			//     losses      = 0
			//     ties        = 0
			//     xrank       = 0
			//     friendly    = 0
			//     aggressive  = 0
			//     ininfluence = 0
			//     outinfluence= 0
			//     balance     = 0
			//     billed      = 0
			//     langid      = 0
			//     login
			//       desc    = "Online"
			//       timeon  = 0
			//       timeoff = 0
			//       status  = 0

			// collect the children as an array list
			System.Collections.ArrayList al = response.GetChildren("user");
			formMain.Instance().Log("Reading in " + al.Count + " users");
			
			
			// 
			// populate list box
			//
			listUsers.BeginUpdate();
			// A full reload replaces all rows, so updates applied earlier are discarded.
			listUsers.Items.Clear();
			for (int i = 0; i < al.Count; i++)
			{
				EDF.EDFNode un = (EDF.EDFNode)al[i];

				// Add the item
				ListViewItem item = new ListViewItem();
				PopulateUserListViewItem(item, un);
				listUsers.Items.Add(item);
			}
			Tidyup();
			// Tidyup runs inside the update block so widths are set before the list repaints once.
			listUsers.EndUpdate();

			// finished, as are the RPC
			formMain.Instance().Log("Users loaded");
		}

		
		// Page the user, when the user double clicks a user in the
		// list, or presses a context menu item Page
		public void listUsers_ItemActivate(Object sender, EventArgs e)
		{
			PageSelectedUser();
		}

		public void menuItemPage_Click(Object sender, EventArgs e)
		{
			PageSelectedUser();
		}

		public void listUsers_ColumnClick(Object sender, ColumnClickEventArgs e)
		{
		}



		//
		// RPC (outbound from Tab) stuff
		//

		public void GetUserListStart()
		{
			Log("Requesting user list...");
			EDF.EDFNode node = new EDF.EDFNode();
		    // Search type 1 is sent as a number; its meaning is set by the server.
		    node.AddChildNumber("searchtype", 1);
			// Empty tag and null userdata; GetUserListFinish reads neither.
			formMain.Instance().StartRPC(node, "user_list", new ResponseFunction(GetUserListFinish), "", null);
		}

		public void Log(string s)
		{
			formMain.Instance().Log(s);
		}


	}
}
