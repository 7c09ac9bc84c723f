// Stands in for the MAUI platform: installs what a platform supplies, opens the program's window,
// prints the screen as text and plays typed lines as the mouse and keyboard.
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public static partial class HostPlatform
{
    private static readonly object InstallLock = new();
    private static UiThread _ui;
    private static Window _window;
    private static Pending _pendingPick, _pendingAnswer;

    /// <summary>A question the program waits on, and how to answer it.</summary>
    private sealed record Pending(string Question, TaskCompletionSource<string> Answer);

    /// <summary>Answers for the next pickers (a path; empty cancels).</summary>
    public static ConcurrentQueue<string> Picks { get; } = new();

    /// <summary>Answers for the next alerts, action sheets and prompts (a button text, or the prompt's text).</summary>
    public static ConcurrentQueue<string> Answers { get; } = new();

    /// <summary>What the program asked the launcher to open.</summary>
    public static List<string> Opened { get; } = new();

    public static void Install(string storageFolder = null)
    {
        lock (InstallLock)
        {
            if (_ui is not null) return;
            var folder = storageFolder ?? Environment.GetEnvironmentVariable("RC600_HOST_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rc600host");
            Directory.CreateDirectory(folder);
            _ui = new UiThread();
            DispatcherProvider.SetCurrent(_ui);
            // MainThread here reports and dispatches to this host's own UI thread rather than the
            // operating system's main thread.
            typeof(MainThread).GetMethod("SetCustomImplementation", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)!
                .Invoke(null, new object[] { (Func<bool>)(() => _ui.IsCurrent), (Action<Action>)(a => _ui.Dispatch(a)) });
            Essentials.Install(folder);
        }
    }

    /// <summary>Starts the program as a platform does and returns its window.</summary>
    public static Window StartApp()
    {
        Install();
        _window = RunOnUi(() =>
        {
            var app = RC600_Editor.MauiProgram.CreateMauiApp();
            var context = new MauiContext(new HostServices(app.Services));
            HostHandler.Attach(app.Services.GetRequiredService<IApplication>(), context);
            var window = (Window)app.Services.GetRequiredService<IApplication>().CreateWindow(new ActivationState(context));
            HostHandler.Attach(window, context);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            return Task.FromResult(window);
        });
        Settle();
        return _window;
    }

    public static void RunOnUi(Func<Task> f)
    {
        // Unlike MainThread.InvokeOnMainThreadAsync, which runs the work directly when already on
        // the main thread, this throws when called on the UI thread.
        if (_ui.IsCurrent) throw new InvalidOperationException("RunOnUi waits for the UI thread; call it from another thread.");
        _ui.Invoke(f).GetAwaiter().GetResult();
    }

    public static T RunOnUi<T>(Func<Task<T>> f)
    {
        T result = default;
        RunOnUi((Func<Task>)(async () => result = await f()));
        return result;
    }

    /// <summary>Waits until the UI thread has no work left.</summary>
    private static void Settle()
    {
        // No platform call waits like this: it polls every 10 ms until the UI thread is idle for
        // five checks in a row, and gives up after about 3 seconds.
        for (int idle = 0, waited = 0; idle < 5 && waited < 3000; waited += 10)
        {
            Thread.Sleep(10);
            idle = _ui.IsBusy ? 0 : idle + 1;
        }
    }

    internal static void Print(string line) => Console.WriteLine(line);

    /// <summary>Waits for a typed answer, or takes a queued one.</summary>
    internal static Task<string> Ask(ConcurrentQueue<string> queued, string question)
    {
        if (queued.TryDequeue(out var answer)) return Task.FromResult(answer);
        Print(question);
        var pending = new Pending(question, new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously));
        if (queued == Picks) _pendingPick = pending; else _pendingAnswer = pending;
        return pending.Answer.Task;
    }

    private static void Reply(ref Pending pending, ConcurrentQueue<string> queued, string answer)
    {
        var waiting = Interlocked.Exchange(ref pending, null);
        if (waiting is null) queued.Enqueue(answer);
        else waiting.Answer.SetResult(answer);
    }

    /// <summary>Runs one typed line; returns the screen afterwards (or what the line asked for).</summary>
    public static string Execute(string line)
    {
        var parts = line.Trim().Split(' ', 2);
        var arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "show":
            case "":
                break;
            case "click":
                RunOnUi(() => { Screen.Click(arg); return Task.CompletedTask; });
                break;
            case "enter":
                RunOnUi(() => { Screen.Enter(arg); return Task.CompletedTask; });
                break;
            case "drag":
                var fromAndTo = arg.Split(" onto ", 2);
                RunOnUi(() => Screen.Drag(fromAndTo[0], fromAndTo[1]));
                break;
            case "pick":
                Reply(ref _pendingPick, Picks, arg);
                break;
            case "answer":
                Reply(ref _pendingAnswer, Answers, arg);
                break;
            case "quit":
                RunOnUi(() =>
                {
                    ((IWindow)_window).Deactivated();
                    ((IWindow)_window).Stopped();
                    ((IWindow)_window).Destroying();
                    return Task.CompletedTask;
                });
                return "bye";
            default:
                return "commands: show, click <name or text> [n], enter <name> [n] <text>, drag <name or text> [n] onto <name or text> [n], pick <path>, answer <button text>, quit";
        }
        Settle();
        return Show();
    }

    public static string Show() => RunOnUi(() => Task.FromResult(
        string.Concat(new[] { _pendingAnswer, _pendingPick }.Where(p => p != null).Select(p => "waiting: " + p.Question + "\n"))
        + Screen.Render()));

    /// <summary>Answers the program's alerts, action sheets and prompts through MAUI's keyed alert services.</summary>
    private sealed class HostServices(IServiceProvider inner) : IServiceProvider, IKeyedServiceProvider
    {
        /// <summary>
        /// Any answer other than the accept button's text (case ignored) gives false, while a real
        /// alert offers only its buttons.
        /// </summary>
        private readonly Func<Page, AlertArguments, Task<bool>> _alert = async (page, a) =>
            await Ask(Answers, $"[alert] {a.Title}: {a.Message} [{string.Join(" / ", new[] { a.Accept, a.Cancel }.Where(b => b != null))}]") is var answer
            && a.Accept != null && string.Equals(answer, a.Accept, StringComparison.OrdinalIgnoreCase);

        private readonly Func<Page, ActionSheetArguments, Task<string>> _actionSheet = (page, a) =>
            Ask(Answers, $"[action sheet] {a.Title} [{string.Join(" / ", a.Buttons.Append(a.Destruction).Append(a.Cancel).Where(b => b != null))}]");

        /// <summary>
        /// A typed answer equal to the cancel button's text returns null, as cancelling a real
        /// prompt does.
        /// </summary>
        private readonly Func<Page, PromptArguments, Task<string>> _prompt = async (page, a) =>
            await Ask(Answers, $"[prompt] {a.Title}: {a.Message} (answer <text>, or answer {a.Cancel})") is var text && text == a.Cancel ? null : text;

        public object GetService(Type serviceType) => inner.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => _alert,
            "Microsoft.Maui.Controls.DisplayActionSheet" => _actionSheet,
            "Microsoft.Maui.Controls.DisplayPrompt" => _prompt,
            _ => ((IKeyedServiceProvider)inner).GetKeyedService(serviceType, serviceKey),
        };

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} keyed {serviceKey}");
    }
}
