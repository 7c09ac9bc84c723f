using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.Net.Http;
using Path = System.IO.Path;
using File = System.IO.File;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using RC600_Editor.ViewModels;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System.Collections.Concurrent;
using System.Drawing;
using System.Xml.XPath;
using Microsoft.Extensions.Primitives;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.ListView.Helpers;
using Microsoft.Maui.Handlers;
using RC600_Editor.Classes;
using RC600_Editor;
using NAudio.Wave.SampleProviders;
using SoundTouch;
using SoundTouch.Net.NAudioSupport;
using NAudio.Wave;
using static RC600_Editor.Classes.MultiNoteSampleProvider;
using System.Buffers;

namespace RC600_Editor.Views
{
    public partial class WavStudioPage : ContentView, IHostedView
    {
    }
}
