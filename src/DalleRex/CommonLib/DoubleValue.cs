/*
 * Asks the user for one floating-point number on a resource-laid-out form. Prompt sets the label
 * text, and keystrokes in the text box pass through PWKeyPress.Validate. Validation of the text
 * box parses its text into Value, which stays readable after the OK button closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace DalleRex.CommonLib
{
	/// <summary>
	/// Summary description for DoubleValue.
	/// </summary>
	/// 
	public class DoubleValue : System.Windows.Forms.Form
	{
		#region Private Member Variables		
		private System.Windows.Forms.Button buttonOk;
		/// <summary>
		/// Written by the validating handler or the Value setter; setting Value does not change the
		/// text box.
		/// </summary>
		private double		m_dblValue;
		private System.Windows.Forms.Label labelDoubleValue;
		private System.Windows.Forms.TextBox textDoubleValue;
		private System.ComponentModel.Container components = null;
		#endregion
		#region Public Properties
		public string Prompt
		{
			get { return labelDoubleValue.Text; }
			set { labelDoubleValue.Text = value; }
		}
		public double Value
		{
			get { return m_dblValue; }
			set { m_dblValue = value; }
		}
		#endregion
		
		//*****************************************************************************
		#region Constructor and Destructor
		//*****************************************************************************
		
		/// <summary>
		/// Creates an instance of DoubleValue
		/// </summary>
		///
		public DoubleValue()
		{
			//
			// Required for Windows Forms Designer support
			//
			InitializeComponent();
		}


		/// <summary>
		/// Destroys an instance of DoubleValue
		/// </summary>
		///
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method to initialise the form.
		/// </summary>
		///
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoubleValue));
			this.labelDoubleValue = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			this.textDoubleValue = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// labelDoubleValue
			// 
			this.labelDoubleValue.AccessibleDescription = null;
			this.labelDoubleValue.AccessibleName = null;
			resources.ApplyResources(this.labelDoubleValue, "labelDoubleValue");
			this.labelDoubleValue.Name = "labelDoubleValue";
			// 
			// buttonOk
			// 
			this.buttonOk.AccessibleDescription = null;
			this.buttonOk.AccessibleName = null;
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.BackgroundImage = null;
			this.buttonOk.Font = null;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// textDoubleValue
			// 
			this.textDoubleValue.AccessibleDescription = null;
			this.textDoubleValue.AccessibleName = null;
			resources.ApplyResources(this.textDoubleValue, "textDoubleValue");
			this.textDoubleValue.BackgroundImage = null;
			this.textDoubleValue.Font = null;
			this.textDoubleValue.Name = "textDoubleValue";
			this.textDoubleValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.keyFPValidate);
			this.textDoubleValue.Validating += new System.ComponentModel.CancelEventHandler(this.textDoubleValue_Validating);
			// 
			// DoubleValue
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.textDoubleValue);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.labelDoubleValue);
			this.Name = "DoubleValue";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Control events

		private void textDoubleValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// An empty box stores 0 rather than keeping an earlier value.
			if (this.textDoubleValue.Text != "")
				double.TryParse(textDoubleValue.Text, out m_dblValue);	// no number (a lone sign, pasted letters): 0
			else
				m_dblValue = 0;
		}

		private void keyFPValidate(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// A true result from Validate marks the key handled, which stops the character
			// reaching the text box.
			e.Handled = PWKeyPress.Validate((TextBox)sender, e.KeyChar);
		}

		
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		#endregion
	}
}
