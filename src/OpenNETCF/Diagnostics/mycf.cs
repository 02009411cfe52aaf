using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Media;
using System.Windows.Forms;

using OpenNETCF.Windows.Forms;
using OpenNETCF.Diagnostics;

namespace OpenNETCF.Diagnostics
{
	/// <summary>
	/// Specifies how a window should appear when a process starts.
	/// </summary>
	public enum ProcessWindowStyle
	{
		/// <summary>
		/// Window does not display
		/// </summary>
		Hidden,
		/// <summary>
		/// Window is an ordinary window, maximized or restored
		/// </summary>
		Normal,
		/// <summary>
		/// Window is minized to the taskbar
		/// </summary>
		Minimized,
		/// <summary>
		/// Window is an ordinary window that is maximized
		/// </summary>
		Maximized,
	}
}

namespace OpenNETCF.Windows.Forms
{
	/// <summary>
	/// Values are the numeric Windows clipboard format identifiers, so they must not be renumbered.
	/// </summary>
	internal enum ClipboardFormats
	{
		/// <summary>
		/// Specifies standard ANSI text
		/// </summary>
		Text = 1,

		/// <summary>
		/// Specifies bitmap format
		/// </summary>
		Bitmap = 2,

		/// <summary>
		/// Specifies symbolic link format
		/// </summary>
		SymbolicLink = 4,

		/// <summary>
		/// Specifies Data Interchange Format (DIF)
		/// </summary>
		Dif = 5,

		/// <summary>
		/// Specifies tag image file format (TIFF) (not supported)
		/// </summary>
		Tiff = 6,

		/// <summary>
		/// Specifies Text that may include ANSI characters with the code
		/// page defined by the system's configuration manager.
		/// </summary>
		OemText = 7, 

		/// <summary>
		/// Specifies DIB format  (not supported)
		/// </summary>
		Dib = 8, 

		/// <summary>
		/// Specifies IPalette format  (not supported)
		/// </summary>
		Palette = 9, 
		
		/// <summary>
		/// Specifies PenData format (not supported)
		/// </summary>
		PenData = 10, 

		/// <summary>
		/// Specifies Resource Interchange File Format (RIFF) audio format  (not supported)
		/// </summary>
		Riff = 11,

		/// <summary>
		/// Specifies wave audio file format (not supported)
		/// </summary>
		WaveAudio = 12, 

		/// <summary>
		/// Specifies Text that may include Unicode characters (0x20A0 - 0xFFFF)
		/// </summary>
		UnicodeText = 13,
	}

	/// <summary>
	/// Provides a format-independent mechanism for transferring data
	/// </summary>
	public interface IDataObject
	{
		/// <summary>
		/// Gets a data in the specified format from the data object
		/// </summary>
		/// <param name="format">One of the valid clipboard format strings (Text, Bitmap, UnicodeText, SymbolicLink, Diff)</param>
		object GetData(string format);
		/// <summary>
		/// Determines whether data stored in this data object is associated with, or can be converted to, a particular format.
		/// </summary>
		/// <param name="format">One of the valid clipboard format strings (Text, Bitmap, UnicodeText, SymbolicLink, Diff)</param>
		bool GetDataPresent(string format);
		/// <summary>
		/// Sets the specified format on the clipboard
		/// </summary>
		/// <param name="format">The clipboard object format, specified as One of the valid clipboard format strings (Text, Bitmap, UnicodeText, SymbolicLink, Diff)</param>
		/// <param name="data">The data object you want to associate with the format</param>
		void SetData(string format, object data);
	}
}
