namespace RC600_Editor.Views;

/// <summary>About the program (route "AboutPage").</summary>
public partial class AboutPage : ContentView
{
    public AboutPage() => InitializeComponent();
}
