using System;
using System.Collections.Generic;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// A 64-byte host block kept by the logger for the PC, keyed by block index and sub-block.
	/// Blocks 0-3 hold site info, notes, survey test and survey location; 4-9 one per channel.
	/// </summary>
	public class CmdHostInfo : Command
	{
		/// <summary>Host block of each channel.</summary>
		public enum enHostBlock
		{
			HIBLOCK_DIGITALSENSOR_1 = 4,
			HIBLOCK_DIGITALSENSOR_2 = 5,
			HIBLOCK_ANALOGUESENSOR_1 = 6,
			HIBLOCK_DIGITALSENSOR_3 = 7,
			HIBLOCK_DIGITALSENSOR_4 = 8,
			HIBLOCK_ANALOGUESENSOR_2 = 9
		}

		internal const int SIZE = 64;
		private enHostBlock m_enIndex = enHostBlock.HIBLOCK_DIGITALSENSOR_1;
		protected byte m_bytBlock;

		public CmdHostInfo() : base(CmdCode.HostInfo, SIZE) { }

		/// <summary>The analogue channel blocks, in channel order.</summary>
		public static IEnumerable<enHostBlock> AnalogueChannelIndices
		{
			get { return new enHostBlock[] { enHostBlock.HIBLOCK_ANALOGUESENSOR_1, enHostBlock.HIBLOCK_ANALOGUESENSOR_2 }; }
		}

		/// <summary>The digital channel blocks, in channel order.</summary>
		public static IEnumerable<enHostBlock> DigitalChannelIndices
		{
			get { return new enHostBlock[] { enHostBlock.HIBLOCK_DIGITALSENSOR_1, enHostBlock.HIBLOCK_DIGITALSENSOR_2, enHostBlock.HIBLOCK_DIGITALSENSOR_3, enHostBlock.HIBLOCK_DIGITALSENSOR_4 }; }
		}

		public enHostBlock Index { get { return m_enIndex; } set { m_enIndex = value; } }

		internal override byte[] Key { get { return new byte[] { (byte)m_enIndex, m_bytBlock }; } }
	}

	/// <summary>
	/// Analogue host info. Besides the per-channel layout (Logger PackData/UnPackData) a block
	/// holds, in the old layout, 16-byte entries: 0 sensor, 1 scaled flag, 2 calibration(2),
	/// 4 range(float), 8 ground level x100(2), 12 zero reading(float).
	/// </summary>
	public class CmdHostAnalogueInfo : CmdHostInfo
	{
		/// <summary>One analogue entry of the old layout.</summary>
		public class AnalogueEntry
		{
			public int Sensor { get; private set; }
			/// <summary>Calibration; x100 when the entry's scaled flag is set.</summary>
			public short Calib { get; private set; }
			public float Range { get; private set; }
			/// <summary>Ground level x100.</summary>
			public short GroundLevel { get; private set; }
			public float ZeroReading { get; private set; }

			internal AnalogueEntry(byte[] a_bytData, int a_intOffset)
			{
				Sensor = a_bytData[a_intOffset];
				Calib = BitConverter.ToInt16(a_bytData, a_intOffset + 2);
				Range = BitConverter.ToSingle(a_bytData, a_intOffset + 4);
				GroundLevel = BitConverter.ToInt16(a_bytData, a_intOffset + 8);
				ZeroReading = BitConverter.ToSingle(a_bytData, a_intOffset + 12);
			}
		}

		/// <summary>Sub-block of the host block to read or write.</summary>
		public int BlockNumber { set { m_bytBlock = (byte)value; } }

		public AnalogueEntry[] Analogue
		{
			get
			{
				AnalogueEntry[] objEntries = new AnalogueEntry[m_bytData.Length / 16];
				for (int i = 0; i < objEntries.Length; i++)
					objEntries[i] = new AnalogueEntry(m_bytData, i * 16);
				return objEntries;
			}
		}

		/// <summary>Scaled flag of each entry (non-zero: calibration stored x100).</summary>
		public int[] Scaled
		{
			get
			{
				int[] intScaled = new int[m_bytData.Length / 16];
				for (int i = 0; i < intScaled.Length; i++)
					intScaled[i] = m_bytData[i * 16 + 1];
				return intScaled;
			}
		}
	}

	/// <summary>
	/// Digital host info. Besides the per-channel layout a block holds, in the old layout,
	/// 8-byte entries: 0 sensor, 4 calibration(float).
	/// </summary>
	public class CmdHostDigitalInfo : CmdHostInfo
	{
		/// <summary>Digital application; 0-3 are also the wire byte and the name index.</summary>
		public enum enDigApp
		{
			APP_FLOWMETER = 0,
			APP_RAINGAUGE = 1,
			APP_PUMP = 2,
			APP_OVERFLOW = 3,
			DIG_APP_TOTAL, DIG_APP_OTHER, DIG_APP_BALANCING, DIG_APP_TIP_COUNT, STATUS, READING, DEBOUNCE
		}

		/// <summary>One digital entry of the old layout.</summary>
		public class DigitalEntry
		{
			public int Sensor { get; private set; }
			public float Calib { get; private set; }

			internal DigitalEntry(byte[] a_bytData, int a_intOffset)
			{
				Sensor = a_bytData[a_intOffset];
				Calib = BitConverter.ToSingle(a_bytData, a_intOffset + 4);
			}
		}

		public DigitalEntry[] Digital
		{
			get
			{
				DigitalEntry[] objEntries = new DigitalEntry[m_bytData.Length / 8];
				for (int i = 0; i < objEntries.Length; i++)
					objEntries[i] = new DigitalEntry(m_bytData, i * 8);
				return objEntries;
			}
		}
	}

	/// <summary>
	/// Host block 0: 0 site name(32), 32 phone number(24), 56 version(2), 58 programmed-by-PC flag.
	/// A block written by this library carries the flag.
	/// </summary>
	public class CmdHostSiteInfo : Command
	{
		public CmdHostSiteInfo() : base(CmdCode.HostInfo, CmdHostInfo.SIZE)
		{
			m_bytData[58] = 1;
		}

		public string SiteName { get { return Text(0, 32); } set { Text(0, 32, value); } }
		public string PhoneNumber { get { return Text(32, 24); } set { Text(32, 24, value); } }
		public short Version { get { return I16(56); } set { Put(56, value); } }
		/// <summary>True when the host blocks were written by this PC software (new layout).</summary>
		public bool ProgrammedByPW { get { return m_bytData[58] != 0; } }

		internal override byte[] Key { get { return new byte[] { 0, 0 }; } }
	}

	/// <summary>Host block 1: notes (64 characters).</summary>
	public class CmdHostNotes : Command
	{
		public CmdHostNotes() : base(CmdCode.HostInfo, CmdHostInfo.SIZE) { }

		public string Notes { get { return Text(0, 64); } set { Text(0, 64, value); } }

		internal override byte[] Key { get { return new byte[] { 1, 0 }; } }
	}

	/// <summary>Host block 2: 0 node(32), 32 test name(32).</summary>
	public class CmdHostSurveyTest : Command
	{
		public CmdHostSurveyTest() : base(CmdCode.HostInfo, CmdHostInfo.SIZE) { }

		public string Node { get { return Text(0, 32); } set { Text(0, 32, value); } }
		public string TestName { get { return Text(32, 32); } set { Text(32, 32, value); } }

		internal override byte[] Key { get { return new byte[] { 2, 0 }; } }
	}

	/// <summary>Host block 3: 0 DMA(32), 32 grid ref east(16), 48 grid ref north(16).</summary>
	public class CmdHostSurveyLocation : Command
	{
		public CmdHostSurveyLocation() : base(CmdCode.HostInfo, CmdHostInfo.SIZE) { }

		public string DMA { get { return Text(0, 32); } set { Text(0, 32, value); } }
		public string GridRefEast { get { return Text(32, 16); } set { Text(32, 16, value); } }
		public string GridRefNorth { get { return Text(48, 16); } set { Text(48, 16, value); } }

		internal override byte[] Key { get { return new byte[] { 3, 0 }; } }
	}

	/// <summary>
	/// A phone number slot of the logger (key Index): up to 32 characters, NUL padded.
	/// </summary>
	public class CmdPhoneNum : Command
	{
		private byte m_bytIndex;

		public CmdPhoneNum() : base(CmdCode.PhoneNum, 32) { }

		/// <summary>Creates the command for writing the number a_bytNumber (one byte a character).</summary>
		public CmdPhoneNum(byte[] a_bytNumber) : this()
		{
			Array.Copy(a_bytNumber, m_bytData, Math.Min(a_bytNumber.Length, m_bytData.Length));
		}

		public int Index { set { m_bytIndex = (byte)value; } }

		/// <summary>The number's bytes, without padding.</summary>
		public byte[] PhoneNumber
		{
			get
			{
				int intLen = Array.IndexOf(m_bytData, (byte)0);
				byte[] bytNumber = new byte[intLen < 0 ? m_bytData.Length : intLen];
				Array.Copy(m_bytData, bytNumber, bytNumber.Length);
				return bytNumber;
			}
		}

		internal override byte[] Key { get { return new byte[] { m_bytIndex }; } }
	}
}
