/*
 * Animates a view's opacity: it jumps to FadeFromOpacity, optionally waits DelayLength
 * milliseconds, then fades to FadeToOpacity over the inherited Length and Easing. The defaults are
 * 250 ms, 1.0 and 0.0, so an unset instance waits and then fades a view out.
 */
using CommunityToolkit.Maui.Animations;

namespace RC600_Editor.Classes;

public class FadeToAnimation : BaseAnimation
{
    public static readonly BindableProperty DelayLengthProperty = BindableProperty.Create(
        nameof(DelayLength),
        typeof(uint),
        typeof(FadeToAnimation),
        (uint)250,
        BindingMode.TwoWay);

    public static readonly BindableProperty FadeFromOpacityProperty = BindableProperty.Create(
        nameof(FadeFromOpacity),
        typeof(double),
        typeof(FadeToAnimation),
        1.0,
        BindingMode.TwoWay);

    public static readonly BindableProperty FadeToOpacityProperty = BindableProperty.Create(
        nameof(FadeToOpacity),
        typeof(double),
        typeof(FadeToAnimation),
        0.0,
        BindingMode.TwoWay);

    /// <summary>
    /// The 300 passed to the base becomes the default fade Length, separate from the 250 ms
    /// DelayLength default.
    /// </summary>
    public FadeToAnimation()
        : base(300)
    {
    }

    public uint DelayLength
    {
        get => (uint)GetValue(DelayLengthProperty);
        set => SetValue(DelayLengthProperty, value);
    }

    public double FadeFromOpacity
    {
        get => (double)GetValue(FadeFromOpacityProperty);
        set => SetValue(FadeFromOpacityProperty, value);
    }

    public double FadeToOpacity
    {
        get => (double)GetValue(FadeToOpacityProperty);
        set => SetValue(FadeToOpacityProperty, value);
    }

    public override async Task Animate(VisualElement view, CancellationToken token = default)
    {
        ArgumentNullException.ThrowIfNull(view);

        // The start opacity is set before the delay, so the view sits at that value during the
        // wait.
        view.Opacity = FadeFromOpacity;

        if (DelayLength != 0)
            await Task.Delay((int)DelayLength, token); // Delay after we validate the input

        // WaitAsync lets cancellation end the await, but it does not stop the fade already
        // running.
        await view.FadeToAsync(FadeToOpacity, Length, Easing).WaitAsync(token);
    }
}
