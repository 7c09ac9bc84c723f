// Stand-in for Syncfusion.Maui.Core.SfContentView: an SfView with a single Content child.
namespace Syncfusion.Maui.Core
{
    public partial class SfContentView : SfView
    {
        private View content;

        public View Content
        {
            get => content;
            set
            {
                if (content == value)
                {
                    return;
                }

                if (content != null)
                {
                    Children.Remove(content);
                }

                content = value;
                if (value != null)
                {
                    Children.Add(value);
                }

                OnPropertyChanged();
            }
        }
    }
}
