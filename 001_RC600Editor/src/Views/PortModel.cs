namespace RC600_Editor.Views;

/// <summary>The row of the route map a port sits in, top to bottom.</summary>
public enum PortLane { Top, Middle, RowMain, RowSub1, RowSub2, Bottom }

/// <summary>The channel of a port: left ports stand in the map's left half, right ones in its right half.</summary>
public enum PortSide { Left, Right }

/// <summary>A source port sends (a round terminal), a destination receives (a square one).</summary>
public enum PortRole { Source, Dest }

/// <summary>One port (terminal) of a route row's map; a connected port is drawn filled.</summary>
public class PortModel
{
    public PortModel(string id, string label, PortLane lane, PortSide side, PortRole role, bool connected)
    {
        Id = id;
        Label = label;
        Lane = lane;
        Side = side;
        Role = role;
        Connected = connected;
    }

    public string Id { get; }
    public string Label { get; }
    public PortLane Lane { get; }
    public PortSide Side { get; }
    public PortRole Role { get; }
    public bool Connected { get; }
}
