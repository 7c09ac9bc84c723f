using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using System.Runtime.CompilerServices;
using RC600_Editor.Classes;
using RC600_Editor.Models;
using RC600_Editor.Services;
using Color = Microsoft.Maui.Graphics.Color;
using System.Xml.Serialization;

namespace RC600_Editor.Views;

/// <summary>
///     Community page.
/// </summary>
public partial class Community : ContentView
{
    // Header showing the community members title and the active member count
    private static HorizontalStackLayout CreateCommunityMembersHeader()
    {
        var header = new HorizontalStackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };

        var titleLabel = new Label
        {
            TextColor = Colors.GhostWhite,
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        // Typed as IMarkupExtension<BindingBase> so ProvideValue yields a BindingBase that
        // SetBinding accepts.
        IMarkupExtension<BindingBase> titleText = new TranslateExtension { Name = "COMMUNITY_PAGE_LABEL_COMMUNITY_MEMBERS" };
        titleLabel.SetBinding(Label.TextProperty, titleText.ProvideValue(null));
        header.Children.Add(titleLabel);

        // Styled like the title so both labels read as one bold heading.
        var countLabel = new Label
        {
            TextColor = Colors.GhostWhite,
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        // The format's leading space keeps the count apart from the title, so a count of 12
        // renders as " (12)".
        countLabel.SetBinding(Label.TextProperty,
                new Binding("ActiveCommunityMembers", stringFormat: " ({0})", source: "CommunitySession"));
        header.Children.Add(countLabel);

        return header;
    }
}
