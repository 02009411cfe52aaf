/*
 * Checks the folder and message lists, reading messages, and the Next Unread walk, all through the
 * running client and a peer that posts. Folder rows read "name|count|field" and message rows read
 * "id|subject". The count falls as messages are read and rises as new ones are announced. Each
 * test posts as bob first, logs in as alice, and then waits for the lists to settle, because
 * updates from the server arrive asynchronously.
 */
using System.Linq;
using System.Windows.Forms;
using EDF;
using Xunit;

namespace nUAnCE.Tests
{
	public class FoldersTests
	{
		private static string[] Folders(Board board)
		{
			return board.Rows(board.Main.tabFolders, "listFolders");
		}

		private static string[] Messages(Board board)
		{
			return board.Rows(board.Main.tabMessages, "listMessages");
		}

		[Fact]
		public void FoldersShowUnreadCountsAndListTheirMessages()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				bob.Post("general", "one", "first");
				// The trailing 1 posts this message as a reply to message 1, as the "Replied by"
				// line checked in ReadingShowsTheMessageWithNotesAndReplies shows.
				bob.Post("general", "re one", "second", 1);
				bob.Post("general", "three", "third");
				board.StartLoggedIn("alice");
				// General shows all three of bob's messages as unread and chat shows none. The
				// third field stays 1 for general and 2 for chat in every assertion here.
				Assert.Equal(new[] { "general|3|1", "chat|0|2" }, Folders(board));

				// Activating a folder row lists that folder's messages and switches the selected
				// tab to tabMessages.
				board.Activate(board.Main.tabFolders, "listFolders", 0);
				Assert.True(board.Until(() => Messages(board).SequenceEqual(new[] { "1|one", "2|re one", "3|three" })));
				Assert.True(board.OnUI(() => board.Main.tabControl.SelectedTab == board.Main.tabMessages));
				Assert.Equal("general", board.OnUI(() => board.Main.tabMessages.labelFolderName.Text));

				// Reading message row 1 ("2|re one") drops the general count from 3 to 2.
				board.Activate(board.Main.tabMessages, "listMessages", 1);
				Assert.True(board.Until(() => Folders(board)[0] == "general|2|1"));

				// After Get Unread, reopening the folder lists only messages 1 and 3, because
				// message 2 has just been read.
				board.Menu("View", "Get Unread");
				board.Activate(board.Main.tabFolders, "listFolders", 0);
				Assert.True(board.Until(() => Messages(board).SequenceEqual(new[] { "1|one", "3|three" })));
			}
		}

		[Fact]
		public void AnnouncedMessageRaisesTheCountAndJoinsTheShownFolder()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				board.StartLoggedIn("alice");
				board.Activate(board.Main.tabFolders, "listFolders", 1);
				// The test waits for the empty chat listing before bob posts, so that the row
				// checked later can only come from the announcement.
				Assert.True(board.Until(() => board.Main.tabMessages.labelFolderName.Text == "chat" && Messages(board).Length == 0));

				bob.Post("chat", "news", "text");
				bob.Post("general", "elsewhere", "text");
				// Each announced post raises its own folder's count by one. Only the chat post
				// joins the list shown, since chat is the open folder.
				Assert.True(board.Until(() => Folders(board).SequenceEqual(new[] { "general|1|1", "chat|1|2" })));
				Assert.Equal(new[] { "1|news" }, Messages(board));
				Assert.Equal(6, board.OnUI(() => Board.Field<ListView>(board.Main.tabMessages, "listMessages").Items[0].ImageIndex));
				Assert.Contains("MessageAdd chat-bob-news", board.Log());
			}
		}

		[Fact]
		public void ReadingShowsTheMessageWithNotesAndReplies()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				bob.Post("general", "one", "line 1\nline 2");
				bob.Post("general", "re one", "second", 1);
				// A message_edit that adds an attachment with the annotation content type appears
				// under the message as "Note from bob".
				EDFNode edit = new EDFNode();
				edit.AddChildNumber("folderid", 1);
				edit.AddChildNumber("messageid", 1);
				EDFNode note = edit.AddChild("attachment", "add");
				note.AddChild("content-type", "text/x-ua-annotation");
				note.AddChild("text", "a note");
				bob.Request("message_edit", edit);

				board.StartLoggedIn("alice");
				board.ReadFirstMessage();
				Assert.True(board.Until(() => board.MessageText().Contains("Replied by")));
				// The expected layout is header lines, then the body with \n turned into \r\n,
				// then the notes, then the reply links.
				Assert.Equal("ID:1  NumReplies:1\r\nFrom:bob\r\nTo:\r\nFolder:general\r\nSubject:one\r\nline 1\r\nline 2\r\n"
					+ "Note from bob\r\na note\r\nReplied by : 2 (bob)\r\n", board.MessageText());
				Assert.True(board.OnUI(() => board.Main.tabControl.SelectedTab == board.Main.tabMsg));
				// Reading message 1 lowers the general count from 2 to 1.
				Assert.True(board.Until(() => Folders(board)[0] == "general|1|1"));

				// Go on a selected message number
				board.OnUI(() => board.MessageTextBox().Select(board.MessageText().IndexOf("2 (bob)"), 1));
				// One character at the "2" of "2 (bob)" is selected. buttonUseSelection opens
				// message 2, and reading it brings the general count to 0.
				board.Click(board.Main.tabMsg, "buttonUseSelection");
				Assert.True(board.Until(() => board.MessageText().StartsWith("ID:2") && board.MessageText().Contains("In reply to : 1 (bob)")));
				Assert.True(board.Until(() => Folders(board)[0] == "general|0|1"));
			}
		}

		[Fact]
		public void NextUnreadWalksMessagesThenFoldersThenShowsTheLog()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				bob.Post("general", "g", "text");
				bob.Post("chat", "c", "text");
				board.StartLoggedIn("alice");

				// Successive presses first open the first folder with unread messages, then read
				// its first unread message. The next press moves on to chat, leaving "(no
				// message)" in the reader, and the one after reads message 2. Once nothing is
				// unread, the log tab is shown and the folder and message panes are emptied.
				board.Menu("Next Unread");
				Assert.True(board.Until(() => board.Main.tabMessages.labelFolderName.Text == "general" && Messages(board).SequenceEqual(new[] { "1|g" })));
				board.Menu("Next Unread");
				Assert.True(board.Until(() => board.MessageText().StartsWith("ID:1") && Folders(board)[0] == "general|0|1"));
				board.Menu("Next Unread");
				Assert.True(board.Until(() => board.Main.tabMessages.labelFolderName.Text == "chat" && Messages(board).SequenceEqual(new[] { "2|c" })));
				Assert.Equal("(no message)", board.MessageText());
				board.Menu("Next Unread");
				Assert.True(board.Until(() => board.MessageText().StartsWith("ID:2") && Folders(board)[1] == "chat|0|2"));
				board.Menu("Next Unread");
				Assert.True(board.Until(() => board.Main.tabControl.SelectedTab == board.Main.tabLog));
				Assert.Equal("(no folder)", board.OnUI(() => board.Main.tabMessages.labelFolderName.Text));
				Assert.Empty(Messages(board));
			}
		}
	}
}
