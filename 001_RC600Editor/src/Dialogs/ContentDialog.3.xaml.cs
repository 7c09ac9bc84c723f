using Syncfusion.Maui.Popup;
namespace RC600_Editor.Dialogs;

public partial class ContentDialog : SfPopup
{
    /// <summary>
    /// Registered with a null default and one-way binding, so the popup shows bound content but
    /// never writes back.
    /// </summary>
    public static readonly BindableProperty DialogContentProperty = BindableProperty.Create("DialogContent", typeof(object), typeof(ContentDialog), null, BindingMode.OneWay);
}
