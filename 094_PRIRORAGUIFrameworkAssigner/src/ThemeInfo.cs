using System.Windows;

// The default styles of the multi-switch and enum-selection context menus (the ContextMenuStyleKey resources of
// MultiSwitchContextMenuService and MultiEnumSelectionContextMenuService) are in themes/generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
