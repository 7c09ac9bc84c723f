// Stand-in for Syncfusion.Maui.Themes.ThemeElement: gives a control its default styles.
namespace Syncfusion.Maui.Themes
{
    public static class ThemeElement
    {
        /// <summary>Merges the control's own style dictionary into its resources (once per control).</summary>
        public static void InitializeThemeResources(Element element, string controlKey)
        {
            if (element is IParentThemeElement parent && element is VisualElement visual)
            {
                var dictionary = parent.GetThemeDictionary();
                if (dictionary != null && !visual.Resources.MergedDictionaries.Any(merged => merged.GetType() == dictionary.GetType()))
                    visual.Resources.MergedDictionaries.Add(dictionary);
            }
        }
    }
}
