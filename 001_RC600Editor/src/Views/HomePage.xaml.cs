using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Classes;
using RC600_Editor.Data;
using RC600_Editor.Data.Model;
using RC600_Editor.Data.Model.Enum;
using RC600_Editor.Hardware;
using RC600_Editor.Managers;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Core;

#if WINDOWS
using global::Windows.Media.Core;
#else
using Plugin.Maui.Audio;
#endif

namespace RC600_Editor.Views;

using RC600_Editor.Behaviors;
using RC600_Editor.Strings;
using Syncfusion.Maui.TabView;

public partial class HomePage
{
    private sealed partial class db
    {
        /// <summary>
        /// Builds one home screen tile: a clickable bordered card with a faded image,
        /// a bold title, a divider line and a description.
        /// </summary>
        internal object LoadDataTemplate()
        {
            bool clipToBounds = DeviceInfo.Platform == DevicePlatform.MacCatalyst;

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.GhostWhite });

            var tileGrid = new Grid
            {
                Padding = new Thickness(0),
                HeightRequest = 180,
                WidthRequest = 180,
                IsClippedToBounds = clipToBounds,
            };
            tileGrid.Resources.Add(labelStyle);

            var tileBorder = new Border
            {
                HeightRequest = 180,
                WidthRequest = 180,
            };
            tileBorder.SetDynamicResource(VisualElement.StyleProperty, "ClickBorder");
            tileBorder.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);

            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(RcRotatorItem.NavigateCommand));
            tileBorder.GestureRecognizers.Add(tapRecognizer);

            var pointerRecognizer = new PointerGestureRecognizer();
            pointerRecognizer.PointerEntered += root.OnPointerEntered;
            pointerRecognizer.PointerExited += root.OnPointerExited;
            pointerRecognizer.PointerMoved += root.OnPointerMoved;
            tileBorder.GestureRecognizers.Add(pointerRecognizer);

            var contentGrid = new Grid
            {
                WidthRequest = 174,
                HeightRequest = 174,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsClippedToBounds = clipToBounds,
            };

            var image = new Image
            {
                WidthRequest = 180,
                HeightRequest = 180,
                HorizontalOptions = LayoutOptions.Center,
                Opacity = 0.4,
                TranslationX = 30,
                TranslationY = 70,
            };
            image.SetBinding(Image.SourceProperty, nameof(RcRotatorItem.Image));

            var imageBorder = new Border
            {
                StrokeThickness = 0,
                Margin = new Thickness(3),
                Content = image,
            };
            contentGrid.Children.Add(imageBorder);

            var textStack = new StackLayout
            {
                Padding = new Thickness(12),
            };

            var titleLabel = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(RcRotatorItem.Title));
            textStack.Children.Add(titleLabel);

            var divider = new BoxView
            {
                Color = Colors.GhostWhite,
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill,
            };
            textStack.Children.Add(divider);

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, nameof(RcRotatorItem.Description));
            textStack.Children.Add(descriptionLabel);

            contentGrid.Children.Add(textStack);
            tileBorder.Content = contentGrid;
            tileGrid.Children.Add(tileBorder);

            return tileGrid;
        }
    }
}
