/*
 * Supplies the effects preset browser with a node filter and with the command arguments for
 * effects presets, in either single-slot or whole-rack mode. The filtered file type decides the
 * filter rule, the templates folder name and the shape of the arguments. The effect rack type only
 * matters in single-slot mode. A setting change that alters the filter raises
 * FilterParametersChanged so that listeners can run GetFilteredNodes again. The regular set
 * through SetRegular is only carried into single-slot arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.FileBrowser;

namespace PRIRORA.UIFramework.Assigner
{
    public class EffectsPresetsArgBuilder : IPresetTypeArgBuilder, IFileSystemTreeNodeFilter
    {
        /// <summary>
        /// Rack slot type that single-slot presets must match; it is also copied into single-slot
        /// command arguments.
        /// </summary>
        private EffectsRackType _presetEffectType;
        /// <summary>
        /// Starts as SingleSlot, the enum's first value, until SetFilteredPresetFileType changes
        /// it.
        /// </summary>
        private EffectPresetFileType _currentFilteredType;
        /// <summary>
        /// Only read in single-slot mode; whole-rack arguments use a fixed regular of 1 instead.
        /// </summary>
        private int _currentRegular;
        public event EventHandler FilterParametersChanged;

        public EffectsPresetsArgBuilder()
        {
        }

        public EffectsRackType CurrentEffectRackType
        {
            get => _presetEffectType;
        }

        public IEnumerable<FileSystemNodeViewModel> GetFilteredNodes(IEnumerable<FileSystemNodeViewModel> theNodes)
        {
            // Whole-rack mode keeps directories and files with the .fxrackpre extension; this
            // result is evaluated lazily over theNodes, while the single-slot path below builds a
            // list at once.
            if (_currentFilteredType == EffectPresetFileType.WholeRack) return theNodes.Where(ResolveTreeNode);
            var dirs = new List<FileSystemNodeViewModel>();
            foreach (var node in theNodes)
            {
                if (node.IsDir)
                {
                    dirs.Add(node);
                    continue;
                }

                // A file whose original metadata is not single-slot preset metadata is dropped, so
                // the list ends up holding directories plus the slot presets of the current rack
                // type.
                if (!(node.Metadata.OriginalMetadata is FxSlotPresetFileMetadata presetmetadata)) continue;
                if (presetmetadata.SavedEffectsRackSlotType == _presetEffectType) dirs.Add(node);
            }

            return dirs;
        }

        public void SetFilteredPresetFileType(EffectPresetFileType type)
        {
            // Setting the same type again raises no event, so listeners only filter again on a
            // real change.
            if (type == _currentFilteredType) return;
            _currentFilteredType = type;
            SendFilterParametersChanged();
        }

        public void SetCurrentEffectRackType(EffectsRackType fxType)
        {
            _presetEffectType = fxType;
            // The whole-rack filter ignores the effect type, so only single-slot mode needs a
            // refresh; the type is stored in either mode.
            if(_currentFilteredType == EffectPresetFileType.SingleSlot)
                SendFilterParametersChanged();
        }

        public PresetCommandArg GetCurrentPresetTypeArgs()
        {
            // Whole-rack arguments carry rack and slot regular lists built from
            // AssignerRegularityHelper bounds and a fixed regular of 1, and they ignore both
            // _currentRegular and the effect type.
            if (_currentFilteredType == EffectPresetFileType.WholeRack)
            {
                return new PresetCommandArg
                {
                    DataType = PresetDataType.EffectsRack,
                    FxRackRegulars = Enumerable.Range(AssignerRegularityHelper.Min(AssignerRegularity.EffectsPresets), AssignerRegularityHelper.Max(AssignerRegularity.EffectsPresets)).ToList(),
                    FxRackSlotRegulars = Enumerable.Range(AssignerRegularityHelper.Min(AssignerRegularity.EffectSlots), AssignerRegularityHelper.Max(AssignerRegularity.EffectSlots)).ToList(),
                    PresetRegularity = AssignerRegularity.EffectSlots,
                    PresetRegular = 1,
                };
            }

            return new PresetCommandArg
            {
                DataType = PresetDataType.EffectSlot,
                FxRackEffectType = _presetEffectType,
                PresetRegularity = AssignerRegularity.EffectSlots,
                PresetRegular = _currentRegular,
            };
        }

        public string GetTemplatesDirName()
        {
            return _currentFilteredType == EffectPresetFileType.WholeRack ? "FXRackPresets" : "FXPresets";
        }

        public void SetRegular(int regular) => _currentRegular = regular;
        private void SendFilterParametersChanged() => FilterParametersChanged?.Invoke(this, EventArgs.Empty);
        private static bool ResolveTreeNode(FileSystemNodeViewModel node) => node.IsDir || node.FileExtension == ".fxrackpre";
    }

    /// <summary>
    /// Selects the browsing mode; SingleSlot is the default value of a new builder.
    /// </summary>
    public enum EffectPresetFileType
    {
        SingleSlot,
        WholeRack
    }

}
