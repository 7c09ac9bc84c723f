using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

/// <summary>The assignments window the home page opens over itself.</summary>
public partial class ManageViewWindow : ContentPage
{
    public ManageViewWindow(MainViewModel mainViewModel)
    {
        BindingContext = mainViewModel;
        InitializeComponent();
    }

    private async void OnCloseClicked(object sender, EventArgs e) => await Navigation.PopModalAsync();
}
