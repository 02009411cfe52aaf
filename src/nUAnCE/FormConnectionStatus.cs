/*
 * Shows a plain-text status report taken from the formMain object returned by formMain.Instance().
 * The report is rebuilt when the form loads and on each Update click, and it never refreshes by
 * itself. UpdateText adds the socket's own status text, or "Null" when there is no socket. It then
 * adds the current counts of the broadcast queue and the outstanding-response collection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace nUAnCE
{
    #region Class
    public class FormConnectionStatus : System.Windows.Forms.Form
    {
        #region Data
        private System.Windows.Forms.Button buttonUpdate;
        private System.Windows.Forms.TextBox textStatus;
        private System.Windows.Forms.Button buttonClose;
        #endregion

        #region Constructor
        public FormConnectionStatus()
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
            this.textStatus = new System.Windows.Forms.TextBox();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            // 
            // textStatus
            // 
            this.textStatus.Location = new System.Drawing.Point(13, 9);
            this.textStatus.Multiline = true;
            this.textStatus.ReadOnly = true;
            this.textStatus.Size = new System.Drawing.Size(212, 166);
            this.textStatus.Text = "textBox1";
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Location = new System.Drawing.Point(144, 184);
            this.buttonUpdate.Size = new System.Drawing.Size(75, 22);
            this.buttonUpdate.Text = "Update";
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(29, 186);
            this.buttonClose.Size = new System.Drawing.Size(72, 22);
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // FormConnectionStatus
            // 
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.textStatus);
            this.Text = "FormConnectionStatus";
            this.Load += new System.EventHandler(this.FormConnectionStatus_Load);
        }
        #endregion
        #endregion
        #region Code

        private void UpdateText()
        {
            formMain main = formMain.Instance();

            string strStatus = "";
            strStatus += "EDFSocket\r\n";
            // The socket may not exist, for example before a connection is made, so it is checked
            // before GetStatus is called.
            if (main.edfSocket != null)
                strStatus += main.edfSocket.GetStatus();
            else
                strStatus += "Null\r\n";

            strStatus += "EDF Queue\r\n";
            // The counts are read once, at the moment of the call; they go stale until Update is
            // pressed again.
            strStatus += "  Broadcast Queue : " + main.incomingBroadcastData.Count.ToString() + "\r\n";
            strStatus += "  Outstanding RPCs : " + main.incomingResponseFunctions.Count.ToString() + "\r\n";


            // Replaces the whole text box contents, including the designer placeholder, in one
            // assignment.
            this.textStatus.Text = strStatus;
        }

        #endregion

        #region Event Handlers
        #endregion

        private void buttonUpdate_Click(object sender, System.EventArgs e)
        {
            UpdateText();
        }

        private void FormConnectionStatus_Load(object sender, System.EventArgs e)
        {
            UpdateText();
        }

        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

    }
    #endregion
}
