namespace PRIRORA.TempestSerialProtocol
{
    /// <summary>
    /// The tile's firmware update commands (192's Tile sends them to module 0): take the checksum of the
    /// firmware written so far, and write one block of up to 128 bytes at an offset. No file of the tree
    /// gives their codes; they are chosen beside the firmware download codes that PriroraDevice (162)
    /// sends (USB_FIRMWARE_DOWNLOAD_FINISH is 12) and clear of every code the tree sends to a tile.
    /// </summary>
    public enum TempestRawCommand : byte
    {
        TempestCommandFwChecksum = 10,
        TempestCommandFwWriteFlashBlock = 11,
    }

    /// <summary>
    /// The tile display messages that 192's TileBitmapDisplay sends: one page (8 rows) of a display's
    /// bitmap, and whether the display shows its bitmap inverted. Their codes are chosen beside the
    /// display intensity code that PriroraDevice (162) sends (USB_BITMAP_DISPLAY_GLOBAL_INTENSITY is 38)
    /// and clear of every code the tree sends to a tile.
    /// </summary>
    public enum TempestMessageType : byte
    {
        TEST_FORCE_OUTPUT_TILE_BITMAP = 39,
        TEST_EINVERT_OUTPUT_TILE_BITMAP = 40,
    }
}
