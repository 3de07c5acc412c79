/*
 * Holds the parsed records of an Intel HEX file as a list of lines in file order, and lets callers
 * fetch a record's data field by its 16-bit address field. Each line keeps its data field as
 * undecoded hex text. Record type numbers pass through a range check from 0 to StartLinearAddress,
 * which is 5.
 */
using System;
using System.Collections.Generic;
using Melmevan.Validation;

namespace Melmevan.FileIO {
	/// <summary>
	/// Class representing an intel hex file.
	/// </summary>
	public class IntelHexFileContent {
		/// <summary>
		/// Represents one intel hex file line.
		/// </summary>
		public class IntelHexLine {
			private byte _RecordTypeNumber;

			/// <summary>
			/// Number of bytes in data, DataLength of 16 would normally correspond to 32 ASCII characters in Data
			/// </summary>
			public UInt16 DataLength { get; set; }

			/// <summary>
			/// Expected to be 0x0000 even for first record
			/// </summary>
			public UInt16 Address { get; set; }

			/// <summary>
			/// FormerlyData length is initially 11 chars long, then increases by 2 chars for each byte in data field
			/// </summary>
			public string Data { get; set; }

			/// <summary>
			/// Stored as parsed; nothing in this class compares it with the record's bytes.
			/// </summary>
			public UInt16 CheckSum { get; set; }

			/// <summary>
			/// Gives the name of the intel hex record.
			/// </summary>
			public RecordType RecordTypeName {
				get { return (RecordType)RecordTypeNumber; }
			}

			/// <summary>
			/// Gives or sets the record type number.
			/// </summary>
			public byte RecordTypeNumber
			{
			    get { return _RecordTypeNumber; }
			    set
			    {
                    // The byte is widened to int for the range check against 0 and 5, and the
                    // result is narrowed back to byte.
                    _RecordTypeNumber = (byte) Ensure.EnsureInRangeIncludeLowerIncludeUpper(0, (int)value, (int)RecordType.StartLinearAddress);
			    }
			}
		}

		/// <summary>
		/// Type of the intel hex record.
		/// </summary>
		public enum RecordType {
			Data = 0,

			EndOfFile = 1,

			ExtendedSegmentAddress = 2,

			StartSegmentAddress = 3,

			ExtendedLinearAddress = 4,

			StartLinearAddress = 5
		};

		private readonly List<IntelHexLine> _Lines = new List<IntelHexLine>();

		/// <summary>
		/// Returns the intel hex record data at the given address.
		/// </summary>
		/// <param name="aAddress">The address which data should be read.</param>
		/// <returns>The data at the given address.</returns>
		public string GetDataAtAddress(UInt16 aAddress) {
			// Compares only the 16-bit address field and does not apply extended address records,
			// so when two records share an offset the first one in file order is returned.
			IntelHexLine line = _Lines.Find(l => l.Address == aAddress);
			if (line == null) {
				throw new ArgumentException("There is no data for address " + aAddress, "aAddress");
			}
			return line.Data;
		}


		/// <summary>
		/// Internal, so only code in this assembly, such as IntelHexFileParser, fills the record
		/// list.
		/// </summary>
		internal void AddLine(IntelHexLine aLine) {
			_Lines.Add(aLine);
		}

	}
}
