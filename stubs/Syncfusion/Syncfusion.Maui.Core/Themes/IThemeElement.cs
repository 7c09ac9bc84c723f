// Stand-in for Syncfusion.Maui.Themes.IThemeElement: a control told when the app's theme changes.
namespace Syncfusion.Maui.Themes
{
    public interface IThemeElement
    {
        void OnControlThemeChanged(string oldTheme, string newTheme);

        void OnCommonThemeChanged(string oldTheme, string newTheme);
    }
}
