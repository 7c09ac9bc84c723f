using RC600_Editor.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValueContentView : ContentView
    {
        public ValueContentView() => InitializeComponent();

        // The slider and pickers show the value (one way); a value chosen in them is written here. While
        // another value is bound, they take its list and range before its selection, and what they
        // select meanwhile is no choice of the user's: a two-way binding wrote it into a value.
        private bool _binding;

        protected override void OnBindingContextChanged()
        {
            _binding = true;
            base.OnBindingContextChanged();
            _binding = false;
        }

        private void OnValueChosen(object sender, EventArgs e)
        {
            if (!_binding && BindingContext is RcValue value && ((Picker)sender).SelectedItem is string text)
                value.SelectedDisplayValue = text;
        }

        // A slider moved by the user drops its one-way binding (as on a platform); it is given back, so the
        // slider follows the value again (a revert, another value bound).
        private void OnSliderMoved(object sender, ValueChangedEventArgs e)
        {
            if (_binding || BindingContext is not RcValue value) return;
            value.ValueIndex = (int)e.NewValue;
            sliderEditor.SetBinding(Slider.ValueProperty, nameof(RcValue.ValueIndex), BindingMode.OneWay);
        }

        // Which editors show; the styles of the views that hold it (BoolEditor, SliderEditor, ...) set them.
        public static readonly BindableProperty ShowLabelProperty = BindableProperty.Create(nameof(ShowLabel), typeof(bool), typeof(ValueContentView), true);
        public static readonly BindableProperty ShowBoolEditorProperty = BindableProperty.Create(nameof(ShowBoolEditor), typeof(bool), typeof(ValueContentView), false);
        public static readonly BindableProperty ShowSliderProperty = BindableProperty.Create(nameof(ShowSlider), typeof(bool), typeof(ValueContentView), false);
        public static readonly BindableProperty ShowComboboxProperty = BindableProperty.Create(nameof(ShowCombobox), typeof(bool), typeof(ValueContentView), true);
        public static readonly BindableProperty ShowSegmentEditorProperty = BindableProperty.Create(nameof(ShowSegmentEditor), typeof(bool), typeof(ValueContentView), false);
        public static readonly BindableProperty ShowIncrementButtonsProperty = BindableProperty.Create(nameof(ShowIncrementButtons), typeof(bool), typeof(ValueContentView), false);
        public static readonly BindableProperty ShowAdditionalButtonsProperty = BindableProperty.Create(nameof(ShowAdditionalButtons), typeof(bool), typeof(ValueContentView), false);

        public bool ShowLabel { get => (bool)GetValue(ShowLabelProperty); set => SetValue(ShowLabelProperty, value); }
        public bool ShowBoolEditor { get => (bool)GetValue(ShowBoolEditorProperty); set => SetValue(ShowBoolEditorProperty, value); }
        public bool ShowSlider { get => (bool)GetValue(ShowSliderProperty); set => SetValue(ShowSliderProperty, value); }
        public bool ShowCombobox { get => (bool)GetValue(ShowComboboxProperty); set => SetValue(ShowComboboxProperty, value); }
        public bool ShowSegmentEditor { get => (bool)GetValue(ShowSegmentEditorProperty); set => SetValue(ShowSegmentEditorProperty, value); }
        public bool ShowIncrementButtons { get => (bool)GetValue(ShowIncrementButtonsProperty); set => SetValue(ShowIncrementButtonsProperty, value); }
        public bool ShowAdditionalButtons { get => (bool)GetValue(ShowAdditionalButtonsProperty); set => SetValue(ShowAdditionalButtonsProperty, value); }

        /// <summary>
        /// Plain property, not bindable; later changes send no notification to bindings.
        /// </summary>
        public Color Stroke { get; set; }

        // The basket tick shows the value's flag (one way); the user's tick puts the value in the memory
        // manager's basket, a cleared tick takes it out.
        private void OnBasketCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (BindingContext is not RcValue value || value.IsBasketValue == e.Value) return;
            var basket = CommonObjectService.ViewModel.MemoryManagerSettings.BasketValues;
            if (e.Value) CommonObjectService.ViewModel.AddBasketValue(value);
            else
            {
                value.IsBasketValue = false;
                basket.Remove(basket.FirstOrDefault(b => b.Key == value.Key));
            }
        }

        private sealed partial class gp
        {
            public gp()
            {
            }
        }
    }
}
