/*
 * Holds per-tile settings keyed by serial number. Each Tile keeps LCD contrast entries and fader
 * calibration ranges, both looked up by index, and TileConfiguration is a list of tiles that its
 * base class can serialise to a file. The get-or-create methods at both levels append a default
 * entry when no match exists, so repeated calls with the same key return the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DeviceManagement.IO.Faders;

namespace PRIRORA.DeviceManagement
{
    public class LcdDisplaySetting
    {
        public const int DefaultContrast = 128;

        public LcdDisplaySetting()
        {
        }

        public LcdDisplaySetting(int index, int contrast = DefaultContrast)
        {
            Index = index;
            Contrast = contrast;
        }

        public int Index { get; set; }
        public int Contrast { get; set; }
    }

    public class FaderCalibrationConfiguration
    {
        public FaderCalibrationConfiguration()
        {
        }
        /// <summary>
        /// A new entry starts with the limits defined by FaderController and spans that whole range
        /// until it is changed.
        /// </summary>
        public FaderCalibrationConfiguration(int index)
        {
            Index = index;
            MinPhysicalPositionToUse = FaderController.MinFaderPosition;
            MaxPhysicalPositionToUse = FaderController.MaxFaderPosition;
        }

        /// <summary>
        /// The index of the relevant fader (zero based).
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// The minimum possible position to use for the physical fader.
        /// </summary>
        public int MinPhysicalPositionToUse { get; set; }

        /// <summary>
        /// The maximum physical possible position to use for the physical fader.
        /// </summary>
        public int MaxPhysicalPositionToUse { get; set; }

        /// <summary>
        /// Textual description of this instance
        /// </summary>
        /// <returns>Textual description of this instance</returns>
        /// <remarks>For our purposes debugging, nothing more.</remarks>
        public override string ToString()
        {
            return string.Format("Fader {0} ranges from {1} to {2}", Index, MinPhysicalPositionToUse, MaxPhysicalPositionToUse);
        }
    }


    public class Tile
    {
        /// <summary>
        /// The lists can't be replaced, since the properties are get-only, but callers can edit
        /// their contents.
        /// </summary>
        public Tile()
        {
            LcdDisplaySettings = new List<LcdDisplaySetting>();
            FaderCalibration = new List<FaderCalibrationConfiguration>();
        }

        public bool WasPreviouslyDetected { get; set; }

        public string Serial { get; set; }

        public List<LcdDisplaySetting> LcdDisplaySettings { get; }

        public List<FaderCalibrationConfiguration> FaderCalibration { get; }

        /// <summary>
        /// Returns the first setting with this index. If none exists, a new one with the default
        /// contrast is added and returned, so this call can change the tile.
        /// </summary>
        public LcdDisplaySetting GetLcdContrastSetting(int lcdIndex)
        {
            var found = LcdDisplaySettings.FirstOrDefault(lcdSetting => lcdSetting.Index == lcdIndex);

            if (found != null)
            {
                return found;
            }

            var toReturn = new LcdDisplaySetting(lcdIndex);
            LcdDisplaySettings.Add(toReturn);
            return toReturn;
        }
        
        /// <summary>
        /// Uses the same get-or-add pattern: a missing index gets an entry covering the full
        /// FaderController range.
        /// </summary>
        public FaderCalibrationConfiguration GetFaderCalibrationConfiguration(int faderIndex)
        {
            var found = FaderCalibration.FirstOrDefault(faderCalibrationConfig => faderCalibrationConfig.Index == faderIndex);

            if (found != null)
            {
                return found;
            }

            var toReturn = new FaderCalibrationConfiguration(faderIndex);
            FaderCalibration.Add(toReturn);
            return toReturn;
        }
    }

    public class TileConfiguration : PRIRORA.UtilsLib.FileSerializableObject<TileConfiguration>
    {
        public TileConfiguration()
        {
            Tiles = new List<Tile>();
        }

        public List<Tile> Tiles { get; }

        /// <summary>
        /// Returns null when no tile has this serial. Otherwise it returns the tile's live list, so
        /// edits to it change the stored configuration.
        /// </summary>
        public List<FaderCalibrationConfiguration> GetFaderCalibrationForSerial(string serial)
        {
            var tile = GetTileFromSerial(serial);
            return tile?.FaderCalibration;
        }

        public Tile GetTileFromSerial(string serial)
        {
            foreach (var tile in Tiles)
            {
                // The match is ordinal and case-insensitive, so "ab12" and "AB12" find the same
                // tile. A null serial matches only a tile whose Serial is null.
                if (string.Equals(tile.Serial, serial, StringComparison.OrdinalIgnoreCase))
                {
                    return tile;
                }
            }
            return null;
        }

        public Tile GetOrCreateTileConfigFromSerial(string serial)
        {
            var existingTile = GetTileFromSerial(serial);
            if (existingTile != null)
            {
                return existingTile;
            }

            // A new tile starts with empty lists, which the Tile getters fill on demand.
            var newTile = new Tile { Serial = serial };
            Tiles.Add(newTile);
            return newTile;
        }
    }
}
