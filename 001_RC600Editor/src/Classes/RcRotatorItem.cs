/*
 * A bindable display item holding a title, description, image, navigation target, tag and
 * visibility flag, where every setter raises PropertyChanged so bound views refresh. The
 * constructor looks up the image by resource key and builds a command that asks the shared view
 * model to navigate to NavigationString.
 */
using CommunityToolkit.Mvvm.Input;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace RC600_Editor.Classes;

public class RcRotatorItem : INotifyPropertyChanged
{
    private string _title;
    private string _description;
    private ImageSource _image;
    private string _navigationString;
    private object _tag;
    /// <summary>
    /// Items start visible until IsVisible is set to false.
    /// </summary>
    private bool _isVisible = true;

    public string Title
    {
        get => _title;
        set
        {
            // Setters do not compare old and new values, so assigning the same value still raises
            // a notification.
            _title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public string Description
    {
        get => _description;
        set
        {
            _description = value;
            OnPropertyChanged(nameof(Description));
        }
    }

    public ImageSource Image
    {
        get => _image;
        set
        {
            _image = value;
            OnPropertyChanged(nameof(Image));
        }
    }

    public string NavigationString
    {
        get => _navigationString;
        set
        {
            _navigationString = value;
            OnPropertyChanged(nameof(NavigationString));
        }
    }

    public object Tag
    {
        get => _tag;
        set
        {
            _tag = value;
            OnPropertyChanged(nameof(Tag));
        }
    }

    /// <summary>An item whose title, description and image are set by an initializer.</summary>
    public RcRotatorItem() : this(null, null, null) { }

    public RcRotatorItem(string title, string description, string imageName, string navigationString = null, object tag = null)
    {
        Title = title;
        Description = description;
        NavigationString = navigationString;
        Tag = tag;

        // The image lookup is skipped when no application exists or no key is given, and a key
        // missing from the resources leaves Image null.
        if (Application.Current != null && !string.IsNullOrEmpty(imageName))
        {
            if (Application.Current.Resources.TryGetValue(imageName, out object imageResource))
                Image = (ImageSource)imageResource;
        }

        // The lambda reads NavigationString when the command runs, so later changes to it take
        // effect. The returned task is discarded, so the command does not wait for navigation to
        // finish.
        NavigateCommand = new RelayCommand(() =>
        {
            if (NavigationString != null && RC600_Editor.Services.CommonObjectService.ViewModel != null)
                _ = RC600_Editor.Services.CommonObjectService.ViewModel.NavigateAsync(NavigationString);
        });
    }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            OnPropertyChanged(nameof(IsVisible));
        }
    }

    public ICommand NavigateCommand { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Callers that omit the name get their own member name through CallerMemberName.
    /// </summary>
    public void OnPropertyChanged([CallerMemberName] string name = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
