namespace RC600_Editor.Classes;

/// <summary>
/// {classes:Translate KEY}: binds to the text of KEY in LocalizationResourceManager, so the text
/// follows LocalizationResourceManager.SetCulture.
/// </summary>
[ContentProperty(nameof(Name))]
public class TranslateExtension : IMarkupExtension<BindingBase>
{
    public string Name { get; set; }

    public BindingBase ProvideValue(IServiceProvider serviceProvider) =>
        new Binding($"[{Name}]", BindingMode.OneWay, source: LocalizationResourceManager.Instance);

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
