using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Represents the bases of all elements of the SfDataPager.
    /// </summary>
    internal class PanelElement : SfContentView
    {
        #region private properties

        /// <summary>
        /// Kept apart from IsVisible so a change notification fires for Visibility only when it
        /// changes.
        /// </summary>
        private bool visibility = true;

        /// <summary>
        /// Owner type is NumericButton though the property is declared here.
        /// </summary>
        internal static readonly BindableProperty IsEllipsisElementProperty =
          BindableProperty.Create(nameof(IsEllipsisElement),
          typeof(bool),
          typeof(NumericButton),
          false,
          BindingMode.TwoWay);

        internal static readonly BindableProperty EllipsisPositionProperty =
         BindableProperty.Create(
             nameof(EllipsisPosition),
             typeof(EllipsisPosition),
             typeof(NumericButton),
             EllipsisPosition.None,
             BindingMode.TwoWay);

        #endregion
        #region public properties

        /// <summary>
        /// Defines whether the element is an ellipsis element.
        /// </summary>
        internal bool IsEllipsisElement
        {
            get => (bool)this.GetValue(IsEllipsisElementProperty);
            set => this.SetValue(IsEllipsisElementProperty, value);
        }

        /// <summary>
        /// Defines the EllipsisPosition of the item.
        /// </summary>
        internal EllipsisPosition EllipsisPosition
        {
            get => (EllipsisPosition)this.GetValue(EllipsisPositionProperty);
            set => this.SetValue(EllipsisPositionProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the element must be visible
        /// </summary>
        internal bool Visibility
        {
            get => visibility;
            set
            {
                if (visibility != value)
                {
                    visibility = value;
                    // Setting Visibility also drives IsVisible, but setting IsVisible directly
                    // does not update this field.
                    IsVisible = value;
                    this.OnPropertyChanged(nameof(Visibility));
                }
            }
        }
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelElement" /> class.
        /// </summary>
        public PanelElement()
        {
        }
        #endregion
    }
}
