// Stands in for the Syncfusion.Maui.Popup enums that 001 sets (in C# and XAML).
namespace Syncfusion.Maui.Popup;

public enum PopupOutsideTouchAction { Dismiss }
public enum PopupAnimationMode { Fade }
public enum PopupAutoSizeMode { Height }
