/*
 * Lets the user pick a font face and point size, previews the choice in a sample text box, and
 * remembers the last choice that could be built in static fields shared by every instance of the
 * form. On load the two controls are filled from those statics. Each change to either control
 * rebuilds the preview through MakeFont, which also updates the statics when the Font can be
 * created. When the form closes, one more MakeFont result is stored in lastFont. GetFont builds a
 * font from the remembered values without showing the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace nUAnCE
{
    #region Class FontChooser
	public class FontChooser : System.Windows.Forms.Form
	{
        #region Data
        private System.Windows.Forms.TextBox textExample;
        private System.Windows.Forms.NumericUpDown updownFontSize;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboFontFace;
        private System.Windows.Forms.Button buttonOK;
		

		public Font  lastFont;			//Font chosen by user

        /// <summary>
        /// Starting values until MakeFont first succeeds; being static, they carry the last choice
        /// into the next dialog.
        /// </summary>
        private static string fontFace = "Tahoma";
		private static float fontSize = 7f;
        #endregion


		#region Constructor
		public FontChooser()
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
			this.textExample = new System.Windows.Forms.TextBox();
			this.comboFontFace = new System.Windows.Forms.ComboBox();
			this.updownFontSize = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			// 
			// textExample
			// 
			this.textExample.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.textExample.Location = new System.Drawing.Point(9, 74);
			this.textExample.Multiline = true;
			this.textExample.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.textExample.Size = new System.Drawing.Size(219, 46);
			this.textExample.Text = "This is some text blah de blah de blah do da do da day etc.";
			// 
			// comboFontFace
			// 
			this.comboFontFace.Items.Add("Tahoma");
			this.comboFontFace.Items.Add("Courier New");
			this.comboFontFace.Items.Add("Frutiger Linotype");
			this.comboFontFace.Location = new System.Drawing.Point(74, 13);
			this.comboFontFace.Size = new System.Drawing.Size(155, 22);
			this.comboFontFace.SelectedValueChanged += new System.EventHandler(this.comboFontFace_SelectedValueChanged);
			// 
			// updownFontSize
			// 
			this.updownFontSize.Location = new System.Drawing.Point(74, 46);
			this.updownFontSize.Size = new System.Drawing.Size(55, 22);
			this.updownFontSize.ValueChanged += new System.EventHandler(this.updownFontSize_ValueChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(9, 14);
			this.label1.Size = new System.Drawing.Size(60, 22);
			this.label1.Text = "Face:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(9, 46);
			this.label2.Size = new System.Drawing.Size(63, 22);
			this.label2.Text = "Size:";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(160, 123);
			this.buttonOK.Size = new System.Drawing.Size(68, 21);
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// FontChooser
			// 
			this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.updownFontSize);
            this.Controls.Add(this.comboFontFace);
            this.Controls.Add(this.textExample);
			this.Text = "FontChooser";
			this.Load += new System.EventHandler(this.FontChooser_Load);
			this.Closed += new System.EventHandler(this.FontChooser_Closed);
		}
		#endregion
		#endregion

		#region Code
		private void FontChooser_Load(object sender, System.EventArgs e)
		{
			comboFontFace.Text = fontFace;
			updownFontSize.Value = (decimal)fontSize;
			// Called directly so the preview matches the loaded values even if neither setter
			// above raised a change event.
			UpdateText();
		}

		public static Font  GetFont()
		{
			return new Font(fontFace, fontSize, FontStyle.Regular);
		}	

		public	Font  MakeFont() 
		{
			try 
			{
				//convert to Font object
                float tmpSize = (float)updownFontSize.Value;
				// Throws if this face and size cannot be made into a font, which skips the two
				// saves below.
				Font newFont = new Font(comboFontFace.Text, tmpSize, FontStyle.Regular);
				
				//save if successful
				fontFace = comboFontFace.Text;
                fontSize = tmpSize;
				
				//done!
				return newFont;
			} 
			catch (Exception) 
			{
				// Leaves the static face and size unchanged, so a failed combination is never
				// remembered.
				return null;
			}
        }
			
		private void UpdateText() 
		{
			// Kept so the replaced font can be disposed once the new one is in place.
			Font oldFont = textExample.Font;
			textExample.Font = MakeFont();
			// The example's fonts are made here; the form's own font, shown while MakeFont fails, is not.
			if ((oldFont != textExample.Font) && (oldFont != Font))
				oldFont.Dispose();
        }


		#endregion

		#region Event Handlers
        private void comboFontFace_SelectedValueChanged(object sender, System.EventArgs e)
        {
            UpdateText();
        }

        private void updownFontSize_ValueChanged(object sender, System.EventArgs e)
        {
            UpdateText();
        }

		private void FontChooser_Closed(object sender, System.EventArgs e)
		{
            // Callers read this after the form closes; it is null when the final face and size
            // could not be built.
            lastFont = MakeFont();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
		    this.Close();	
		}


		#endregion
    }
    #endregion
}
