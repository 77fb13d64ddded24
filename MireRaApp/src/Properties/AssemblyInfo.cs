using System.Windows;

// TWindow, InnerWindow and TPasswordBox take their default templates from Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
