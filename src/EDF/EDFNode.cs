using System;
using System.Collections;
using System.Text;

namespace EDF
{
	/// <summary>
	/// One EDF node: a name, an optional string or number value and child nodes. A value is
	/// written between quotes as it is; callers escape quotes themselves (StringHelpers).
	/// </summary>
	public class EDFNode
	{
		public string name;
		public string val;
		/// <summary>
		/// A number value is written without quotes.
		/// </summary>
		public bool isNumber;
		private ArrayList children = new ArrayList();

		public EDFNode()
		{
		}

		public EDFNode(string name, string val, bool isNumber)
		{
			this.name = name;
			this.val = val;
			this.isNumber = isNumber;
		}

		public EDFNode AddChild(EDFNode child)
		{
			children.Add(child);
			return child;
		}

		public EDFNode AddChild(string name, string value)
		{
			return AddChild(new EDFNode(name, value, false));
		}

		public EDFNode AddChildNumber(string name, int value)
		{
			return AddChild(new EDFNode(name, value.ToString(), true));
		}

		/// <summary>
		/// The first child of that name, or null when there is none.
		/// </summary>
		public EDFNode GetOnlyChild(string name)
		{
			foreach (EDFNode child in children)
			{
				if (child.name == name)
					return child;
			}
			return null;
		}

		public string GetOnlyChildValue(string name)
		{
			EDFNode child = GetOnlyChild(name);
			if (child == null)
				return null;
			return child.val;
		}

		public ArrayList GetChildren(string name)
		{
			ArrayList list = new ArrayList();
			foreach (EDFNode child in children)
			{
				if (child.name == name)
					list.Add(child);
			}
			return list;
		}

		public string MakeEDFString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<").Append(name);
			if (val != null)
			{
				if (isNumber)
					sb.Append("=").Append(val);
				else
					sb.Append("=\"").Append(val).Append("\"");
			}

			if (children.Count == 0)
				return sb.Append("/>").ToString();

			sb.Append(">");
			foreach (EDFNode child in children)
				sb.Append(child.MakeEDFString());
			return sb.Append("</>").ToString();
		}
	}
}
