using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Represents the default style values for TreeView control.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <see cref="SfTreeViewStyles"/> is a resource dictionary containing predefined style values for such as 
    /// appearance of the visual controls which displayed in the <see cref="SfTreeView"/>.
    /// </para>
    /// <para>
    /// You can customize the default styles by modifying the resource dictionary configured to the <see cref="SfTreeView"/>.
    /// </para>
    /// </remarks>
    public class SfTreeViewStyles : ResourceDictionary
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SfTreeViewStyles" /> class.
        /// </summary>
        public SfTreeViewStyles()
        {
            // Builds the default style in code, so the dictionary is populated as soon as it is
            // constructed and before it is merged into any resource lookup.
            InitializeComponent();
        }

        #endregion

        #region methods

        /// <summary>
        /// Uses DynamicResource so colors follow theme keys defined elsewhere and update when those
        /// keys change at run time.
        /// </summary>
        private void InitializeComponent()
        {
            this.Add(new Style(typeof(SfTreeView)){ 
Setters={
                    new Setter{ Property=VisualElement.BackgroundColorProperty,Value=

                                new DynamicResource(key: "SfTreeViewNormalTreeViewItemBackground") },
                    new Setter{ Property=SfTreeView.SelectionBackgroundProperty,Value=

                                new DynamicResource(key: "SfTreeViewFocusedTreeViewItemBackground") },
                    new Setter{ Property=SfTreeView.SelectionForegroundProperty,Value=

                                new DynamicResource(key: "SfTreeViewFocusedTreeViewItemTextColor") },
                }, 
});
        }
        #endregion
    }
}
