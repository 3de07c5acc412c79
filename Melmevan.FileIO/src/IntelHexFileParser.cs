/*
 * Reads Intel HEX text line by line and turns each line into an IntelHexLine by slicing
 * fixed-width hex fields: a colon, a two-digit byte count, a four-digit address, a two-digit
 * record type, the data, and a two-digit checksum. FromFile resolves the path against the assembly
 * directory and hands a StreamReader to FromStream, which adds the lines in order. A malformed
 * line throws and ends the whole parse.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Gurock.SmartInspect;

namespace Melmevan.FileIO {

	/// <summary>
	/// Class which provides methods for reading intel hex files.
	/// </summary>
	public class IntelHexFileParser {
		/// <summary>
		/// Parses the given file and returns a intel hex file content object.
		/// </summary>
		/// <param name="aFile">The intel hex file.</param>
		/// <returns>The intel hex file content object for the given intel hex file.</returns>
		public static IntelHexFileContent FromFile(string aFile) {
			string file = FilePath.GetAbsolutePath(aFile);
			if (!File.Exists(file)) {
				throw new FileNotFoundException("The Intel HEX file " + file + " does not exist.");
			}

			// use using-patter to ensure timely release of filehandle
			using (var reader = new StreamReader(FilePath.GetAbsolutePath(aFile))) {
				return FromStream(reader);
			}
		}

		/// <summary>
		/// Parses the given string with intel hex file content and returns a intel hex file content object.
		/// </summary>
		/// <param name="aReader"></param>
		/// <returns>The intel hex content object for the given intel hex file content.</returns>
		public static IntelHexFileContent FromStream(TextReader aReader) {
			var hex = new IntelHexFileContent();

			var lineNo = 0;
			string line;
			// Every line is parsed, blank ones included; lineNo counts from 0, so error messages
			// report zero-based line numbers.
			while ((line = aReader.ReadLine()) != null) {
				hex.AddLine(ParseLine(line, lineNo));
				lineNo++;
			}
			return hex;
		}

		private static IntelHexFileContent.IntelHexLine ParseLine(string aLine, int aLineNumber) {
			var ascii = Encoding.ASCII;
			var d = ascii.GetBytes(aLine);

			// An empty line gives a zero-length array, which is reported as a format error.
			if (d.Length == 0 || d[0] != ':')
				throw new FormatException("Each line must start with ':' in Intel HEX file, also line " + aLineNumber);

			var line = new IntelHexFileContent.IntelHexLine();

			// For ":10010000…" the count field "10" is hex, so DataLength is 16.
			line.DataLength = UInt16.Parse(Encoding.ASCII.GetString(d, 1, 2), NumberStyles.HexNumber);

			// The expected length is 1 colon + 2 + 4 + 2 + 2n + 2 checksum characters, which is 2n
			// + 11; for n = 16 that is 43. Trailing whitespace therefore fails this check.
			if (d.Length != line.DataLength * 2 + 11)
				throw new FormatException("Wrong length of line " + aLineNumber + " in Intel HEX file.");

			line.Address = UInt16.Parse(Encoding.ASCII.GetString(d, 3, 4), NumberStyles.HexNumber);

			// The record-type setter applies its 0 to 5 range check here.
			line.RecordTypeNumber = Byte.Parse(Encoding.ASCII.GetString(d, 7, 2), NumberStyles.HexNumber);

			line.Data = Encoding.ASCII.GetString(d, 9, line.DataLength * 2);

			// The checksum starts right after the data, at character 9 + 2n.
			line.CheckSum = UInt16.Parse(Encoding.ASCII.GetString(d, 9 + line.DataLength * 2, 2), NumberStyles.HexNumber);

			return line;
		}
	}
}
