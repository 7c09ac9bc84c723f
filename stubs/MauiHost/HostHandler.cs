// Stands in for the platform's handlers: a window and pages with a handler count as shown, so their alerts reach the host.
using Microsoft.Maui.Handlers;

namespace MauiHost;

internal sealed class HostHandler : ViewHandler<IView, object>
{
    private HostHandler() : base(new PropertyMapper<IView, HostHandler>()) { }

    protected override object CreatePlatformView() => new object();

    private sealed class WindowHandler : ElementHandler<IWindow, object>, IWindowHandler
    {
        public WindowHandler() : base(new PropertyMapper<IWindow, WindowHandler>()) { }

        protected override object CreatePlatformElement() => new object();
    }

    public static void Attach(Window window, IMauiContext context)
    {
        var handler = new WindowHandler();
        handler.SetMauiContext(context);
        window.Handler = handler;
        window.DescendantAdded += (_, e) => AttachPages(e.Element, context);
        AttachPages(window, context);
    }

    private static void AttachPages(Element element, IMauiContext context)
    {
        if (element is Page page && page.Handler is null)
        {
            var handler = new HostHandler();
            handler.SetMauiContext(context);
            page.Handler = handler;
        }
        foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            AttachPages(child, context);
    }
}
