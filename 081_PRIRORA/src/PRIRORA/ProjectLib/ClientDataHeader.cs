using System;
using System.IO;
using System.Text;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
  /// <summary>
  /// Defines a static class for writing and extracting a header block of arbitrary binary data suitable for storage/transmission of ProjectItemData.
  /// This is necessary so the server can store project item data intended for named clients during items are not not presently running or  not on the network.
  /// It is also necessary to allow different versions of clients and servers to cleanly negotiate data changes as the program evolves.
  /// </summary>
  public static class ClientDataHeader
  {
    // The localHeaderLength from within this module
    public const uint HeaderLength = 256;

    // Maximum character length of Item name and file name
    public const int MaxstringLength = 32;

    // Signature for the header -- "JORP"
    public const uint ProjectItemDataSignature = 0x4A4F5250;

    // Offsets into project item header data.
    // The position right before the first item of a marshalled structure is dependent on the alignment requirements of the largest value in the structure.
    // Data that requires longword alignment need to start on an offset that is a multiple of 4.

    public const int SignatureOffset = 0;
    /// <summary>
    /// Each 4-byte field starts on a multiple of 4: signature 0, major 4, minor 8, name length 12,
    /// name 16 to 47 (32 bytes), file name length 48, file name 52 to 83, scheme 84.
    /// </summary>
    public const int MajorVersionOffset = 4;
    public const int MinorVersionOffset = 8;
    public const int ItemNameLengthOffset = 12;
    public const int ItemNameOffset = 16;
    public const int ItemFileNameLengthOffset = 48;
    public const int ItemFileNameOffset = 52;
    public const int ItemSerializationSchemeOffset = 84;

    /// <summary>
    /// Make a small byte array that describes the item within this store
    /// </summary>
    public static byte[] MakeDataHeader(ProjectItemMemento clientItemMemento, MementoSerializationScheme serScheme)
    {
      // Names must be shorter than 32 characters so they fit the 32-byte slot; a 31-character name
      // ends at offset 47, just before the file name length.
      if (clientItemMemento.Name.Length >= MaxstringLength)
      {
        throw new InvalidOperationException("Item name is too long!");
      }

      if (clientItemMemento.Filename.Length >= MaxstringLength)
      {
        throw new InvalidOperationException("Item file name is too long!");
      }

      // The array is fixed at 256 bytes and zero-filled, so unused name bytes and the tail after
      // offset 88 stay zero.
      byte[] dataArray = new byte[HeaderLength];
      using (var ms = new MemoryStream(dataArray))
      {
        ms.Write(BitConverter.GetBytes(ProjectItemDataSignature), 0, 4);
        ms.Write(BitConverter.GetBytes(clientItemMemento.MementoMajorVersion), 0, 4);
        ms.Write(BitConverter.GetBytes(clientItemMemento.MementoMinorVersion), 0, 4);
        ms.Write(BitConverter.GetBytes(clientItemMemento.Name.Length), 0, 4);
        // ASCII gives one byte per character, so Name.Length is also the byte count; non-ASCII
        // characters are written as '?'.
        ms.Write(Encoding.ASCII.GetBytes(clientItemMemento.Name), 0, clientItemMemento.Name.Length);

        // Seek past the unused part of the name slot so the file name length always lands at
        // offset 48 whatever the name length.
        ms.Seek(ItemFileNameLengthOffset, SeekOrigin.Begin);
        ms.Write(BitConverter.GetBytes(clientItemMemento.Filename.Length), 0, 4);
        ms.Write(Encoding.ASCII.GetBytes(clientItemMemento.Filename), 0, clientItemMemento.Filename.Length);

        // The scheme is written as an int at offset 84, ending at byte 88.
        ms.Seek(ItemSerializationSchemeOffset, SeekOrigin.Begin);
        ms.Write(BitConverter.GetBytes((int)serScheme), 0, 4);
      }

      return dataArray;
    }


    /// <summary>
    /// Copies the first 256 bytes; data shorter than HeaderLength makes Array.Copy throw.
    /// </summary>
    public static byte[] ExtractDataheader(byte[] data)
    {
      ValidateSignature(data);
      byte[] headerData = new byte[HeaderLength];
      Array.Copy(data, headerData, HeaderLength);
      return headerData;
    }

    public static int GetMajorVersion(byte[] data)
    {
      ValidateSignature(data);
      // Stored as signed int by MakeDataHeader and read as uint then cast back, so the value
      // round-trips unchanged.
      return (int)BitConverter.ToUInt32(data, MajorVersionOffset);
    }

    public static int GetMinorVersion(byte[] data)
    {
      ValidateSignature(data);
      return (int)BitConverter.ToUInt32(data, MinorVersionOffset);
    }

    public static string GetItemName(byte[] data)
    {
      ValidateSignature(data);
      // The stored length is trusted; a length past the array end makes GetString throw.
      int len = BitConverter.ToInt32(data, ItemNameLengthOffset);
      return Encoding.ASCII.GetString(data, ItemNameOffset, len);
    }

    public static string GetItemFileName(byte[] data)
    {
      ValidateSignature(data);
      int len = BitConverter.ToInt32(data, ItemFileNameLengthOffset);
      return Encoding.ASCII.GetString(data, ItemFileNameOffset, len);
    }

    /// <summary>
    /// Returns false when the stored value is not a defined enum member, while still setting s to
    /// ProtoBuf so callers always get a usable scheme.
    /// </summary>
    public static bool GetSerializationScheme(byte[] data, out MementoSerializationScheme s)
    {
      ValidateSignature(data);
      var scheme = (int)BitConverter.ToUInt32(data, ItemSerializationSchemeOffset);

      // If out of range we have to use something so we will default to ProtoBuf
      bool successfulParse = Enum.IsDefined(typeof(MementoSerializationScheme), scheme);
      s = successfulParse ? (MementoSerializationScheme)scheme : MementoSerializationScheme.ProtoBuf;
      return successfulParse;
    }

    /// <summary>
    /// Every reader checks the signature first, so data without the header fails with
    /// InvalidDataException instead of returning garbage fields.
    /// </summary>
    static void ValidateSignature(byte[] data)
    {
      if (BitConverter.ToUInt32(data, SignatureOffset) != ProjectItemDataSignature)
      {
        throw new InvalidDataException("Bad signature in item data");
      }
    }

    /// <summary>
    /// Never throws; any failure in reading the header yields the fixed text instead.
    /// </summary>
    public static string GetHeaderDataDiagnosticString(byte[] data)
    {
      try
      {
        var sb = new StringBuilder();
        sb.AppendFormat("ItemName={0} ", GetItemName(data));
        sb.AppendFormat("ItemFileName={0} ", GetItemFileName(data));
        sb.AppendFormat("Version={0}.{1}", GetMajorVersion(data), GetMinorVersion(data));

        return sb.ToString();
      }
      catch (Exception)
      {
        return "INVALID HEADER DATA";
      }
    }
  }
}
