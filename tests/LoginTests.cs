/*
 * Checks the connection dialog and the login life cycle against the test server. Covers validation
 * of blank or bad fields, a wrong password followed by a retry, and force and shadow logins over
 * an existing session. Also covers a dropped connection, a saved config being restored at the next
 * start, and both exit commands. In these tests, Fill takes the user, the password, then the force
 * and shadow flags, which the final test matches to checkForceLogin and checkShadowConnection.
 */
using System.Linq;
using System.Windows.Forms;
using EDF;
using nUAnCE;
using Xunit;

namespace nUAnCE.Tests
{
	public class LoginTests
	{
		[Fact]
		public void GoodLoginFillsUsersAndFolders()
		{
			using (Board board = new Board())
			{
				board.StartLoggedIn("alice");
				Assert.True(board.OnUI(() => board.Main.bLoggedIn));
				// Alice is listed with the address 127.0.0.1.
				Assert.Contains("alice|1|127.0.0.1", board.Rows(board.Main.tabUsers, "listUsers"));
				Assert.Equal(new[] { "general|0|1", "chat|0|2" }, board.Rows(board.Main.tabFolders, "listFolders"));

				board.Menu("File", "Connect");
				// Choosing Connect while already logged in sends nothing new and only adds this
				// line to the log.
				Assert.True(board.Until(() => board.Log().Last() == "You are already logged in"));
			}
		}

		[Fact]
		public void DialogKeepsBlankFieldsAndCancelStaysDisconnected()
		{
			using (Board board = new Board())
			{
				FormConnectionDetails dlg = board.Start();
				board.Fill(dlg, "alice", "", false, false);
				// A blank password is refused with a message box, and the dialog stays open for
				// correction.
				Assert.Equal(": You must provide a server, port number, username and password.", board.MessageBox("OK"));
				Assert.True(board.OnUI(() => dlg.Visible));

				ConfigData.server = "";
				// A non-numeric port "x" is refused with the same message, and ConfigData.server
				// keeps the empty value set just before.
				board.OnUI(() => { Board.Field<TextBox>(dlg, "textPassword").Text = "secret"; Board.Field<TextBox>(dlg, "textPort").Text = "x"; });
				board.Click(dlg, "buttonOK");
				Assert.Equal(": You must provide a server, port number, username and password.", board.MessageBox("OK"));
				Assert.Equal("", ConfigData.server);

				// Cancel leaves the program running and logged out, and no login is ever sent.
				board.Click(dlg, "buttonCancel");
				board.WaitLoaded();
				Assert.False(board.OnUI(() => board.Main.bLoggedIn));
				Assert.DoesNotContain("Sending login", board.Log());
				Assert.True(board.Running);
			}
		}

		[Fact]
		public void WrongPasswordIsRefusedAndARetryLogsIn()
		{
			using (Board board = new Board())
			{
				board.Fill(board.Start(), "alice", "wrong", false, false);
				// After a refused password the client stays logged out. Connect then reopens the
				// dialog for a retry, and the users are read in only once, by the login that
				// succeeds.
				Assert.True(board.Until(() => board.Log().Contains("Sorry - Invalid login details")));
				Assert.False(board.OnUI(() => board.Main.bLoggedIn));

				board.Menu("File", "Connect");
				board.Fill(board.Dialog<FormConnectionDetails>(), "alice", "secret", false, false);
				Assert.True(board.Until(() => board.Log().Contains("Folders loaded")));
				Assert.Equal(1, board.Log().Count(l => l == "Reading in 1 users"));
				Assert.True(board.OnUI(() => board.Main.bLoggedIn));
			}
		}

		[Fact]
		public void ForceAndShadowAreSentAsSet()
		{
			using (Board board = new Board())
			using (Peer alice = new Peer(board, "alice"))
			using (Peer bob = new Peer(board, "bob"))
			{
				// A peer is already logged in as alice, so a plain login is refused.
				board.Fill(board.Start(), "alice", "secret", false, false);
				Assert.True(board.Until(() => board.Log().Contains("Sorry - User already logged in")));

				board.Menu("File", "Connect");
				// With force and shadow set, the login succeeds. The session it replaced is
				// announced as a logout of user id 1, and the new login status is checked through
				// a user_list request.
				board.Fill(board.Dialog<FormConnectionDetails>(), "alice", "secret", true, true);
				Assert.True(board.Until(() => board.Log().Contains("Folders loaded")));
				Assert.Equal("1", bob.Next("user_logout").GetOnlyChildValue("userid"));

				EDFNode list = new EDFNode();
				list.AddChildNumber("searchtype", 1);
				EDFNode user = bob.Request("user_list", list).GetChildren("user").Cast<EDFNode>().First(u => u.val == "1");
				Assert.Equal("258", user.GetOnlyChild("login").GetOnlyChildValue("status"));
			}
		}

