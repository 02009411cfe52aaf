/*
 * Tests for the users list and the pager tabs, driven through a Board harness and simulated Peer
 * clients. Most tests start a board logged in as alice, have peers log in, send requests or
 * disconnect, and then poll with Until until the list rows or log lines reach the expected state.
 * UI state is read and changed through OnUI, and list rows are read as "name|id|location" strings.
 * Some tests instead call the tab methods directly with hand-built EDF nodes.
 */
using System.Linq;
using System.Windows.Forms;
using EDF;
using Xunit;

namespace nUAnCE.Tests
{
	public class UsersTests
	{
		/// <summary>
		/// Returns one string per row of the users tab's listUsers list, as the Board harness reads
		/// it.
		/// </summary>
		private static string[] Users(Board board)
		{
			return board.Rows(board.Main.tabUsers, "listUsers");
		}

		/// <summary>
		/// Children come as alternating name and value items, each turned into a string, so
		/// Node("user_login", "userid", 7) adds a userid child holding "7". The array must hold an
		/// even number of items.
		/// </summary>
		private static EDFNode Node(string val, params object[] children)
		{
			EDFNode node = new EDFNode("announcement", val, false);
			for (int i = 0; i < children.Length; i += 2)
				node.AddChild(children[i].ToString(), children[i + 1].ToString());
			return node;
		}

		[Fact]
		public void UsersListFollowsLoginsStatusAndLogouts()
		{
			using (Board board = new Board())
			{
				board.StartLoggedIn("alice");
				Peer bob = new Peer(board, "bob");
				// Rows keep this order: alice with id 1, then bob with id 2, both at the loopback
				// address.
				Assert.True(board.Until(() => Users(board).SequenceEqual(new[] { "alice|1|127.0.0.1", "bob|2|127.0.0.1" })));
				Assert.Contains("Login : bob", board.Log());

				EDFNode edit = new EDFNode();
				edit.AddChild("login", "").AddChild("statusmsg", "away");
				bob.Request("user_edit", edit);
				// The letter B in this line is the status letter for bob's status bits.
				Assert.True(board.Until(() => board.Log().Contains("Status : bob B away")));

				// Dropping the peer's connection shows up on the board as a logout with
				// "Connection lost", and bob's row is removed.
				bob.Dispose();
				Assert.True(board.Until(() => Users(board).SequenceEqual(new[] { "alice|1|127.0.0.1" })));
				Assert.Contains("Logout : bob - Connection lost", board.Log());

				using (new Peer(board, "carol"))
				{
					Assert.True(board.Until(() => Users(board).Length == 2));
					board.Menu("Edit", "Refresh Users");
					// The count of exactly one checks that the refresh read the two users a single
					// time.
					Assert.True(board.Until(() => board.Log().Count(l => l == "Reading in 2 users") == 1));
				}
			}
		}

		[Fact]
		public void UserRowsAreKeptByUserId()
		{
			using (Board board = new Board())
			{
				board.StartLoggedIn("alice");
				board.OnUI(() =>
				{
					board.Main.tabUsers.AddUserItem(Node("user_login", "userid", 7, "username", "dave", "status", 2, "location", "here"));
					// The second login for userid 7 updates the existing row instead of adding
					// one. The row keeps the location "here", and its icon follows the new status
					// 6, which maps to image 4.
					board.Main.tabUsers.AddUserItem(Node("user_login", "userid", 7, "username", "dave", "status", 6, "location", "there"));
				});
				Assert.Equal(new[] { "alice|1|127.0.0.1", "dave|7|here" }, Users(board));
				Assert.Equal(4, board.OnUI(() => board.Main.tabUsers.FindUserItem(7).ImageIndex));

				// Updating an unknown userid 8 logs an AWOL warning and adds no row.
				board.OnUI(() => board.Main.tabUsers.UpdateUserItem(Node("user_status", "userid", 8, "username", "eve", "status", 2)));
				Assert.Equal("Warning : AWOL user eve", board.Log().Last());
				board.OnUI(() => board.Main.tabUsers.DeleteUserItem(Node("user_logout", "userid", 7)));
				Assert.Equal(new[] { "alice|1|127.0.0.1" }, Users(board));
			}
		}

		[Fact]
		public void StatusIconsAndLettersFollowTheBits()
		{
			UsersTab tab = new UsersTab();
			// 0→1, 4→2, 2→3, 6→4; 258 is 256+2 and maps like 2, so bit 256 does not change the
			// icon.
			Assert.Equal(new[] { 1, 2, 3, 4, 3 }, new[] { "0", "4", "2", "6", "258" }.Select(tab.UserStatusToImage));
			// 522 is 512+8+2 and gives three letters, 2047 has its low eleven bits set and gives
			// nine, and 1 alone gives none.
			Assert.Equal("BTF", tab.UserStatusToString("522"));
			Assert.Equal("BITAGSNsF", tab.UserStatusToString("2047"));
			Assert.Equal("", tab.UserStatusToString("1"));
		}

