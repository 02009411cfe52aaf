/*
 * Checks EDFParser and EDFNode against each other by building node trees, writing them to EDF
 * text, and parsing that text back. The tests cover the exact text format, child lookups including
 * missing names, parsing input that arrives in pieces, and rejection of text that is not EDF.
 */
using System;
using System.Collections;
using EDF;
using Xunit;

namespace nUAnCE.Tests
{
	public class EDFTests
	{
		/// <summary>
		/// Fails the test unless the text parses to exactly one top-level node.
		/// </summary>
		private static EDFNode ParseOne(string text)
		{
			ArrayList nodes = new EDFParser().Read(text);
			Assert.Single(nodes);
			return (EDFNode)nodes[0];
		}

		[Fact]
		public void NodesAreWrittenAndReadBack()
		{
			EDFNode node = new EDFNode("reply", "message_list", false);
			node.AddChildNumber("folderid", 3);
			// Values are kept in their escaped form. This one is written between quotes exactly as
			// given, and after parsing it is read back with the backslashes still in place. The <
			// and > inside the quotes do not end a tag.
			EDFNode message = node.AddChild("message", "say \\\"hi\\\" <now>");
			// A node with a null value is written as a bare "<login>" with no "=", and it reads
			// back with a null val. Numbers are written without quotes, and a node with children
			// is closed by "</>" rather than "/>".
			message.AddChild(new EDFNode("login", null, false)).AddChildNumber("status", -256);
			// An empty value is written as ="" and reads back as "", which stays distinct from
			// null.
			node.AddChild("empty", "");

			string text = node.MakeEDFString();
			Assert.Equal("<reply=\"message_list\"><folderid=3/><message=\"say \\\"hi\\\" <now>\"><login><status=-256/></></><empty=\"\"/></>", text);

			EDFNode read = ParseOne(text);
			Assert.Equal(text, read.MakeEDFString());
			Assert.Equal("3", read.GetOnlyChildValue("folderid"));
			Assert.Equal("say \\\"hi\\\" <now>", read.GetOnlyChildValue("message"));
			Assert.Null(read.GetOnlyChild("message").GetOnlyChild("login").val);
			Assert.Equal("", read.GetOnlyChildValue("empty"));
			Assert.Null(read.GetOnlyChild("missing"));
			Assert.Null(read.GetOnlyChildValue("missing"));
			Assert.Empty(read.GetChildren("missing"));
		}

		[Fact]
		public void ChildrenOfOneNameAreListedInOrder()
		{
			// CRLF and spaces between nodes are skipped. When two children share a name,
			// GetOnlyChild gives the first one, and GetChildren lists them all in order.
			EDFNode node = ParseOne("<reply=\"user_list\">\r\n  <user=1><name=\"a\"/></>\r\n  <other/>\r\n  <user=2/>\r\n</>");
			ArrayList users = node.GetChildren("user");
			Assert.Equal(2, users.Count);
			Assert.Equal("1", ((EDFNode)users[0]).val);
			Assert.Equal("2", ((EDFNode)users[1]).val);
			Assert.Equal("a", node.GetOnlyChild("user").GetOnlyChildValue("name"));
		}

		[Fact]
		public void NodesAreReadAsTheyArrive()
		{
			EDFParser parser = new EDFParser();
			// A single Read returns every complete top-level node in the text, in order.
			ArrayList two = parser.Read("<reply=\"a\"/><announcement=\"b\"><x=1/></>");
			Assert.Equal(2, two.Count);
			Assert.Equal("announcement", ((EDFNode)two[1]).name);
			Assert.Equal("b", ((EDFNode)two[1]).val);

			string whole = "<reply=\"user_contact\"><text=\"a \\\"quote\\\"\"/><toid=12/></>";
			// Each split point from 1 to Length-1 is tried. For example, with cut 1 the first
			// piece is just "<". The first piece yields nothing and is held by the parser, then
			// the rest completes exactly one node identical to the whole.
			for (int cut = 1; cut < whole.Length; cut++)
			{
				parser = new EDFParser();
				Assert.Empty(parser.Read(whole.Substring(0, cut)));
				ArrayList rest = parser.Read(whole.Substring(cut));
				Assert.Single(rest);
				Assert.Equal(whole, ((EDFNode)rest[0]).MakeEDFString());
			}
		}

		[Fact]
		public void TextThatIsNotEDFIsRefused()
		{
			// Both bad inputs throw FormatException: text with no tag at all, and a stray
			// character inside a tag.
			Assert.Throws<FormatException>(() => new EDFParser().Read("hello"));
			Assert.Throws<FormatException>(() => new EDFParser().Read("<a=\"x\"?>"));
		}
	}
}
