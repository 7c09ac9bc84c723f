// Stands in for the XAML namespace URI that Syncfusion.Maui.Core maps (SetManagerPage.xaml's sg: prefix).
[assembly: Microsoft.Maui.Controls.XmlnsDefinition("http://schemas.syncfusion.com/maui/core/2022", "Syncfusion.Maui.Core")]
