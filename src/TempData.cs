/*
 * Accumulates a block of logged readings as unsigned values in an ArrayList, remembering the
 * reading size and the time of the first appended block. A Start of 0 marks the buffer as empty,
 * so the first AppendData after construction or ClearAllData starts a new list and records size
 * and start; later calls only add readings.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using DalleRex.CommonData;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Summary description for TempData.
	/// </summary>
	public class TempData
    {
		private int m_intSize;
		private uint m_ulStart;
		private ArrayList m_arData;

		#region properties
		public int Size
		{
			get
			{
				return m_intSize;
			}
			set
			{
				m_intSize = value;
			}
		}

		public uint Start
		{
			get
			{
				return m_ulStart;
			}
			set
			{
				m_ulStart = value;
			}
		}

		public int Readings
		{
			get
			{
				return m_arData.Count;
			}
		}
		public ArrayList Data
		{
			get
			{
				return m_arData;
			}
			set
			{
				m_arData = value;
			}
		}
		#endregion

		public TempData()
		{			
			ClearAllData();
		}
		#region public methods
		/// <summary>
		/// a_intLength counts readings, each 1 byte for flow, 2 for concentration and 4 for volume,
		/// read with BitConverter. Example: 3 volume readings scan 12 bytes and add 3 UInt32
		/// values, the loop stepping 4 bytes each.
		/// </summary>
		public void AppendData(byte[] a_bytData, int a_intLength, int a_intSize, uint a_ulTime)
		{
			int intLengthFactor = 1;

			if(a_intSize == (int)SaveRetrieveForm.enSizes.SIZE_CONCENTRATION)
				intLengthFactor = 2;
			else if(a_intSize == (int)SaveRetrieveForm.enSizes.SIZE_VOLUME)
				intLengthFactor = 4;

			if(m_ulStart == 0)
			{
				m_arData = new ArrayList();
				m_intSize = a_intSize;
				m_ulStart = a_ulTime;
			}

			for(int i = 0; i < (a_intLength * intLengthFactor); i++)
			{
				switch(a_intSize)
				{
					case (int)SaveRetrieveForm.enSizes.SIZE_FLOW:
						m_arData.Add(a_bytData[i]);
						break;

					case (int)SaveRetrieveForm.enSizes.SIZE_CONCENTRATION:
						m_arData.Add(BitConverter.ToUInt16(a_bytData, i++));
						break;

					case (int)SaveRetrieveForm.enSizes.SIZE_VOLUME:
						m_arData.Add(BitConverter.ToUInt32(a_bytData, i));
						i += 3;
						break;
				}
			}
		}

		public void ClearAllData()
		{
			m_arData = new ArrayList();
			m_intSize = 0;
			m_ulStart = 0;
		}
		#endregion
	}
}
