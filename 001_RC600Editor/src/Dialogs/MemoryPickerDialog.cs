namespace RC600_Editor.Dialogs
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using global::System.Threading.Tasks;
    using global::Microsoft.Maui;
    using global::Microsoft.Maui.Controls;
    using global::Microsoft.Maui.Graphics;
    using global::Syncfusion.Maui.Buttons;
    using global::Syncfusion.Maui.Popup;
    using global::RC600_Editor.Classes;
    public partial class MemoryPickerDialog : global::Syncfusion.Maui.Popup.SfPopup
    {
        /// <summary>
        /// Builds the popup in code; instance is set first because the style and template bindings
        /// below use it as their source.
        /// </summary>
        private void InitializeComponent()
        {
            instance = this;

            object FindStaticResource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            this.SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
            this.SetValue(VisualElement.MinimumWidthRequestProperty, 600d);
            this.SetValue(VisualElement.HeightRequestProperty, 480d);
            this.SetValue(SfPopup.FooterHeightProperty, 60);
            Resources.Add("tintConverter", new TintColourToBrushConverter());

            var styles1 = new Style(typeof(SfButton));
            styles1.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("ShowDeclineButton", source: instance) });
            styles1.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.TextProperty, Value = new Binding("DeclineButtonText", source: instance) });
            styles1.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.CommandProperty, Value = new Binding("DeclineCommand", source: instance) });
            styles1.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6d) });
            styles1.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            styles1.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
            styles1.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
            styles1.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
            styles1.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.FontSizeProperty, Value = 12d });
            styles1.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
            styles1.Setters.Add(new Setter
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
                Value = new VisualStateGroupList
                {
                    new VisualStateGroup
                    {
                        Name = "CommonStates",
                        States =
                        {
                            new VisualState { Name = "Normal" },
                            new VisualState { Name = "Disabled" },
                            new VisualState { Name = "PointerOver" },
                            new VisualState
                            {
                                Name = "Hovered",
                                Setters =
                                {
                                    new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") },
                                    new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow },
                                    new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.StrokeProperty, Value = FindStaticResource("PrimaryDark") },
                                    new Setter { Property = SfButton.StrokeThicknessProperty, Value = 2d },
                                },
                            },
                        },
                    },
                },
            });
            Resources.Add("DeclineButtonStyle", styles1);

            var styles2 = new Style(typeof(global::Syncfusion.Maui.Core.SfChip));
            styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.CornerRadiusProperty, Value = new CornerRadius(6d) });
            styles2.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
            styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.BackgroundProperty, Value = new global::Microsoft.Maui.Controls.Internals.DynamicResource("Blue100Accent") });
            styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.TextColorProperty, Value = Colors.White });
            styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.SfChip.SelectionIndicatorColorProperty, Value = Colors.GhostWhite });
            styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.FontSizeProperty, Value = 16d });
            styles2.Setters.Add(new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
            styles2.Setters.Add(new Setter
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
                Value = new VisualStateGroupList
                {
                    new VisualStateGroup
                    {
                        Name = "CommonStates",
                        States =
                        {
                            new VisualState { Name = "Normal" },
                            new VisualState { Name = "Disabled" },
                            new VisualState { Name = "PointerOver" },
                            new VisualState
                            {
                                Name = "Hovered",
                                Setters =
                                {
                                    new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.StrokeProperty, Value = Brush.GhostWhite },
                                    new Setter { Property = global::Syncfusion.Maui.Core.ButtonBase.StrokeThicknessProperty, Value = 2d },
                                },
                            },
                        },
                    },
                },
            });
            Resources.Add("AcceptButtonStyle", styles2);

            var styles3 = new Style(typeof(Entry));
            styles3.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            styles3.Setters.Add(new Setter { Property = Entry.PlaceholderProperty, Value = "type to search..." });
            Resources.Add("EntryStyle", styles3);

            var dataTemplate1 = new DataTemplate(() =>
            {
                return new Grid
                {
                    Padding = new Thickness(30, 0, 0, 30),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star),
                    },
                    ColumnSpacing = 10,
                    Children =
                    {
                        new Image
                        {
                            Aspect = Aspect.AspectFit,
                            HorizontalOptions = LayoutOptions.Start,
                            StyleId = "banner",
                            VerticalOptions = LayoutOptions.Center,
                            Source = "banner",
                        },
                    },
                };
            });
            this.SetValue(SfPopup.HeaderTemplateProperty, dataTemplate1);

            var dataTemplate2 = new DataTemplate(() =>
            {
                var collectionView = new CollectionView
                {
                    ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                };
                collectionView.SetBinding(VisualElement.IsVisibleProperty, new Binding("Items.Count", converter: new VisibilityConverter(), source: instance));

                var searchCollectionView = new global::RC600_Editor.Controls.SearchCollectionView
                {
                    Combo = new Picker
                    {
                        ItemsSource = new[] { "ALL", "User", "Factory", "Flash", },
                        SelectedIndex = 0,
                    },
                    DefaultPickerIndex = 0,
                    ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                };
                searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.PickerItemTemplateProperty, new Binding("BoundPickerItemsTemplate", source: instance));
                searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.ItemsSourceProperty, new Binding("BoundDialogItems", source: instance));
                searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.UseBackgroundStripesProperty, new Binding("UseBackgroundStripes", source: instance));
                searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.SearchEntryItemPlaceholderTextProperty, new Binding("SearchEntryItemPlaceholderText", source: instance));
                searchCollectionView.SetBinding(global::RC600_Editor.Controls.SearchCollectionView.SortingComboSelectedIndexChangedProperty, new Binding("SortingComboSelectedIndexChanged", source: instance));

                return new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(new GridLength(40)),
                        new RowDefinition(GridLength.Star),
                    },
                    Children =
                    {
                        new Grid
                        {
                            Padding = new Thickness(30, 20),
                            Children =
                            {
                                collectionView,
                                new Label
                                {
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    Padding = new Thickness(10, 0),
                                    VerticalTextAlignment = TextAlignment.Center,
                                    FontAttributes = FontAttributes.Bold,
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                },
                            },
                        },
                        new Grid
                        {
                            Padding = new Thickness(30, 20, 30, 30),
                            Children =
                            {
                                searchCollectionView,
                            },
                        },
                    },
                };
            });
            this.SetValue(SfPopup.ContentTemplateProperty, dataTemplate2);

            var dataTemplate3 = new DataTemplate(() =>
            {
                var declineButton = new SfButton { Style = (Style)Resources["DeclineButtonStyle"] };
                declineButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("DeclineButtonEnabled", source: instance));
                declineButton.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.TextProperty, new Binding("DeclineButtonText", converter: new StringUpperCaseConverter(), source: instance));
                declineButton.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.CommandProperty, new Binding("DeclineCommand", source: instance));

                var acceptChip = new global::Syncfusion.Maui.Core.SfChip
                {
                    Style = (Style)Resources["AcceptButtonStyle"],
                    Padding = new Thickness(15, 10, 15, 10),
                };
                acceptChip.SetBinding(VisualElement.IsEnabledProperty, new Binding("AcceptButtonEnabled", source: instance));
                acceptChip.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.TextProperty, new Binding("AcceptButtonText", converter: new StringUpperCaseConverter(), source: instance));
                acceptChip.SetBinding(global::Syncfusion.Maui.Core.ButtonBase.CommandProperty, new Binding("AcceptCommand", source: instance));

                return new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(new GridLength(60)),
                    },
                    Children =
                    {
                        new StackLayout
                        {
                            Children =
                            {
                                new Border
                                {
                                    BackgroundColor = Color.FromArgb("#FFFFFF"),
                                    Content = new Grid
                                    {
                                        ColumnDefinitions =
                                        {
                                            new ColumnDefinition(new GridLength(120)),
                                            new ColumnDefinition(GridLength.Star),
                                        },
                                        Padding = new Thickness(30, 20, 20, 20),
                                        ColumnSpacing = 10,
                                        Children =
                                        {
                                            declineButton,
                                        },
                                    },
                                    HorizontalOptions = LayoutOptions.Fill,
                                    Padding = new Thickness(-30, -20, -30, -30),
                                },
                            },
                        },
                        new Border
                        {
                            BackgroundColor = Color.FromArgb("#FFFFFF"),
                            Content = new Grid
                            {
                                ColumnDefinitions =
                                {
                                    new ColumnDefinition(new GridLength(120)),
                                    new ColumnDefinition(GridLength.Star),
                                },
                                Padding = new Thickness(30, 20, 20, 20),
                                ColumnSpacing = 10,
                                Children =
                                {
                                    acceptChip,
                                },
                            },
                            HorizontalOptions = LayoutOptions.Fill,
                            Padding = new Thickness(-30, -20, -30, -30),
                        },
                    },
                };
            });
            this.SetValue(SfPopup.FooterTemplateProperty, dataTemplate3);
        }
    }
}
