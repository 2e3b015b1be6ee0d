using System.Windows;

// The keys' default styles (CommonButton, CapsLockButton, FigureButton, AlphanumericButton override their default
// style key) are in themes/generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