		[Fact]
		public void PagingSendsShowsAndReceives()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				board.StartLoggedIn("alice");
				// Activating row 1 (bob) opens a pager tab for him and selects it.
				board.Activate(board.Main.tabUsers, "listUsers", 1);
				PagerTab tab = null;
				Assert.True(board.Until(() => (tab = board.Main.tabControl.SelectedTab as PagerTab) != null));
				Assert.Equal("bob", board.OnUI(() => tab.Text));

				board.OnUI(() => tab.textEdit.Text = "  ");
				board.Click(tab, "buttonSend");
				Assert.True(board.Until(() => tab.textHistory.Text == "*Not sending an empty page*\r\n"));

				board.OnUI(() => tab.textEdit.Text = "say \"hello\"");
				Enter(board, tab);
				// Quotes in the typed text are sent backslash-escaped, and fromid 1 is alice's id.
				EDFNode page = bob.Next("user_page");
				Assert.Equal(new[] { "alice", "1", "say \\\"hello\\\"" }, new[] { page.GetOnlyChildValue("fromname"), page.GetOnlyChildValue("fromid"), page.GetOnlyChildValue("text") });
				Assert.True(board.Until(() => tab.textHistory.Text.StartsWith("You : say \"hello\"\r\n") && tab.textEdit.Text == ""));

				EDFNode contact = new EDFNode();
				contact.AddChild("toname", "alice");
				// The incoming escaped quotes are shown plain, and the \n becomes CRLF in the
				// history.
				contact.AddChild("text", "hi \\\"you\\\"\nthere");
				contact.AddChildNumber("toid", 1);
				Assert.Equal("user_contact", bob.Request("user_contact", contact).val);
				Assert.True(board.Until(() => tab.textHistory.Text.StartsWith("bob : hi \"you\"\r\nthere\r\n")));
				// The page from bob goes to the tab that is already open, so only one user tab
				// exists.
				Assert.Equal(1, board.OnUI(() => board.Main.userTabs.Count));

				// With CR-sends cleared, Enter does not send, and "later" waits for the Send
				// button.
				board.OnUI(() => Board.Field<CheckBox>(tab, "checkBoxCRSends").Checked = false);
				board.OnUI(() => tab.textEdit.Text = "later");
				Enter(board, tab);
				bob.Dispose();
				Assert.True(board.Until(() => board.Log().Contains("Logout : bob - Connection lost")));
				board.Click(tab, "buttonSend");
				// bob has logged out, so the send fails with user_not_on, and the history shows
				// the error and then the text.
				Assert.True(board.Until(() => tab.textHistory.Text.StartsWith("*Pager error\r\n*user_not_on\r\nYou : later\r\n")));

				board.OnUI(() => tab.textEdit.Focus());
				board.Click(tab, "buttonClose");
				Assert.True(board.Until(() => !board.Main.tabControl.TabPages.Contains(tab) && board.Main.userTabs.Count == 0));
			}
		}

		private static void Enter(Board board, PagerTab tab)
		{
			// Calls Control's protected OnKeyPress with a carriage return, as a typed Enter would
			// reach the edit box's handlers.
			board.OnUI(() => typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(tab.textEdit, new object[] { new KeyPressEventArgs('\r') }));
		}

		[Fact]
		public void IncomingPageOpensATabForTheSender()
		{
			using (Board board = new Board())
			using (Peer carol = new Peer(board, "carol"))
			{
				board.StartLoggedIn("alice");
				EDFNode contact = new EDFNode();
				contact.AddChild("toname", "alice");
				contact.AddChild("text", "ping");
				contact.AddChildNumber("toid", 1);
				carol.Request("user_contact", contact);
				Assert.True(board.Until(() => board.Main.userTabs.Contains("carol")));
				PagerTab tab = board.OnUI(() => (PagerTab)board.Main.userTabs["carol"]);
				// toid holds the sender's id.
				Assert.Equal(new object[] { "carol", 3, "carol : ping\r\n" }, board.OnUI(() => new object[] { tab.Text, tab.toid, tab.textHistory.Text }));
			}
		}

		[Fact]
		public void StatusMessageIsSentAndAnnounced()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				board.StartLoggedIn("alice");
				board.Menu("Edit", "Status (doesn't work!)");
				FormStatusMessage dlg = board.Dialog<FormStatusMessage>();
				board.OnUI(() => Board.Field<TextBox>(dlg, "textBoxStatus").Text = "in a \"meeting\"");
				board.Click(dlg, "buttonSetStatus");
				// The reply is shown in a message box, which is closed with OK.
				Assert.Equal(": <reply=\"user_edit\"/>", board.MessageBox("OK"));
				EDFNode status = bob.Next("user_status");
				Assert.Equal(new[] { "alice", "2", "in a \\\"meeting\\\"" }, new[] { status.GetOnlyChildValue("username"), status.GetOnlyChildValue("status"), status.GetOnlyChildValue("statusmsg") });
			}
		}
	}
}
