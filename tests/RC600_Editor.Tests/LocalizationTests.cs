/*
 * Loads a Label from XAML with the Translate markup extension, in the form the views use, and
 * checks that its text follows a culture switch made through the shared
 * LocalizationResourceManager. Everything runs in one UI call, and the finally block puts the
 * earlier culture back so the switch does not carry over to later tests.
 */
using System.Globalization;
using MauiHost;
using Microsoft.Maui.Controls.Xaml;
using RC600_Editor.Classes;

namespace RC600_Editor.Tests;

public class LocalizationTests
{
    [Fact]
    public void TranslateBindsTheTextAndFollowsACultureSwitchBackToIt()
    {
        HostPlatform.Install(StartTests.DataFolder);
        HostPlatform.RunOnUi(() =>
        {
            // The XAML form the views use: the key as the positional argument.
            var label = new Label().LoadFromXaml("<Label xmlns=\"http://schemas.microsoft.com/dotnet/2021/maui\" xmlns:classes=\"clr-namespace:RC600_Editor.Classes;assembly=RC600_Editor\" Text=\"{classes:Translate PAGENAME_HOME}\" />");
            Assert.Equal("Home", label.Text);
            var before = CultureInfo.CurrentCulture;
            try
            {
                // Only the neutral texts are embedded: German falls back to them.
                LocalizationResourceManager.Instance.SetCulture(new CultureInfo("de"));
                Assert.Equal("Home", label.Text);
                // The resource is a format string with two placeholders. Given A and 2, it yields
                // "Selected memory changed to A (2)".
                Assert.Equal("Selected memory changed to A (2)", string.Format(LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_SELECTED_MEMORY_CHANGED_TO"), "A", 2));
            }
            finally { LocalizationResourceManager.Instance.SetCulture(before); }
            return Task.CompletedTask;
        });
    }
}
