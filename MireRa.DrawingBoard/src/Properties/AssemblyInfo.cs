using System.Windows;

// The default look of the library's own controls (DesignerItem) is in Themes/Generic.xaml (project root, so that it is
// found as themes/generic.baml).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// Only NetPadDisplayer asks for property-change weaving ([AddINotifyPropertyChangedInterface]).
[assembly: PropertyChanged.FilterType("MireRa.DrawingBoard.BasicElements.FileControls.NetPadDisplayer")]
