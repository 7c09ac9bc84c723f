// Stands in for the platform's UI thread: one thread with a work queue, its dispatcher and timers.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

/// <summary>
/// Runs all queued work, one item at a time, on one background thread that installs itself as that
/// thread's SynchronizationContext; Post, Dispatch, Invoke and timer ticks all feed that queue.
/// </summary>
internal sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> _queue = new();
    private readonly Thread _thread;
    private int _busy;

    public UiThread()
    {
        _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
        _thread.Start();
    }

    public bool IsCurrent => Thread.CurrentThread == _thread;

    /// <summary>True while work is queued or running.</summary>
    public bool IsBusy => _queue.Count > 0 || Volatile.Read(ref _busy) > 0;

    private void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            Interlocked.Increment(ref _busy);
            try { action(); }
            catch (Exception ex) { HostPlatform.Print("[error] " + ex); }
            finally { Interlocked.Decrement(ref _busy); }
        }
    }

    public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (IsCurrent) d(state);
        else Invoke(() => { d(state); return Task.CompletedTask; }).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Unlike the base SynchronizationContext, which returns a new context, the copy is this same
    /// instance.
    /// </summary>
    public override SynchronizationContext CreateCopy() => this;

    public Task Invoke(Func<Task> f)
    {
        var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        _queue.Add(async () =>
        {
            try { await f(); done.SetResult(); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task;
    }

    // IDispatcherProvider
    public IDispatcher GetForCurrentThread() => IsCurrent ? this : null;

    // IDispatcher
    public bool IsDispatchRequired => !IsCurrent;

    public bool Dispatch(Action action)
    {
        _queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => _queue.Add(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    private sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        private System.Threading.Timer _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer is not null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            _timer = new System.Threading.Timer(_ => ui.Dispatch(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void OnTick()
        {
            if (!IsRunning) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
