// XAML here is inflated at run time, which finds a URI's types only through loaded assemblies: mapping the sg: URI from
// the program's own assembly, with its assembly's name, finds SfBusyIndicator before anything has loaded Syncfusion.Maui.Core.
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/maui/core/2022", "Syncfusion.Maui.Core", AssemblyName = "Syncfusion.Maui.Core")]
