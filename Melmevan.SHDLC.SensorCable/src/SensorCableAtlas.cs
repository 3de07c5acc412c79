/*
 * Specializes the flow-sensor cable device for the Atlas sensor. Register access takes
 * AtlasRegister values. Any EEPROM write that touches 0x31E1–0x31FC triggers a refresh of three
 * CRC-protected blocks, each of which stores its two-word CRC right after its data. UpdateCrc
 * reads each block word by word, computes the CRC with an AtlasCrc32Calculator that is created on
 * first use, and writes back only the CRC words that differ. The serial number and full EEPROM
 * dumps are read from fixed addresses.
 */
using Melmevan.Calc;
using System;

namespace Melmevan.SHDLC.SensorCable
{
  public class SensorCableAtlas : SensorCableFlowSensor
  {
    #region Constants

    private const UInt16 ADDRESS_SERIAL_NUMBER = 0x31FD;

    #endregion

    #region Variables

    /// <summary>
    /// Created by the first public UpdateCrc call and reused after that; the private overload
    /// relies on it being set.
    /// </summary>
    private AtlasCrc32Calculator _crcCalculator;

    #endregion

    #region Properties

    public bool Averaging
    {
      get
      {
        byte value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetAveraging(_Connection.PortHandle, _SlaveAddr, out value));
        // Any nonzero byte from the driver counts as true.
        return value != 0;
      }
      set
      {
        SensorCableException.ThrowIfError(SensorCableDllAdapter.SetAveraging(_Connection.PortHandle, _SlaveAddr, value ? (byte)1 : (byte)0));
      }
    }

    public override ushort Offset
    {
      get
      {
        UInt16 value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetOffset(_Connection.PortHandle, _SlaveAddr, out value));
        return value;
      }
    }

    #endregion

    #region Constructor

    public SensorCableAtlas(ShdlcConnection aConnection, int aSlaveAddr)
      : base(aConnection, aSlaveAddr)
    {
      // Each Sensor access goes to the device through the driver, so the type is written only when
      // the device reports a different one.
      if (Sensor != SensorType.Atlas)
        Sensor = SensorType.Atlas;
    }

    #endregion

    #region Write Register

    public void WriteRegister(AtlasRegister register, ushort data)
    {
      base.WriteRegister((byte)register, data);
    }

    #endregion

    #region Read Register

    public ushort ReadRegister(AtlasRegister register)
    {
      return base.ReadRegister((byte)register);
    }

    #endregion

    #region CRC

    private bool IsCrcUpdateRequired(ushort startAddress, ushort endAddress)
    {
      // Overlap test of the inclusive range [start, end] against 0x31E1–0x31FC, which runs from
      // the first protected data word to the last CRC word (0x31FB + 1). For example, two words
      // written from 0x31E0 end at 0x31E1 and trigger an update.
      return startAddress <= 0x31FC && endAddress >= 0x31E1;
    }

    public void UpdateCrc()
    {
      if (_crcCalculator == null)
        _crcCalculator = new AtlasCrc32Calculator();

      // The blocks are 11 words at 0x31E1 with CRC at 0x31EC–0x31ED, 5 words at 0x31F0 with CRC at
      // 0x31F5–0x31F6, and 3 words at 0x31F8 with CRC at 0x31FB–0x31FC.
      UpdateCrc(0x31E1, 11, 0x31EC);
      UpdateCrc(0x31F0, 5, 0x31F5);
      UpdateCrc(0x31F8, 3, 0x31FB);
    }

    private void UpdateCrc(ushort aStartAddress, uint aNbrOfWords, ushort aCrcTargetAddress)
    {
      ushort[] lReadWords = new ushort[aNbrOfWords];
      ushort[] lCrc;
      ushort lOldCrcWord0, lOldCrcWord1;

      for (ushort i = 0; i < aNbrOfWords; i++)
      {
        lReadWords[i] = ReadEeprom((ushort)(aStartAddress + i));
      }
      lCrc = _crcCalculator.CalculateCrc(lReadWords);

      lOldCrcWord0 = ReadEeprom(aCrcTargetAddress);
      lOldCrcWord1 = ReadEeprom((ushort)(aCrcTargetAddress + 1));

      // Writes go through the overridden WriteEeprom, so each changed CRC word re-enters
      // UpdateCrc; that nested pass ends because words that already match are not rewritten.
      if (lCrc[0] != lOldCrcWord0)
        WriteEeprom(aCrcTargetAddress, lCrc[0]);

      if (lCrc[1] != lOldCrcWord1)
        WriteEeprom((ushort)(aCrcTargetAddress + 1), lCrc[1]);
    }

    #endregion

    #region EEPROM

    public override void WriteEeprom(ushort eepromAddr, ushort data)
    {
      base.WriteEeprom(eepromAddr, data);

      if (IsCrcUpdateRequired(eepromAddr, eepromAddr))
        UpdateCrc();
    }

    public override void WriteEeprom(ushort startAddress, ushort[] data)
    {
      base.WriteEeprom(startAddress, data);

      // The end address is inclusive: 3 words from 0x31FA end at 0x31FC, which lies inside the
      // range.
      if (IsCrcUpdateRequired(startAddress, (ushort)(startAddress + data.Length - 1)))
        UpdateCrc();
    }

    #endregion

    #region Others

    public override void SetLutIndex(byte lutIndex)
    {
    }

    public override UInt64 ReadChipSerialNumber()
    {
      ushort[] words = ReadEeprom(ADDRESS_SERIAL_NUMBER, 2);
      // Keeps the low 14 bits of each word and joins them into a 28-bit value with the first word
      // high: words 0x0001 and 0x0002 give (1 << 14) | 2 = 16386.
      ulong serialNumber = (((ulong)words[0] & 0x3FFF) << 14) | ((ulong)words[1] & 0x3FFF);
      return serialNumber;
    }

    public override ushort[] ReadWholeEeprom()
    {
      // 0x200 words from 0x3000 span 0x3000–0x31FF, which includes the CRC blocks and the serial
      // number words.
      return ReadEeprom(0x3000, 0x200);
    }
    #endregion
  }
}
