using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using RC600_Editor.Resources;
using RC600_Editor.Views;
using Syncfusion.Maui.Popup;
namespace RC600_Editor.Dialogs{public partial class BpmPickerDialog:SfPopup{public bool ShowAcceptButton{get=>(bool)GetValue(ShowAcceptButtonProperty);private set=>SetValue(ShowAcceptButtonProperty,value);}public string AcceptButtonText{get=>(string)GetValue(AcceptButtonTextProperty);private set=>SetValue(AcceptButtonTextProperty,value);}public IAsyncRelayCommand AcceptCommand{get=>(IAsyncRelayCommand)GetValue(AcceptCommandProperty);private set=>SetValue(AcceptCommandProperty,value);}public double AcceptButtonStrokeThickness{get=>(double)GetValue(AcceptButtonStrokeThicknessProperty);private set=>SetValue(AcceptButtonStrokeThicknessProperty,value);}public bool ShowDeclineButton{get=>(bool)GetValue(ShowDeclineButtonProperty);private set=>SetValue(ShowDeclineButtonProperty,value);}public string DeclineButtonText{get=>(string)GetValue(DeclineButtonTextProperty);private set=>SetValue(DeclineButtonTextProperty,value);}public IRelayCommand DeclineCommand{get=>(IRelayCommand)GetValue(DeclineCommandProperty);private set=>SetValue(DeclineCommandProperty,value);}public double DeclineButtonStrokeThickness{get=>(double)GetValue(DeclineButtonStrokeThicknessProperty);private set=>SetValue(DeclineButtonStrokeThicknessProperty,value);}}}
