/*
 * Modal dialog that shows a read-only message and collects a note typed about it. GetText is the
 * entry point. It creates the form, puts the message in the lower box and shows the form modally.
 * It returns the typed note only when Add Note closed the dialog, and an empty string otherwise.
 * The using block disposes the form afterwards. Resizing stretches both boxes to the client width
 * and lets the message box fill the height below its top.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace nUAnCE
{
    #region Class
    public class FormAnnotation : System.Windows.Forms.Form
    {
        #region Data

        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.TextBox textBoxAnnotation;
        private System.Windows.Forms.Button buttonAddNote;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.MainMenu mainMenu1;
        #endregion

        #region Constructor
        public FormAnnotation()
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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.textBoxAnnotation = new System.Windows.Forms.TextBox();
            this.buttonAddNote = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.Location = new System.Drawing.Point(0, 120);
            this.textBoxMessage.Multiline = true;
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxMessage.Size = new System.Drawing.Size(217, 74);
            this.textBoxMessage.Text = "Original Message";
            // 
            // textBoxAnnotation
            // 
            this.textBoxAnnotation.Location = new System.Drawing.Point(0, 29);
            this.textBoxAnnotation.Multiline = true;
            this.textBoxAnnotation.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxAnnotation.Size = new System.Drawing.Size(217, 85);
            // 
            // buttonAddNote
            // 
            this.buttonAddNote.Location = new System.Drawing.Point(9, 4);
            this.buttonAddNote.Size = new System.Drawing.Size(84, 16);
            this.buttonAddNote.Text = "Add Note";
            this.buttonAddNote.Click += new System.EventHandler(this.buttonAddNote_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(100, 4);
            this.buttonCancel.Size = new System.Drawing.Size(106, 16);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormAnnotation
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonAddNote);
            this.Controls.Add(this.textBoxAnnotation);
            this.Controls.Add(this.textBoxMessage);
            this.Menu = this.mainMenu1;
            this.Text = "Annotation";
            this.Load += new System.EventHandler(this.FormAnnotation_Load);
            this.Resize += new System.EventHandler(this.FormAnnotation_Resize);
        }
        #endregion
        #endregion
        #region Code
        #endregion

        #region Event Handlers



        #endregion

        //Actual contents
        private void FormAnnotation_Resize(object sender, System.EventArgs e)
        {
            this.textBoxAnnotation.Width = this.ClientSize.Width;
            this.textBoxMessage.Width = this.ClientSize.Width;
            // For example, a client height of 268 with the box's top at 120 gives a height of 148.
            this.textBoxMessage.Height = this.ClientSize.Height - this.textBoxMessage.Top;

        }

        private void buttonAddNote_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult before Close is what makes ShowDialog in GetText return OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public static string GetText(string OriginalMessage)
        {
            using (FormAnnotation fa = new FormAnnotation())
            {
                fa.textBoxMessage.Text = OriginalMessage;

                // Any other way of closing, such as Cancel, returns a result other than OK, so the
                // note is dropped and "" is returned.
                if((fa.ShowDialog() == DialogResult.OK) && (fa.textBoxAnnotation.Text != null))
                {
                    return fa.textBoxAnnotation.Text;
                }
                else
                    return "";
            }
        }

        private void FormAnnotation_Load(object sender, System.EventArgs e)
        {
            // Puts the cursor in the note box so the user can start typing at once.
            textBoxAnnotation.Focus();   
        }
    }
    #endregion

}
