/*
 * Small helpers shared by the forms: the record StartRPC queues for each request, backslash
 * escaping of double quotes, and layout of tab contents and list view columns.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using EDF;
using OpenNETCF.Windows.Forms;


namespace nUAnCE
{
	class RPCResponseData
	{
		public ResponseFunction responseFunction; 
		public string stringData;
		public object userData;
	}

	class StringHelpers
	{
		public static String EncodeQuotes(String s)
		{
			// For example, a"b becomes a\"b; DecodeQuotes reverses this.
			return s.Replace("\"", "\\\"");
		}

		public static String DecodeQuotes(String s)
		{
			return s.Replace("\\\"", "\"");
		}
	}

	class WindowHelpers
	{
		public static void SizeControlToTab(TabPage container, Control control, bool top, bool bottom)
		{
			control.Left = 0;
			if (top)
				control.Top = 0;
			int height = control.Size.Height;
			if (bottom)
				height = container.ClientSize.Height - control.Location.Y;

			control.Size = new Size(container.ClientSize.Width, height);
		}

		/// <summary>
		/// Gives the chosen column whatever width the others leave. For example, Width 200 and
		/// ClientSize.Width 198 give 185, and other columns of 60 and 40 leave 85.
		/// </summary>
		public static void TidyListView(ListView l, int iFullWidthColumn)
		{
			int width = l.ClientSize.Width;

			if (width == l.Width-2) //why the 2? need to check sensitivity in whole design for vertical scrollbar fudges...
				width = l.Width-15;

			int wtotal = 0;
			for (int i=0; i<l.Columns.Count; i++)
			{
				if (i!=iFullWidthColumn)
					wtotal+=l.Columns[i].Width;
			}

			l.Columns[iFullWidthColumn].Width = width-wtotal;
		}

	}

}
