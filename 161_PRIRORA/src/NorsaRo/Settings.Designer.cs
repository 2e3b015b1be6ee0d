namespace NorsaRo
{
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.0.0.0")]
  internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
  {
  }
}

[NorsaRo.AssemblyInfoAttribute("$Rev: 50848 $")]
class AssemblyNorsaRo
{}
