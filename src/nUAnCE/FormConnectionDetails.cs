/*
 * Dialog for editing the connection settings held in ConfigData: server, port, user name, password
 * and two login flags. ShowConnectionDetails copies ConfigData into the controls, shows the form
 * modally, and returns bOK once the form closes. OK writes the controls back to ConfigData and
 * sets bOK to true, but only when all four text fields are filled and the port parses. Cancel sets
 * bOK to false. Closing the form any other way leaves bOK as it was, which is false for a new
 * instance. On load the input panel is enabled when the form is taller than it is wide.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace nUAnCE
{
    #region Class
	public class FormConnectionDetails : System.Windows.Forms.Form
	{

        #region Data
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textServer;
		private System.Windows.Forms.TextBox textPort;
		private System.Windows.Forms.TextBox textUser;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.CheckBox checkForceLogin;
		private System.Windows.Forms.CheckBox checkShadowConnection;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TextBox textPassword;

		private bool bOK;		//Indicates whether or not the user clicked OK or the X
        #endregion

        #region Constructor
		public FormConnectionDetails()
		{
			InitializeComponent();
		}
        #endregion

        #region Dispose
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
        }
        #endregion

        #region Code for Controls
        #region IntializeComponent
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConnectionDetails));
			this.textServer = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textPort = new System.Windows.Forms.TextBox();
			this.textUser = new System.Windows.Forms.TextBox();
			this.textPassword = new System.Windows.Forms.TextBox();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.checkForceLogin = new System.Windows.Forms.CheckBox();
			this.checkShadowConnection = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			// 
			// textServer
			// 
			this.textServer.Location = new System.Drawing.Point(96, 8);
			this.textServer.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.textServer.Size = new System.Drawing.Size(120, 21);
			this.textServer.Text = "server.example";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "Server:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.Text = "Port:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Size = new System.Drawing.Size(80, 16);
			this.label3.Text = "User:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 80);
			this.label4.Size = new System.Drawing.Size(80, 16);
			this.label4.Text = "Password:";
			// 
			// textPort
			// 
			this.textPort.Location = new System.Drawing.Point(96, 32);
			this.textPort.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.textPort.Size = new System.Drawing.Size(120, 21);
			this.textPort.Text = "4040";
			// 
			// textUser
			// 
			this.textUser.Location = new System.Drawing.Point(96, 56);
			this.textUser.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.textUser.Size = new System.Drawing.Size(120, 21);
			// 
			// textPassword
			// 
			this.textPassword.Location = new System.Drawing.Point(96, 80);
			this.textPassword.PasswordChar = '*';
			this.textPassword.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.textPassword.Size = new System.Drawing.Size(120, 21);
			// 
			// checkForceLogin
			// 
			this.checkForceLogin.Location = new System.Drawing.Point(16, 104);
			this.checkForceLogin.Size = new System.Drawing.Size(192, 16);
			this.checkForceLogin.Text = "Kill existing connection";
			// 
			// checkShadowConnection
			// 
			this.checkShadowConnection.Location = new System.Drawing.Point(16, 128);
			this.checkShadowConnection.Size = new System.Drawing.Size(192, 16);
			this.checkShadowConnection.Text = "Shadow Connection";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(152, 152);
			this.buttonOK.Size = new System.Drawing.Size(64, 24);
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(80, 152);
			this.buttonCancel.Size = new System.Drawing.Size(64, 24);
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// FormConnectionDetails
			// 
			this.ClientSize = new System.Drawing.Size(320, 188);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.checkShadowConnection);
			this.Controls.Add(this.checkForceLogin);
			this.Controls.Add(this.textPassword);
			this.Controls.Add(this.textUser);
			this.Controls.Add(this.textPort);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textServer);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
            this.Text = "Connection Details";
			this.Load += new System.EventHandler(this.FormConnectionDetails_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormConnectionDetails_KeyDown);
		}
		#endregion
		#endregion
		#region Code
		private void FormConnectionDetails_Load(object sender, System.EventArgs e)
		{
			// Focus goes to the user field, which is empty in the designer defaults.
			textUser.Focus();

			//Check if the width is less than the height, in which case a PDA is being used
			//and the InputPanel should be enabled for the user.
			if(this.Width < this.Height)
				inputPanel1.Enabled = true;	
		}
        #endregion

        #region Event Handlers
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			//Make sure that one user has been given
			ushort port;

            // All four fields are required, and the port is a number from 0 to 65535. A blank or
            // wrong one leaves the dialog open and ConfigData unchanged.
            if ((textUser.Text == "") || (textPassword.Text == "") || (textPort.Text == "") || (textServer.Text == "")
                || !ushort.TryParse(textPort.Text, out port))
			{
				// The form stays open so the user can correct the fields.
				MessageBox.Show("You must provide a server, port number, username and password.");
				return;
			}
			// ConfigData is written before the dialog closes, so ShowConnectionDetails sees the
			// new values and bOK together.
			PopulateConfigFromDialog();
			bOK = true;
            this.Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			bOK = false;		//Indicate that the user did not select OK
            this.Close();
		}
        #endregion

        /// <summary>Populates the dialog using the current config values</summary>
		private void PopulateDialogFromConfig()
		{
			textServer.Text = ConfigData.server;
			// The numeric port is shown as text. It is parsed back only after buttonOK_Click has
			// validated it.
			textPort.Text = ConfigData.port.ToString();
			textUser.Text = ConfigData.username;
			textPassword.Text = ConfigData.password;
			// The two check boxes map straight onto the two boolean settings.
			checkForceLogin.Checked = ConfigData.forceLogin;
			checkShadowConnection.Checked = ConfigData.shadowConnection;
		}

		/// <summary>Populates the config values using the contents of the dialog</summary>
		private void PopulateConfigFromDialog()
		{
			ConfigData.server = textServer.Text;
			// buttonOK_Click has checked that the port fits in a ushort, e.g. "4040" gives 4040.
			ConfigData.port = Convert.ToUInt16(textPort.Text);
			ConfigData.username = textUser.Text;
			ConfigData.password = textPassword.Text;
			ConfigData.forceLogin = checkForceLogin.Checked;
			ConfigData.shadowConnection = checkShadowConnection.Checked;

		}

        /// <summary>
        /// Shows the current connection details modally.
        /// </summary>
        /// <returns>TRUE if the changes should be adopted/FALSE otherwise.</returns>
		public bool ShowConnectionDetails()
		{
			PopulateDialogFromConfig();
			

			// Blocks until one of the buttons or the window close ends the dialog, so bOK is read
			// only after it has been set.
			this.ShowDialog();
			return bOK;

		}

		/// <summary>
		/// Subscribed in InitializeComponent but does nothing, so key presses are left to the
		/// controls.
		/// </summary>
		private void FormConnectionDetails_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		}
    }
    #endregion
}
