/*
 * Drives the running client through composing posts and checks the results from every side. Each
 * test opens a compose tab, either from Edit > New Message or from buttonReply on a read message,
 * and fills its fields on the UI thread. It then presses buttonSend and checks the outcome in
 * several places: the tab disappears, the log records the addition, a peer sees the server's
 * message_add, and the message comes back intact when it is read. The failure test shows that a
 * rejected send keeps the tab open until buttonClose is pressed.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace nUAnCE.Tests
{
	public class ComposeTests
	{
		/// <summary>
		/// The assignment sits inside the Until predicate, so the compose tab that became selected
		/// is captured by the same check that confirms it exists.
		/// </summary>
		private static ComposeTab NewPost(Board board)
		{
			ComposeTab post = null;
			Assert.True(board.Until(() => (post = board.Main.tabControl.SelectedTab as ComposeTab) != null));
			return post;
		}

		[Fact]
		public void NewMessageIsPostedListedAndAnnounced()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				board.StartLoggedIn("alice");
				board.Activate(board.Main.tabFolders, "listFolders", 1);
				Assert.True(board.Until(() => board.Main.tabMessages.labelFolderName.Text == "chat"));

				board.Menu("Edit", "New Message");
				ComposeTab post = NewPost(board);
				// A new post takes its folder from the folder currently shown, which is "chat"
				// because folder row 1 was activated above. The To and Subject fields start empty.
				Assert.Equal(new[] { "Post", "chat", "", "" }, board.OnUI(() => new[] { post.Text, post.textFolder.Text, post.textTo.Text, post.textSubject.Text }));
				board.OnUI(() =>
				{
					// The quotes in the subject and the CRLF in the body are checked at the end to
					// come back unchanged, which exercises the escaping in both directions.
					post.textSubject.Text = "say \"hi\"";
					post.textBody.Text = "two\r\nlines";
					post.textBody.Focus();
				});
				board.Click(post, "buttonSend");
				// A successful send is seen as the compose tab being removed from the tab control.
				Assert.True(board.Until(() => !board.Main.tabControl.TabPages.Contains(post)));
				Assert.Contains("Message added : 1", board.Log());

				Assert.Equal("chat", bob.Next("message_add").GetOnlyChildValue("foldername"));
				// Activating the folder again refreshes its message list, whose rows read
				// "id|subject".
				board.Activate(board.Main.tabFolders, "listFolders", 1);
				Assert.True(board.Until(() => board.Rows(board.Main.tabMessages, "listMessages").SequenceEqual(new[] { "1|say \"hi\"" })));
				board.Activate(board.Main.tabMessages, "listMessages", 0);
				Assert.True(board.Until(() => board.MessageText().StartsWith("ID:1")));
				Assert.Contains("Subject:say \"hi\"\r\ntwo\r\nlines\r\n", board.MessageText());
			}
		}

		[Fact]
		public void ReplyIsLinkedBothWays()
		{
			using (Board board = new Board())
			using (Peer bob = new Peer(board, "bob"))
			{
				bob.Post("general", "one", "first");
				board.StartLoggedIn("alice");
				board.ReadFirstMessage();

				board.Click(board.Main.tabMsg, "buttonReply");
				ComposeTab post = NewPost(board);
				// A reply takes the folder of the original message, addresses it to the original
				// author, and copies the subject unchanged with no prefix.
				Assert.Equal(new[] { "general", "bob", "one" }, board.OnUI(() => new[] { post.textFolder.Text, post.textTo.Text, post.textSubject.Text }));
				board.OnUI(() => post.textBody.Text = "an answer");
				board.Click(post, "buttonSend");
				Assert.True(board.Until(() => board.Log().Contains("Message added : 2")));

				// The link is checked from both sides: the reply shows "In reply to : 1 (bob)" and
				// the original shows "Replied by : 2 (alice)".
				board.OnUI(() => board.Main.tabMsg.GoToMessage("2"));
				Assert.True(board.Until(() => board.MessageText().Contains("In reply to : 1 (bob)")));
				Assert.Contains("To:bob", board.MessageText());
				board.OnUI(() => board.Main.tabMsg.GoToMessage("1"));
				Assert.True(board.Until(() => board.MessageText().Contains("Replied by : 2 (alice)")));
			}
		}

		[Fact]
		public void PostWithNoFolderShowsTheErrorAndKeepsTheTab()
		{
			using (Board board = new Board())
			{
				board.StartLoggedIn("alice");
				board.Menu("Edit", "New Message");
				ComposeTab post = NewPost(board);
				Assert.Equal("(no folder)", board.OnUI(() => post.textFolder.Text));
				board.Click(post, "buttonSend");
				// With no folder shown, the folder field reads "(no folder)" and the server's
				// folder_not_exist error is reported in a message box. The tab stays open
				// afterwards.
				Assert.Equal(": Post failed : folder_not_exist", board.MessageBox("OK"));
				Assert.True(board.OnUI(() => board.Main.tabControl.TabPages.Contains(post)));

				board.Click(post, "buttonClose");
				Assert.True(board.Until(() => !board.Main.tabControl.TabPages.Contains(post)));
			}
		}
	}
}
