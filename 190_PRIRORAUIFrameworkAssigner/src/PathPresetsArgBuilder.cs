/*
 * Gathers the path-dynamics preset settings (section, regularity with its regular, and the
 * transform flag) and turns them into preset command arguments and a templates folder path.
 * Section and regularity changes raise BuilderParametersChanged only when a value actually
 * differs, while the transform flag changes without any event. The compatibility queries pass the
 * current regularity to PresetUISectionDisplayUtils together with the given or current section.
 */
using System;
using System.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using PRIRORA.TempestUtils;

namespace PRIRORA.UIFramework.Assigner
{
    public class PathPresetsArgBuilder : IPresetTypeArgBuilder
    {
        /// <summary>
        /// Only set together with CurRegularity through SetRegularityAndRegular.
        /// </summary>
        private int _currentRegular;

        public event EventHandler BuilderParametersChanged;

        public AssignerRegularity CurRegularity { get; private set; }
        public PresetUISection CurSection { get; private set; }
        public bool TransformPreset { get; private set; }
  
        public PresetCommandArg GetCurrentPresetTypeArgs()
        {
            var cmdArg = new PresetCommandArg();
            cmdArg.DataType = PresetDataType.PathDynamics;
            cmdArg.PathSectionType = CurSection;
            cmdArg.PresetRegularity = CurRegularity;
            cmdArg.PresetRegular = _currentRegular;
            cmdArg.TransformPreset = TransformPreset;
            
            return cmdArg;
        }

        public string GetTemplatesDirName()
        {
            // With no section there is no templates folder, and callers get null rather than a
            // path.
            if (CurSection == PresetUISection.None) return null;
            // Each section has its own subfolder under the system presets PathPresets folder,
            // named by the enum value's text; for example, a section value Foo maps to
            // SystemPresetsDir\PathPresets\Foo.
            return Path.Combine(SystemFilePaths.SystemPresetsDir, "PathPresets", this.CurSection.ToString());
        }

        public void SetSection(PresetUISection section)
        {
            if (CurSection == section) return;
            CurSection = section;
            SendBuilderParametersChanged();
        }

        public void SetRegularityAndRegular(RegularityRegularValueEventArgs e)
        {
            // Both values are compared, so the event fires if either the regularity or the regular
            // changed.
            if (CurRegularity == e.Regularity && _currentRegular == e.Regular) return;
            CurRegularity = e.Regularity;
            _currentRegular = e.Regular;
            SendBuilderParametersChanged();
        }

        public void SetDynamicsCrossloading(bool transformPreset)
        {
            // Raises no event; the flag is only read when GetCurrentPresetTypeArgs builds the next
            // command.
            TransformPreset = transformPreset;
        }

        public bool IsPresetDataCompatible(PresetUISection targetSection, AssignerRegularity sourceRegularity)
        {
            return PresetUISectionDisplayUtils.PresetSectionIsCompatible(targetSection, sourceRegularity, this.CurRegularity);
        }

        public bool IsPresetSectionAvailableForRegularity()
        {
            return PresetUISectionDisplayUtils.IsPresetSectionAvailableForRegularity(this.CurRegularity, this.CurSection);
        }

        public bool IsPresetFilterAndRegularityCompatible(PresetUISection section)
        {
            return PresetUISectionDisplayUtils.IsPresetFilterAvailableForRegularity(this.CurRegularity, section);
        }

        private void SendBuilderParametersChanged()
        {
            BuilderParametersChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
