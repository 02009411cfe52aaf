// Stand-in for the Pocket PC soft keyboard (Microsoft.WindowsCE.Forms.InputPanel), which a
// desktop has not got. It only keeps the Enabled flag that the program sets.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private bool enabled;

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
	}
}
