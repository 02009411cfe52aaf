namespace OpenNETCF.Diagnostics
{
	/// <summary>
	/// Starts programs of the device, such as its browser.
	/// </summary>
	public class Process
	{
		public static System.Diagnostics.Process Start(string fileName, string arguments)
		{
			return System.Diagnostics.Process.Start(fileName, arguments);
		}
	}
}
