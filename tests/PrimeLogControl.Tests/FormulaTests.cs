using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.PrimeLogControl;
using Xunit;

namespace PrimeLogControl.Tests
{
	/// <summary>
	/// Flow formulas of the analogue applications, the minimum/maximum/total derived from average
	/// readings, and the DoubleValue dialog. Expected flows are worked by hand from each formula.
	/// </summary>
	[Collection("UI")]
	public class FormulaTests
	{
		static AnalogueApplication MakeApplication(string a_strKind)
		{
			switch (a_strKind)
			{
				case "vnotch90": return new VNotchWeir(1f, 90f, 1f, 2.5f, 0f);
				case "vnotch62.5": return new VNotchWeir(1f, 62.5f, 1f, 2.5f, 0f);
				case "vnotch20": return new VNotchWeir(1f, 20f, 1f, 2.5f, 0f);
				case "rect": return new RectangularWeir(1f, 1f, 2.5f, 0f);
				case "constricted": return new ConstrictedRectangularWeir(2f, 1f, 1f, 2.5f, 0f);
				case "constrictedNarrow": return new ConstrictedRectangularWeir(4f, 0.1f, 1f, 2.5f, 0f);
				case "venturi": return new VenturiChannel(0.95f, 0.98f, 0.75f, 1.2f, 0.05f);
				default: return new PolynomialFormula(1.5f, 2f, -3f, 4f, 2.5f, 3f, 0.1f);
			}
		}

		/// <summary>
		/// Flow in L/s from a head in metres. V-notch: 4.28 C tan(a/2) (3.28 h + 3.28 K)^2.5 ft3/s
		/// x 28.339, C and K from the angle tables (90 is the last row, 62.5 halfway between the 60
		/// and 65 rows, 20 takes the first row). Rectangular: (0.19355 h/P + 0.6) 2/3 sqrt(2g)
		/// (b - 0.0009) (h + 0.001)^1.5 x 1000; a zero head has a zero coefficient. Constricted:
		/// Ce 2/3 sqrt(2g) (b + Kb) (h + 0.001)^1.5 x 1000, with b/B 0.5 giving Kb 0.003064 and
		/// Ce 0.59804, b/B 0.025 the fixed Kb 0.00245 and Ce 0.5862 - 0.0043 h/2.5. Venturi: Cv Cd
		/// (2/3)^1.5 sqrt(g) b h^1.5 x 1000. Polynomial: A + B h + C h^2 + D h^N. A head outside
		/// MinHead..MaxHead has no value.
		/// </summary>
		[Theory]
		[InlineData("vnotch90", 0.3, 67.82142921708245)]
		[InlineData("vnotch62.5", 0.3, 41.11733129816007)]
		[InlineData("vnotch20", 0.3, 12.44056996950951)]
		[InlineData("vnotch90", 2.6, double.MinValue)]
		[InlineData("rect", 0.5, 668.1165547823715)]
		[InlineData("rect", 0.0, 0.0)]
		[InlineData("constricted", 0.5, 628.0560954115465)]
		[InlineData("constrictedNarrow", 0.5, 62.78555397390331)]
		[InlineData("venturi", 0.4, 301.1086809800416)]
		[InlineData("venturi", 1.3, double.MinValue)]
		[InlineData("poly", 0.5, 2.4571067811865475)]
		[InlineData("poly", 0.05, double.MinValue)]
		public void FlowFormulaGivesHandWorkedFlow(string a_strKind, double a_dblHead, double a_dblFlow)
		{
			double dblFlow = MakeApplication(a_strKind).CalAppValue(a_dblHead);

			if (a_dblFlow == double.MinValue)
				Assert.Equal(LoggingFunction.NO_VALUE, dblFlow);
			else
				Assert.Equal(a_dblFlow, dblFlow, 1e-6);
		}

		/// <summary>
		/// Average readings every 5 min from 1000 s fall into 15 min buckets ending 1800, 2700 and
		/// 3600 (3 readings each); the reading at 3700 starts a bucket the data does not finish, so
		/// it is dropped. Missing readings are skipped, and a bucket of negative readings has a
		/// negative maximum.
		/// </summary>
		[Fact]
		public void DerivedMinimumMaximumAndTotalComeFromTheAverageReadings()
		{
			Logger objLogger = new Logger();
			Channel objChannel = objLogger.LoggChannel[(int)enChanNum.CHANNEL_ANA1];
			LoggerData objAverage = objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE];
			objAverage.MeasurementInterval = 14;	// 300 s
			double[] dblReadings = { 1, 5, 3, -4, -2, -7, 2, LoggingFunction.NO_VALUE, 6, 100 };
			objAverage.AppendData(ref dblReadings, 1000u, 14, (uint)dblReadings.Length);

			double[][] dblExpected = { null, new double[] { 1, -7, 2 }, new double[] { 5, -2, 6 }, new double[] { 9, -13, 8 } };
			for (int i = (int)enLogFuncType.FUNC_MINIMUM; i <= (int)enLogFuncType.FUNC_TOTAL; i++)
			{
				LoggerData objDest = objChannel.m_objLoggerData[i];
				objDest.MeasurementInterval = 16;	// 900 s
				objDest.AppendData(99.0, 1u);	// left over from an earlier read: cleared first

				objChannel.DeriveValues(objLogger.EventLog, objAverage, objDest);

				Assert.Equal(dblExpected[i], objDest.Data.ToArray());
				Assert.Equal(1800u, objDest.Start);
			}
		}

		/// <summary>
		/// A number typed into the dialog (keys reach the text box as WM_CHAR, as Windows delivers
		/// typing) is its Value once OK is clicked; the letter typed among the digits is dropped.
		/// A lone minus sign, no number yet, gives 0 as an empty box does.
		/// </summary>
		[Theory]
		[InlineData("1a2.5", "12.5", 12.5)]
		[InlineData("-", "-", 0.0)]
		public void DoubleValueDialogTakesTypedNumberAndDropsLetters(string a_strKeys, string a_strText, double a_dblValue)
		{
			CultureInfo objCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			string strTyped = null;
			try
			{
				using (DoubleValue objDialog = new DoubleValue())
				using (System.Windows.Forms.Timer objTimer = new System.Windows.Forms.Timer())
				{
					objDialog.Value = 7;
					objTimer.Interval = 200;
					objTimer.Tick += (s, e) =>
					{
						objTimer.Stop();
						TextBox objText = (TextBox)objDialog.Controls["textDoubleValue"];
						objText.Focus();
						MethodInfo objWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
						foreach (char c in a_strKeys)
							objWndProc.Invoke(objText, new object[] { Message.Create(objText.Handle, 0x0102, (IntPtr)c, IntPtr.Zero) });
						strTyped = objText.Text;
						Button objOk = (Button)objDialog.Controls["buttonOk"];
						objOk.Focus();
						objOk.PerformClick();
					};
					objTimer.Start();
					objDialog.ShowDialog();

					Assert.Equal(a_strText, strTyped);
					Assert.Equal(a_dblValue, objDialog.Value);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = objCulture;
			}
		}
	}
}
