/*
 * Turns a text dump of RAM contents into an array of 16-bit words whose size is the word count
 * given to the constructor. The file-name overload opens the file and hands the reader to the
 * stream overload, which does the parsing.
 */
using System;
using System.IO;
using System.Globalization;

namespace Melmevan.FileIO
{
    public class ChipRamFileParser
    {
        private readonly int _ramWordCount;

        public ChipRamFileParser(int aRamWordCount)
        {
            _ramWordCount = aRamWordCount;
        }

        public UInt16[] ReadRamProfileDataFromFile(string aFileName)
        {
            using (StreamReader streamReader = new StreamReader(aFileName))
            {
                return ReadRamProfileDataFromFile(streamReader);
            }
        }


        public UInt16[] ReadRamProfileDataFromFile(StreamReader aStreamReader)
        {
            // Addresses that no line mentions stay zero, and a later line for the same address
            // overwrites an earlier one.
            UInt16[] ramArray = new UInt16[_ramWordCount];
            string line;
            try 
            {
                while ((line = aStreamReader.ReadLine()) != null)
                {
                    // lines are written in the following format: 
                    // @addr value
                    string[] tokens = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Lines whose first token lacks '@' are skipped; address and value are both
                    // hex, so "@1A 00FF" stores 255 at index 26.
                    if (tokens[0].StartsWith("@"))
                    {
                        UInt16 addr = UInt16.Parse(tokens[0].TrimStart(new char[] { '@' }), NumberStyles.AllowHexSpecifier);
                        UInt16 value = UInt16.Parse(tokens[1], NumberStyles.AllowHexSpecifier);
                        ramArray[addr] = value;
                    }                    
                }            
            }
            catch (Exception exception)             
            {
                // A blank line, a missing value token, or an address at or past the word count all
                // end here as this FormatException.
                throw new FormatException("Error reading in Ram data from file", exception);
            }
            return ramArray;
        }
    }
}
