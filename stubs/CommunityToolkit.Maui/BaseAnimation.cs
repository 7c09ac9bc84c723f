// Stands in for CommunityToolkit.Maui.Animations.BaseAnimation: a length and an easing for Animate.
namespace CommunityToolkit.Maui.Animations;

public abstract class BaseAnimation : BindableObject
{
    public static readonly BindableProperty LengthProperty =
        BindableProperty.Create(nameof(Length), typeof(uint), typeof(BaseAnimation), 250u);

    public static readonly BindableProperty EasingProperty =
        BindableProperty.Create(nameof(Easing), typeof(Easing), typeof(BaseAnimation), Easing.Linear);

    protected BaseAnimation(uint defaultLength = 250u) => Length = defaultLength;

    public uint Length
    {
        get => (uint)GetValue(LengthProperty);
        set => SetValue(LengthProperty, value);
    }

    public Easing Easing
    {
        get => (Easing)GetValue(EasingProperty);
        set => SetValue(EasingProperty, value);
    }

    public abstract Task Animate(VisualElement view, CancellationToken token = default);
}
