using Microsoft.Maui.Controls;
using RC600_Editor.Classes;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RC600_Editor.Views
{
    public partial class Community : ContentView
    {
    }
}
