using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Timers;
using Windows.ApplicationModel.Appointments;
using Windows.Media.Playback;
using Windows.UI;
using Windows.UI.Xaml.Media.Imaging;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core.Carousel;
using Syncfusion.Maui.DataSource.Extensions;
using Syncfusion.Maui.Expander;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Rotator;
using Syncfusion.Maui.Sliders;
using Syncfusion.Maui.TreeView;
using Border = Microsoft.Maui.Controls.Border;
using Button = Microsoft.Maui.Controls.Button;
using Image = Microsoft.Maui.Controls.Image;
using Page = Microsoft.Maui.Controls.Page;

namespace RC600_Editor.Dialogs
{
    public partial class ActionSheet : global::Syncfusion.Maui.Popup.SfPopup
    {
    }
}
