/*
 * Shows text given through FadeText at full opacity, waits ten seconds, then fades it to fully
 * transparent over three seconds. Setting FadeText copies the value into Text and restarts the
 * sequence. The delay timer's single tick stops itself and starts a 50 ms fade timer. That timer
 * works out opacity from the time the fade started, not by stepping a fixed amount per tick. Both
 * timers come from the application dispatcher and stop when the handler or parent is removed, when
 * no window is left, when the fade completes, or on disposal. COM exceptions from the platform are
 * caught and end the animation quietly.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;

namespace RC600_Editor.Classes;

public class FadeLabel : Label, IDisposable
{
    /// <summary>
    /// Two-way by default, so a bound source receives values written here; the change callback
    /// drives the whole fade sequence.
    /// </summary>
    public static readonly BindableProperty FadeTextProperty =
        BindableProperty.Create(
            propertyName: nameof(FadeText),
            returnType: typeof(string),
            declaringType: typeof(FadeLabel),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnFadeTextChanged);

    private readonly IDispatcherTimer _delayTimer;

    private readonly IDispatcherTimer _fadeTimer;

    private const double FadeDurationSeconds = 3.0;

    private const double DelaySeconds = 10.0;

    private DateTime _fadeStartTime;

    private double _fadeStartOpacity;

    private double _fadeTargetOpacity;

    private bool _disposed;
    public string FadeText
    {
        get => (string)GetValue(FadeTextProperty);
        set => SetValue(FadeTextProperty, value);
    }

    public FadeLabel()
    {
        // Initialize timers
        TextColor = Colors.GhostWhite;
        // The constructor needs a running application; creating the label before
        // Application.Current and its dispatcher exist throws instead of yielding a label with no
        // timers.
        IDispatcher? dispatcher = Application.Current?.Dispatcher;
        if (dispatcher == null) throw new InvalidOperationException("Application.Current or its Dispatcher is null.");
        _delayTimer = dispatcher.CreateTimer();
        _delayTimer.Interval = TimeSpan.FromSeconds(DelaySeconds);
        _delayTimer.Tick += OnDelayComplete;

        _fadeTimer = dispatcher.CreateTimer();
        // At 50 ms per tick, a three-second fade takes about 60 opacity updates.
        _fadeTimer.Interval = TimeSpan.FromMilliseconds(50);
        _fadeTimer.Tick += OnFadeTick;
    }
    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();
        // Detaching stops both timers, and reattaching does not restart them; only a new FadeText
        // value does.
        if (Handler == null) StopTimers();
    }

    protected override void OnParentChanged()
    {
        base.OnParentChanged();
        if (Parent == null) StopTimers();
    }

    private void OnDelayComplete(object? sender, EventArgs e)
    {
        if (_disposed) return;

        // Dispatcher timers repeat, so without this stop a new fade would begin every ten seconds.
        _delayTimer.Stop();
        StartFade();
    }

    private void StartFade()
    {
        if (_disposed) return;
        try
        {
            _fadeStartTime = DateTime.Now;
            _fadeStartOpacity = 1.0;
            _fadeTargetOpacity = 0.0;
            Opacity = _fadeStartOpacity;
            _fadeTimer.Start();
        }
        catch (System.Runtime.InteropServices.COMException)
        {
            // WinUI XamlRoot may not be available - silently fail
        }
    }

    private void StopTimers()
    {
        _delayTimer?.Stop();
        _fadeTimer?.Stop();
    }

    private bool CanAnimate =>
        !_disposed &&
        Handler != null &&
        Parent != null &&
        Window != null;

    private void OnFadeTick(object? sender, EventArgs e)
    {
        // Checked on every tick because the label or its window can be torn down mid-fade.
        if (!CanAnimate || Application.Current?.Windows.Count == 0)
        {
            // WinUI is gone - stop everything and bail
            StopTimers();
            return;
        }
        try
        {
            TimeSpan elapsed = DateTime.Now - _fadeStartTime;
            // Example: 1.5 s elapsed gives progress 0.5 and opacity 1 + 0.5 × (0 − 1) = 0.5. From
            // 3 s on, progress clamps to 1, opacity reaches 0 and the timers stop.
            double progress = Math.Min(1.0, elapsed.TotalSeconds / FadeDurationSeconds);

            // Once opacity has reached 0, later ticks leave it alone until a restart sets it back
            // to 1.
            if (Opacity > 0)
                Opacity = _fadeStartOpacity + progress * (_fadeTargetOpacity - _fadeStartOpacity);

            if (progress >= 1.0)
            {
                StopTimers();
            }
        }
        catch (System.Runtime.InteropServices.COMException)
        {
            // WinUI rendering context lost - stop timer
            _fadeTimer?.Stop();
        }
    }
    private static void OnFadeTextChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        try
        {
            if (bindable is FadeLabel label && !label._disposed)
            {
                // A null value clears the text; anything else is passed through ToString.
                label.Text = newValue?.ToString();
                label.RestartFadeSequence();
            }
        }
        catch
        {
            // Silently handle any exceptions during property change
        }
    }

    private void RestartFadeSequence()
    {
        if (_disposed) return;
        try
        {
            // Stopping both timers first means a change arriving mid-fade snaps back to full
            // opacity and waits the full ten seconds again.
            _delayTimer.Stop();
            _fadeTimer.Stop();
            Opacity = 1.0;
            _delayTimer.Start();
        }
        catch (System.Runtime.InteropServices.COMException)
        {
            // WinUI XamlRoot may not be available - silently fail
            _delayTimer?.Stop();
            _fadeTimer?.Stop();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The finalizer path passes false and only sets the flag, because the timers may no longer be
    /// valid then.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        if (disposing)
        {
            // Dispose managed resources
            try
            {
                _delayTimer?.Stop();
                _fadeTimer?.Stop();

                // Unsubscribe from events
                _delayTimer.Tick -= OnDelayComplete;
                _fadeTimer.Tick -= OnFadeTick;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // WinUI cleanup failed - ignore
            }
            catch (ObjectDisposedException)
            {
                // Already disposed - ignore
            }
        }

        // Set even if unsubscribing threw, so every later tick or restart returns at its _disposed
        // check.
        _disposed = true;
    }

    ~FadeLabel()
    {
        Dispose(false);
    }
}
