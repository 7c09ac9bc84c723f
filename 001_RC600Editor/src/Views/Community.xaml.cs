/*
 * Builds, entirely in code, a view of a community session that is supplied as its binding context.
 * It stacks three parts in order: a title row with the active member count, a row with the
 * selected member's name and resource count, and one templated row per resource of that member.
 * Every binding resolves against the session or against objects reached from it, so replacing the
 * selected member updates the second row and the list together.
 */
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
    /// <summary>
    /// Shows what the session holds: the member count, the selected member and that member's
    /// resources, one row each.
    /// </summary>
    public Community(CommunitySession session)
    {
        // Set before any child is built so every binding below resolves against the session
        // through inherited context.
        BindingContext = session;
        var resources = new VerticalStackLayout();
        BindableLayout.SetItemTemplate(resources, CreateResourceTemplate());
        // The path runs through the selected member, so choosing a different member swaps the
        // whole list of rows.
        resources.SetBinding(BindableLayout.ItemsSourceProperty, "SelectedCommunityMember.Resources");
        // The member header is a plain child here, so it first inherits the session as its context
        // and then narrows that context to the member.
        Content = new VerticalStackLayout { CreateCommunityMembersHeader(), (View)new MemberHeaderTemplate().LoadDataTemplate(), resources };
    }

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
        // The title comes from a binding that the translation extension supplies, requested here
        // directly in code with no service provider passed.
        IMarkupExtension<BindingBase> titleText = new TranslateExtension { Name = "COMMUNITY_PAGE_LABEL_COMMUNITY_MEMBERS" };
        titleLabel.SetBinding(Label.TextProperty, titleText.ProvideValue(null));
        header.Children.Add(titleLabel);

        var countLabel = new Label
        {
            TextColor = Colors.GhostWhite,
            FontSize = 16,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        // Bound to the page's session. The format's leading space keeps the count apart from the
        // title, so a count of 12 renders as " (12)".
        countLabel.SetBinding(Label.TextProperty,
                new Binding("ActiveCommunityMembers", stringFormat: " ({0})"));
        header.Children.Add(countLabel);

        return header;
    }

  private sealed partial class MemberHeaderTemplate {
    /// <summary>Loads the member header (display name + resource count)</summary>
    /// <returns>The member header object</returns>
    internal object LoadDataTemplate() {
      // Rebinding this container's own context to the selected member makes both labels below bind
      // against a community member rather than the session.
      HorizontalStackLayout header = new HorizontalStackLayout {
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
      };
      // Typed lambda binding evaluated against the inherited session, so this row follows
      // whichever member is currently selected.
      header.SetBinding(BindableObject.BindingContextProperty, static (CommunitySession session) => session.SelectedCommunityMember);

      Label nameLabel = new Label {
        TextColor = Colors.GhostWhite,
        FontSize = 16,
        FontAttributes = FontAttributes.Bold,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
      };
      nameLabel.SetBinding(Label.TextProperty, static (CommunityMember member) => member.DisplayName);
      header.Children.Add(nameLabel);

      Label countLabel = new Label {
        TextColor = Colors.GhostWhite,
        FontSize = 16,
        FontAttributes = FontAttributes.Bold,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
      };
      // Same format as the page's member count, so a member with 3 resources renders as " (3)"
      // after the name.
      countLabel.SetBinding(Label.TextProperty, static (CommunityMember member) => member.ResourceCount, stringFormat: " ({0})");
      header.Children.Add(countLabel);

      return header;
    }
  }

    /// <summary>
    /// Builds the row shown for each community resource: a selection box,
    /// the preview image, the name, the short caption and the item number.
    /// </summary>
    private static DataTemplate CreateResourceTemplate()
    {
        // The factory runs once per resource, so each row gets fresh controls whose binding
        // context is that resource.
        return new DataTemplate(() =>
        {
            var selected = new CheckBox { VerticalOptions = LayoutOptions.Center };
            // Two-way, so ticking or clearing the box writes the resource's selection flag back,
            // and a changed flag updates the box.
            selected.SetBinding(CheckBox.IsCheckedProperty, nameof(CommunityResource.IsSelected), BindingMode.TwoWay);

            var image = new Image { WidthRequest = 48, HeightRequest = 48, Aspect = Aspect.AspectFit };
            image.SetBinding(Image.SourceProperty, nameof(CommunityResource.Image));

            var name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, nameof(CommunityResource.Name));

            var caption = new Label { FontSize = 12 };
            caption.SetBinding(Label.TextProperty, nameof(CommunityResource.ShortDescription));

            var itemNumber = new Label { VerticalOptions = LayoutOptions.Center };
            itemNumber.SetBinding(Label.TextProperty, nameof(CommunityResource.ItemNumber));

            // Columns: selection box and image sized to content, text taking the remaining width,
            // item number sized to content at the right edge. Two rows stack the name above the
            // caption.
            var grid = new Grid
            {
                Padding = 4,
                ColumnSpacing = 8,
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };

            // Grid.Add takes the column before the row, so the box sits in column 0 and spans both
            // text rows.
            grid.Add(selected, 0, 0);
            Grid.SetRowSpan(selected, 2);
            grid.Add(image, 1, 0);
            Grid.SetRowSpan(image, 2);
            grid.Add(name, 2, 0);
            grid.Add(caption, 2, 1);
            // Placed in the last column, spanning both rows like the box and the image, so it
            // stays beside the whole text block.
            grid.Add(itemNumber, 3, 0);
            Grid.SetRowSpan(itemNumber, 2);

            return grid;
        });
    }
}
