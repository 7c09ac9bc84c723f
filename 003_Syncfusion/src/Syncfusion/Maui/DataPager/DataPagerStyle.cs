/*
 * Holds a pager's navigation-button templates and its colours as bindable properties, registered
 * through two static helpers. Templates default to null. Colours default to hex strings parsed by
 * Color.FromArgb. Setting a template calls UpdateNavigationButtonTemplates on the SfDataPager that
 * is this element's Parent, which rebuilds the content of all four navigation buttons.
 * SfDataPager's constructor sets that Parent; with no pager parent, a new template is only stored.
 * Colours have no change callback, so they reach the view only through bindings;
 * NumericButtonPanel, for instance, binds each label's TextColor to NumericButtonTextColor on the
 * pager's DefaultStyle.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// The colours and navigation-button templates of a <see cref="SfDataPager"/>; its Parent is the pager.
    /// </summary>
    public class DataPagerStyle : Element
    {
        /// <summary>
        /// A change to any of these four template properties refreshes every navigation button of
        /// the owning pager, not only the one named.
        /// </summary>
        public static readonly BindableProperty FirstPageButtonTemplateProperty = CreateTemplate(nameof(FirstPageButtonTemplate));
        public static readonly BindableProperty PreviousPageButtonTemplateProperty = CreateTemplate(nameof(PreviousPageButtonTemplate));
        public static readonly BindableProperty NextPageButtonTemplateProperty = CreateTemplate(nameof(NextPageButtonTemplate));
        public static readonly BindableProperty LastPageButtonTemplateProperty = CreateTemplate(nameof(LastPageButtonTemplate));
        /// <summary>
        /// Each default is parsed once, when the property is registered, and that Color object is
        /// the default for every DataPagerStyle instance.
        /// </summary>
        public static readonly BindableProperty NavigationButtonBackgroundColorProperty = CreateColor(nameof(NavigationButtonBackgroundColor), "#00000000");
        public static readonly BindableProperty NavigationButtonDisableBackgroundColorProperty = CreateColor(nameof(NavigationButtonDisableBackgroundColor), "#00000000");
        public static readonly BindableProperty ButtonHoveredBackgroundColorProperty = CreateColor(nameof(ButtonHoveredBackgroundColor), "#1c1b1f14");
        public static readonly BindableProperty NumericButtonBackgroundColorProperty = CreateColor(nameof(NumericButtonBackgroundColor), "#00000000");
        public static readonly BindableProperty NumericButtonSelectionBackgroundColorProperty = CreateColor(nameof(NumericButtonSelectionBackgroundColor), "#EADDFF");
        public static readonly BindableProperty NumericButtonTextColorProperty = CreateColor(nameof(NumericButtonTextColor), "#1C1B1F");
        public static readonly BindableProperty NumericButtonSelectionTextColorProperty = CreateColor(nameof(NumericButtonSelectionTextColor), "#21005D");

        /// <summary>
        /// Reads and writes go straight through GetValue and SetValue, so a binding or style on
        /// FirstPageButtonTemplateProperty reaches this getter and the change callback alike.
        /// </summary>
        public DataTemplate FirstPageButtonTemplate
        {
            get => (DataTemplate)GetValue(FirstPageButtonTemplateProperty);
            set => SetValue(FirstPageButtonTemplateProperty, value);
        }

        public DataTemplate PreviousPageButtonTemplate
        {
            get => (DataTemplate)GetValue(PreviousPageButtonTemplateProperty);
            set => SetValue(PreviousPageButtonTemplateProperty, value);
        }

        public DataTemplate NextPageButtonTemplate
        {
            get => (DataTemplate)GetValue(NextPageButtonTemplateProperty);
            set => SetValue(NextPageButtonTemplateProperty, value);
        }

        public DataTemplate LastPageButtonTemplate
        {
            get => (DataTemplate)GetValue(LastPageButtonTemplateProperty);
            set => SetValue(LastPageButtonTemplateProperty, value);
        }

        /// <summary>
        /// The colour getters cast GetValue to Color, so a value set to null reads back as null
        /// rather than as the registered default.
        /// </summary>
        public Color NavigationButtonBackgroundColor
        {
            get => (Color)GetValue(NavigationButtonBackgroundColorProperty);
            set => SetValue(NavigationButtonBackgroundColorProperty, value);
        }

        public Color NavigationButtonDisableBackgroundColor
        {
            get => (Color)GetValue(NavigationButtonDisableBackgroundColorProperty);
            set => SetValue(NavigationButtonDisableBackgroundColorProperty, value);
        }

        public Color ButtonHoveredBackgroundColor
        {
            get => (Color)GetValue(ButtonHoveredBackgroundColorProperty);
            set => SetValue(ButtonHoveredBackgroundColorProperty, value);
        }

        public Color NumericButtonBackgroundColor
        {
            get => (Color)GetValue(NumericButtonBackgroundColorProperty);
            set => SetValue(NumericButtonBackgroundColorProperty, value);
        }

        public Color NumericButtonSelectionBackgroundColor
        {
            get => (Color)GetValue(NumericButtonSelectionBackgroundColorProperty);
            set => SetValue(NumericButtonSelectionBackgroundColorProperty, value);
        }

        public Color NumericButtonTextColor
        {
            get => (Color)GetValue(NumericButtonTextColorProperty);
            set => SetValue(NumericButtonTextColorProperty, value);
        }

        public Color NumericButtonSelectionTextColor
        {
            get => (Color)GetValue(NumericButtonSelectionTextColorProperty);
            set => SetValue(NumericButtonSelectionTextColorProperty, value);
        }

        /// <summary>
        /// Registers a Color property owned by DataPagerStyle whose default is the given hex string
        /// run through Color.FromArgb; unlike CreateTemplate it sets no change callback, so the
        /// pager is not told of new colours.
        /// </summary>
        private static BindableProperty CreateColor(string name, string color)
            => BindableProperty.Create(name, typeof(Color), typeof(DataPagerStyle), Color.FromArgb(color));

        // A new template shows at once on the navigation buttons of the pager that owns the style.
        private static BindableProperty CreateTemplate(string name)
            => BindableProperty.Create(name, typeof(DataTemplate), typeof(DataPagerStyle), null,
                propertyChanged: (bindable, oldValue, newValue) => ((bindable as DataPagerStyle)?.Parent as SfDataPager)?.UpdateNavigationButtonTemplates());
    }
}
