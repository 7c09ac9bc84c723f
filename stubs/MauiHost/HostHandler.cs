// Stands in for the platform's handlers: a window and pages with a handler count as shown, so their alerts reach the host;
// pages and layouts measure and arrange their children as a platform's views do (views without one measure nothing).
using Microsoft.Maui.Handlers;

namespace MauiHost;

internal sealed class HostHandler : ViewHandler<IView, object>
{
    private HostHandler() : base(new PropertyMapper<IView, HostHandler>()) { }

    /// <summary>
    /// The platform view is a bare object, while a MAUI handler on a device creates a native
    /// control that draws and takes input.
    /// </summary>
    protected override object CreatePlatformView() => new object();

    public override Size GetDesiredSize(double widthConstraint, double heightConstraint) =>
        VirtualView is ICrossPlatformLayout layout ? layout.CrossPlatformMeasure(widthConstraint, heightConstraint) : Size.Zero;

    /// <summary>
    /// Only lays out a layout's children from the origin; no native frame is set, since there is
    /// none.
    /// </summary>
    public override void PlatformArrange(Rect frame) => (VirtualView as ICrossPlatformLayout)?.CrossPlatformArrange(new Rect(Point.Zero, frame.Size));

    private sealed class WindowHandler : ElementHandler<IWindow, object>, IWindowHandler
    {
        public WindowHandler() : base(new PropertyMapper<IWindow, WindowHandler>()) { }

        protected override object CreatePlatformElement() => new object();
    }

    /// <summary>The application's handler: a window the program opens (Application.OpenWindow) is created and shown.</summary>
    private sealed class ApplicationHandler : ElementHandler<IApplication, object>
    {
        public ApplicationHandler() : base(new PropertyMapper<IApplication, ApplicationHandler>(),
            new CommandMapper<IApplication, ApplicationHandler> { [nameof(IApplication.OpenWindow)] = OpenWindow }) { }

        protected override object CreatePlatformElement() => new object();

        private static void OpenWindow(ApplicationHandler handler, IApplication app, object request)
        {
            var window = (Window)app.CreateWindow(new ActivationState(handler.MauiContext!, (request as OpenWindowRequest)?.State));
            Attach(window, handler.MauiContext!);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
        }
    }

    public static void Attach(IApplication app, IMauiContext context)
    {
        var handler = new ApplicationHandler();
        handler.SetMauiContext(context);
        ((Application)app).Handler = handler;
    }

    public static void Attach(Window window, IMauiContext context)
    {
        var handler = new WindowHandler();
        handler.SetMauiContext(context);
        window.Handler = handler;
        window.DescendantAdded += (_, e) => AttachViews(e.Element, context);
        AttachViews(window, context);
    }

    private static void AttachViews(Element element, IMauiContext context)
    {
        if (element is Page or ICrossPlatformLayout && element is VisualElement { Handler: null } view)
        {
            var handler = new HostHandler();
            handler.SetMauiContext(context);
            view.Handler = handler;
        }
        foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            AttachViews(child, context);
    }
}
