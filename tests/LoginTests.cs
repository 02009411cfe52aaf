using System.Linq;
using System.Windows.Forms;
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
				Assert.Contains("alice|1|127.0.0.1", board.Rows(board.Main.tabUsers, "listUsers"));
				Assert.Equal(new[] { "general|0|1", "chat|0|2" }, board.Rows(board.Main.tabFolders, "listFolders"));
			}
		}
	}
}
