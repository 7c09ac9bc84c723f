// Stand-in for Syncfusion.Maui.Themes.IParentThemeElement: a control that brings its own default styles.
namespace Syncfusion.Maui.Themes
{
    public interface IParentThemeElement : IThemeElement
    {
        ResourceDictionary GetThemeDictionary();
    }
}
