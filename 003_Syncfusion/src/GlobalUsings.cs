// MAUI's implicit usings bring Microsoft.Maui.Controls.PointerEventArgs; the pager's touch listener means the Core one.
global using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;
