/*
 * Checks the client's tools: adding a note to a message, choosing a font, clearing the log, the
 * connection status window, and copy and paste between the reader and a pager tab. Each of these
 * runs through the live client after a login. The last test calls WindowHelpers.SizeControlToTab
 * directly, on a bare TabPage and TextBox, with no client running.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace nUAnCE.Tests
{
	public class ToolsTests
	{
		[Fact]
		public void NoteIsAddedAndCancelSendsNothing()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				bob.Post("general", "one", "first");
				board.StartLoggedIn("alice");
				board.ReadFirstMessage();

				// The note dialog shows the message text. Cancel closes it, and the single "Adding
				// note" counted below confirms that nothing was sent.
				board.Click(board.Main.tabMsg, "buttonAddNote");
				FormAnnotation dlg = board.Dialog<FormAnnotation>();
				Assert.StartsWith("ID:1", board.OnUI(() => Board.Field<TextBox>(dlg, "textBoxMessage").Text));
				board.Click(dlg, "buttonCancel");
				Assert.True(board.Until(() => !dlg.Visible));

				board.Click(board.Main.tabMsg, "buttonAddNote");
				dlg = board.Dialog<FormAnnotation>();
				board.OnUI(() => Board.Field<TextBox>(dlg, "textBoxAnnotation").Text = "nice");
				board.Click(dlg, "buttonAddNote");
				// Sending a note produces two message boxes in turn: first "Annotating", then the
				// server's message_edit reply as raw EDF text.
				Assert.StartsWith(": Annotating", board.MessageBox("OK"));
				Assert.Equal(": <reply=\"message_edit\"/>", board.MessageBox("OK"));
				Assert.Equal(1, board.Log().Count(l => l == "Adding note"));

				board.OnUI(() => board.Main.tabMsg.GoToMessage("1"));
				Assert.True(board.Until(() => board.MessageText().Contains("first\r\nNote from alice\r\nnice\r\n")));
			}
		}

		[Fact]
		public void FontChangesEveryListAndTextBox()
		{
			using (Board board = new Board())
			{
				board.StartLoggedIn("alice");
				board.Menu("View", "Font");
				FontChooser dlg = board.Dialog<FontChooser>();
				// The size chosen in the dialog is applied to all five lists and text boxes
				// checked below.
				board.OnUI(() => Board.Field<NumericUpDown>(dlg, "updownFontSize").Value = 12);
				board.Click(dlg, "buttonOK");
				Assert.True(board.Until(() => new Control[] { board.Main.tabLog.listBoxLog, board.MessageTextBox(),
					Board.Field<ListView>(board.Main.tabUsers, "listUsers"), Board.Field<ListView>(board.Main.tabFolders, "listFolders"),
					Board.Field<ListView>(board.Main.tabMessages, "listMessages") }.All(c => c.Font.Size == 12)));
			}
		}

		[Fact]
		public void ClearLogLeavesOneLine()
		{
			using (Board board = new Board())
			{
				board.StartLoggedIn("alice");
				board.Menu("View", "Clear Log");
				// Clearing the log empties it and then writes exactly one line.
				Assert.True(board.Until(() => board.Log().SequenceEqual(new[] { "Log cleared" })));
			}
		}

		[Fact]
		public void ConnectionStatusShowsTheSocketAndQueues()
		{
			using (Board board = new Board())
			{
				board.StartLoggedIn("alice");
				board.Menu("View", "Connection Status");
				FormConnectionStatus dlg = board.Dialog<FormConnectionStatus>();
				TextBox status = Board.Field<TextBox>(dlg, "textStatus");
				// Right after login the socket has sent and received 3 nodes, and both queues are
				// empty.
				Assert.Equal("EDFSocket\r\n  Connected : yes\r\n  Server : 127.0.0.1:" + board.Port + "\r\n  Nodes sent : 3\r\n  Nodes received : 3\r\n"
					+ "EDF Queue\r\n  Broadcast Queue : 0\r\n  Outstanding RPCs : 0\r\n", board.OnUI(() => status.Text));

				using (new Peer(board, "bob"))
				{
					// The peer's login sends one more node to the client. buttonUpdate is pressed
					// inside the predicate so that each poll reads fresh status text.
					Assert.True(board.Until(() =>
					{
						Board.Field<Button>(dlg, "buttonUpdate").PerformClick();
						return status.Text.Contains("Nodes received : 4");
					}));
				}
			}
		}

		[Fact]
		public void CopyAndPasteReplaceTheSelection()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				bob.Post("general", "one", "hello world");
				board.StartLoggedIn("alice");
				board.ReadFirstMessage();
				// "hello" is copied from the message reader. Activating users row 1 then opens a
				// PagerTab.
				board.OnUI(() => board.MessageTextBox().Select(board.MessageTextBox().Text.IndexOf("hello"), 5));
				board.Menu("Edit", "Copy");

				board.Activate(board.Main.tabUsers, "listUsers", 1);
				Assert.True(board.Until(() => board.Main.tabControl.SelectedTab is PagerTab));
				PagerTab tab = board.OnUI(() => (PagerTab)board.Main.tabControl.SelectedTab);
				board.OnUI(() =>
				{
					tab.textEdit.Focus();
					tab.textEdit.Text = "abcdef";
					tab.textEdit.Select(2, 2);
				});
				// The paste replaces the selected "cd" in "abcdef", giving "ab" + "hello" + "ef".
				// The selection is left starting at 2 with length 5, covering the pasted text.
				board.Menu("Edit", "Paste");
				Assert.True(board.Until(() => tab.textEdit.Text == "abhelloef"));
				Assert.Equal(new[] { 2, 5 }, board.OnUI(() => new[] { tab.textEdit.SelectionStart, tab.textEdit.SelectionLength }));
			}
		}

		[Fact]
		public void ControlsAreSizedToTheirTab()
		{
			TabPage page = new TabPage();
			page.ClientSize = new Size(200, 300);
			TextBox box = new TextBox();
			box.Multiline = true;
			box.Bounds = new Rectangle(5, 16, 50, 20);

			// With the last flag set, the box is given x 0 and the full width of 200, keeps its
			// top at 16, and fills down to the bottom: 300 - 16 = 284. With the third flag set,
			// the top moves to 0 while the height stays at 284.
			WindowHelpers.SizeControlToTab(page, box, false, true);
			Assert.Equal(new Rectangle(0, 16, 200, 284), box.Bounds);
			WindowHelpers.SizeControlToTab(page, box, true, false);
			Assert.Equal(new Rectangle(0, 0, 200, 284), box.Bounds);
		}
	}
}
