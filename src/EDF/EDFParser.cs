using System;
using System.Collections;
using System.IO;
using System.Text;

namespace EDF
{
	/// <summary>
	/// Reads EDF text into nodes as it arrives. Text may stop anywhere: a node that is not complete
	/// yet is kept until the rest comes in. Values are kept as written; a backslash only stops the
	/// next quote from ending a value.
	/// </summary>
	public class EDFParser
	{
		private string buffer = "";
		private Decoder decoder = Encoding.UTF8.GetDecoder();
		private byte[] bytes = new byte[4096];
		private char[] chars = new char[4097];

		/// <summary>
		/// Reads what the stream has next as UTF-8 and returns the nodes now complete, or null when
		/// the stream has ended.
		/// </summary>
		public ArrayList Read(Stream stream)
		{
			int n = stream.Read(bytes, 0, bytes.Length);
			if (n == 0)
				return null;
			return Read(new string(chars, 0, decoder.GetChars(bytes, 0, n, chars, 0)));
		}

		/// <summary>
		/// Adds the text and returns every top-level node now complete, in order. Throws
		/// FormatException on text that is not EDF.
		/// </summary>
		public ArrayList Read(string text)
		{
			buffer += text;
			ArrayList nodes = new ArrayList();
			while (true)
			{
				int pos = SkipSpace(0);
				EDFNode node = pos < buffer.Length ? ParseNode(ref pos) : null;
				if (node == null)
					return nodes;
				nodes.Add(node);
				buffer = buffer.Substring(pos);
			}
		}

		private int SkipSpace(int pos)
		{
			while (pos < buffer.Length && char.IsWhiteSpace(buffer[pos]))
				pos++;
			return pos;
		}

		private void Expect(int pos, char c)
		{
			if (buffer[pos] != c)
				throw new FormatException("EDF: '" + c + "' expected, found '" + buffer[pos] + "'");
		}

		/// <summary>
		/// Parses the node starting at pos and moves pos past it, or returns null when the text
		/// ends before the node does.
		/// </summary>
		private EDFNode ParseNode(ref int pos)
		{
			Expect(pos, '<');
			int start = ++pos;
			while (pos < buffer.Length && "=/> \t\r\n".IndexOf(buffer[pos]) < 0)
				pos++;
			if (pos == buffer.Length)
				return null;
			EDFNode node = new EDFNode(buffer.Substring(start, pos - start), null, false);

			if (buffer[pos] == '=' && ++pos < buffer.Length)
			{
				node.isNumber = buffer[pos] != '"';
				start = node.isNumber ? pos : ++pos;
				while (pos < buffer.Length && (node.isNumber ? "/>".IndexOf(buffer[pos]) < 0 : buffer[pos] != '"'))
					pos += (buffer[pos] == '\\' && pos + 1 < buffer.Length && buffer[pos + 1] == '"') ? 2 : 1;
				if (pos >= buffer.Length)
					return null;
				node.val = buffer.Substring(start, pos - start);
				if (node.isNumber)
					node.val = node.val.Trim();
				else
					pos++;
			}

			pos = SkipSpace(pos);
			if (pos + 1 >= buffer.Length)
				return null;
			if (buffer[pos] == '/')
			{
				Expect(pos + 1, '>');
				pos += 2;
				return node;
			}
			Expect(pos++, '>');

			while (true)
			{
				pos = SkipSpace(pos);
				if (pos + 1 >= buffer.Length)
					return null;
				if (buffer[pos] == '<' && buffer[pos + 1] == '/')
				{
					int end = buffer.IndexOf('>', pos);
					if (end < 0)
						return null;
					pos = end + 1;
					return node;
				}
				EDFNode child = ParseNode(ref pos);
				if (child == null)
					return null;
				node.AddChild(child);
			}
		}
	}
}
