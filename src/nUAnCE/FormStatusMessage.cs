/*
 * Dialog that takes a status message from a text box and sends it to the server as a user_edit
 * request, then shows the raw reply in a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EDF;

namespace nUAnCE
{
	public class FormStatusMessage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxStatus;
		private System.Windows.Forms.Button buttonSetStatus;
		private System.Windows.Forms.MainMenu mainMenu1;

		public FormStatusMessage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.textBoxStatus = new System.Windows.Forms.TextBox();
			this.buttonSetStatus = new System.Windows.Forms.Button();
			// 
			// textBoxStatus
			// 
			this.textBoxStatus.Location = new System.Drawing.Point(14, 19);
			this.textBoxStatus.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.textBoxStatus.Size = new System.Drawing.Size(182, 21);
			this.textBoxStatus.Text = "Bibble";
			// 
			// buttonSetStatus
			// 
			this.buttonSetStatus.Location = new System.Drawing.Point(134, 55);
			this.buttonSetStatus.Size = new System.Drawing.Size(88, 24);
			this.buttonSetStatus.Text = "Set Status";
			this.buttonSetStatus.Click += new System.EventHandler(this.buttonSetStatus_Click);
			// 
			// FormStatusMessage
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.buttonSetStatus);
			this.Controls.Add(this.textBoxStatus);
			this.Menu = this.mainMenu1;
			this.Text = "FormStatusMessage";

		}
		#endregion

 		private void StatusResponseHandler(EDFNode response, string s, Object userdata)
		{
			MessageBox.Show  (response.MakeEDFString());
		}

		private void buttonSetStatus_Click(object sender, System.EventArgs e)
		{
			EDFNode node = new EDFNode();
			EDFNode loginNode = node.AddChild("login", "");
			// Double quotes in the text are backslash-escaped, and the value sits under a login
			// child of the request.
			loginNode.AddChild("statusmsg", StringHelpers.EncodeQuotes(textBoxStatus.Text));

			// The request goes through the main form's handler queue, so StatusResponseHandler
			// receives the matching reply.
			formMain.Instance().StartRPC(node, "user_edit", new ResponseFunction(this.StatusResponseHandler), "", null);
		}
	}
}