		[Fact]
		public void LosingTheConnectionLogsOut()
		{
			using (Board board = new Board())
			{
				board.StartLoggedIn("alice");
				// A peer forcing a login as alice takes over the session, so the client reports
				// network problems and ends up logged out.
				using (Peer other = new Peer(board, "bob"))
				{
					EDFNode login = new EDFNode();
					login.AddChild("name", "alice");
					login.AddChild("password", "secret");
					login.AddChild("force", "1");
					other.Request("user_login", login);
				}
				Assert.StartsWith("Network problems: ", board.MessageBox("OK"));
				Assert.True(board.Until(() => !board.Main.bLoggedIn));

				// A request sent while disconnected gets no reply; the next login's reply is still its own.
				board.Menu("Edit", "Status (doesn't work!)");
				FormStatusMessage dlg = board.Dialog<FormStatusMessage>();
				board.Click(dlg, "buttonSetStatus");
				Assert.Equal("Network problems: Not connected", board.MessageBox("OK"));
				board.OnUI(() => dlg.Close());
				board.Menu("File", "Connect");
				board.Fill(board.Dialog<FormConnectionDetails>(), "alice", "secret", false, false);
				// The second login succeeds, so "Folders loaded" appears in the log twice in
				// total.
				Assert.True(board.Until(() => board.Log().Count(l => l == "Folders loaded") == 2));
				Assert.True(board.OnUI(() => board.Main.bLoggedIn));
			}
		}

		[Fact]
		public void SavedConfigIsLoadedAtTheNextStart()
		{
			using (Board board = new Board())
			{
				// The saved details include both flags. "Exit (just die)" asks for confirmation
				// before the program ends.
				board.Fill(board.Start(), "carol", "secret", true, true);
				Assert.True(board.Until(() => board.Log().Contains("Folders loaded")));
				board.Menu("File", "Save Config");
				board.Menu("File", "Exit (just die)");
				Assert.StartsWith("Exit nUAnCE", board.MessageBox("Yes"));
				Assert.True(board.Exited());

				// ConfigData is cleared before the restart, so the prefilled dialog can only have
				// been filled from the saved config.
				ConfigData.server = "";
				ConfigData.username = "";
				FormConnectionDetails dlg = board.Start();
				Assert.Equal(new object[] { "127.0.0.1", board.Port.ToString(), "carol", "secret", true, true }, board.OnUI(() => new object[] {
					Board.Field<TextBox>(dlg, "textServer").Text, Board.Field<TextBox>(dlg, "textPort").Text,
					Board.Field<TextBox>(dlg, "textUser").Text, Board.Field<TextBox>(dlg, "textPassword").Text,
					Board.Field<CheckBox>(dlg, "checkForceLogin").Checked, Board.Field<CheckBox>(dlg, "checkShadowConnection").Checked }));
			}
		}

		[Fact]
		public void ExitLogsOutAndExits()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				board.StartLoggedIn("alice");
				// Bob is told about alice's login. Answering No to the exit prompt keeps
				// everything running, and answering Yes logs out, which is announced, before the
				// program exits.
				Assert.Equal("user_login", bob.Next("announcement").val);

				board.Menu("File", "Exit (logout)");
				Assert.Equal("Exit nUAnCE: Are you sure you want to logout?", board.MessageBox("No"));
				Assert.True(board.Running);

				board.Menu("File", "Exit (logout)");
				board.MessageBox("Yes");
				Assert.Equal("user_logout", bob.Next("announcement").val);
				Assert.True(board.Exited());
			}
		}

		[Fact]
		public void ExitWhenNotLoggedInAsksNothing()
		{
			using (Board board = new Board())
			{
				// When not logged in, Exit (logout) ends the program without any message box.
				board.Click(board.Start(), "buttonCancel");
				board.WaitLoaded();
				board.Menu("File", "Exit (logout)");
				Assert.True(board.Exited());
			}
		}
	}
}
