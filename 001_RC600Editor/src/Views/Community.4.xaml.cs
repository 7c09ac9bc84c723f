using Microsoft.Maui.Controls;
using RC600_Editor.Classes;

namespace RC600_Editor.Views
{
    public partial class Community : ContentView
    {
        /// <summary>
        /// Builds the row shown for each community resource: a selection box,
        /// the preview image, the name, the short caption and the item number.
        /// </summary>
        private static DataTemplate CreateResourceTemplate()
        {
            // The factory runs once per row, so every row gets its own controls; bindings resolve
            // against that row's CommunityResource through the inherited BindingContext.
            return new DataTemplate(() =>
            {
                var selected = new CheckBox { VerticalOptions = LayoutOptions.Center };
                // Two-way so ticking the box writes IsSelected back to the resource entry, not
                // just reflects it.
                selected.SetBinding(CheckBox.IsCheckedProperty, nameof(CommunityResource.IsSelected), BindingMode.TwoWay);

                var image = new Image { WidthRequest = 48, HeightRequest = 48, Aspect = Aspect.AspectFit };
                image.SetBinding(Image.SourceProperty, nameof(CommunityResource.Image));

                var name = new Label { FontAttributes = FontAttributes.Bold };
                name.SetBinding(Label.TextProperty, nameof(CommunityResource.Name));

                var caption = new Label { FontSize = 12 };
                caption.SetBinding(Label.TextProperty, nameof(CommunityResource.ShortDescription));

                var itemNumber = new Label { VerticalOptions = LayoutOptions.Center };
                itemNumber.SetBinding(Label.TextProperty, nameof(CommunityResource.ItemNumber));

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

                // Grid.Add takes column first, then row.
                grid.Add(selected, 0, 0);
                // Spanning both rows centres the box against the name and caption stacked in
                // column 2.
                Grid.SetRowSpan(selected, 2);
                grid.Add(image, 1, 0);
                Grid.SetRowSpan(image, 2);
                // Only the Star column takes the leftover width, so long names and captions wrap
                // or clip here while the other columns keep their size.
                grid.Add(name, 2, 0);
                grid.Add(caption, 2, 1);
                // Spans both rows so the item number sits vertically centred at the right edge.
                grid.Add(itemNumber, 3, 0);
                Grid.SetRowSpan(itemNumber, 2);

                return grid;
            });
        }
    }
}
