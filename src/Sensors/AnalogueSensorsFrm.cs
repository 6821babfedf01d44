using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace DalleRex.PrimeLogControl.Sensors
{
	/// <summary>
	/// Dialog that lets the user pick the analogue sensor fitted to an analogue channel, from the
	/// sensors PLUtility lists.
	/// </summary>
	public class AnalogueSensorsFrm : Form
	{
		#region Member Variables
		private ListBox listSensors;
		private Button buttonOk;
		private Button buttonCancel;
		#endregion

		/// <summary>
		/// Builds the dialog for analogue channel a_intChannel (1 = Analogue 1, otherwise Analogue 2).
		/// </summary>
		public AnalogueSensorsFrm(int a_intChannel)
		{
			ResourceManager rm = new ResourceManager("PrimeLogControl.Language", Assembly.GetExecutingAssembly());
			Text = rm.GetString(a_intChannel == 1 ? "srAnalogue1" : "srAnalogue2");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 300);

			listSensors = new ListBox();
			listSensors.SetBounds(10, 10, 300, 245);
			listSensors.Items.AddRange(PLUtility.Instance.AnalogueSensor);
			listSensors.SelectedIndexChanged += delegate { buttonOk.Enabled = listSensors.SelectedItem != null; };
			listSensors.DoubleClick += delegate { if (listSensors.SelectedItem != null) { DialogResult = DialogResult.OK; } };

			buttonOk = new Button();
			buttonOk.Text = "OK";
			buttonOk.SetBounds(154, 265, 75, 25);
			buttonOk.DialogResult = DialogResult.OK;
			buttonOk.Enabled = false;

			buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.SetBounds(235, 265, 75, 25);
			buttonCancel.DialogResult = DialogResult.Cancel;

			Controls.AddRange(new Control[] { listSensors, buttonOk, buttonCancel });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// The chosen sensor; null unless the dialog was closed with OK.
		/// </summary>
		public sAnalogueSensor Sensor
		{
			get
			{
				return (DialogResult == DialogResult.OK) ? (sAnalogueSensor)listSensors.SelectedItem : null;
			}
		}
	}
}
