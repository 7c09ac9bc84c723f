namespace RC600_Editor.Views;

/// <summary>The route map's colours; the app resource "TerminalMapPalette" holds the one in use.</summary>
public class TerminalPalette
{
    public Color Background { get; set; } = Colors.Transparent;
    public Color Terminal { get; set; } = Colors.Gray;
    public Color Connected { get; set; } = Colors.LimeGreen;
    public Color Text { get; set; } = Colors.White;
}

/// <summary>
/// A route row's ports drawn as labelled terminals: one line per lane, left ports in the left half,
/// right ports in the right half; a connected port is filled.
/// </summary>
public class RouteMap : GraphicsView, IDrawable
{
    private const float LaneHeight = 20;
    private TerminalPalette _palette = new();

    public RouteMap()
    {
        Drawable = this;
        WidthRequest = 260;
        HeightRequest = LaneHeight * Enum.GetValues<PortLane>().Length;
    }

    /// <summary>The ports drawn.</summary>
    public IReadOnlyList<PortModel> Ports { get; private set; } = new List<PortModel>();

    public void ApplyPalette(TerminalPalette palette)
    {
        _palette = palette;
        Invalidate();
    }

    public void SetPorts(List<PortModel> ports)
    {
        Ports = ports;
        Invalidate();
    }

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.FillColor = _palette.Background;
        canvas.FillRectangle(dirtyRect);
        canvas.StrokeColor = _palette.Terminal;
        canvas.FontColor = _palette.Text;
        canvas.FontSize = 11;
        var half = dirtyRect.Width / 2;
        foreach (var port in Ports)
        {
            var terminal = new RectF(port.Side == PortSide.Left ? 4 : half + 4, (int)port.Lane * LaneHeight + 4, 12, 12);
            canvas.FillColor = _palette.Connected;
            if (port.Role == PortRole.Source)
            {
                if (port.Connected) canvas.FillEllipse(terminal);
                canvas.DrawEllipse(terminal);
            }
            else
            {
                if (port.Connected) canvas.FillRectangle(terminal);
                canvas.DrawRectangle(terminal);
            }
            canvas.DrawString(port.Label, terminal.Right + 4, terminal.Top, half - 24, terminal.Height, HorizontalAlignment.Left, VerticalAlignment.Center);
        }
    }
}
