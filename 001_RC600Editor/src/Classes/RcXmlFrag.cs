/*
 * Plain container for six strings describing an XML fragment: root node name, start and end
 * fragments, start node, contents and the value used for empty strings; the parameterless
 * constructor leaves them all null.
 */
namespace RC600_Editor.Classes;

public class RcXmlFrag
{
    public RcXmlFrag()
    {
    }

    public RcXmlFrag(string rootNodeName, string startFrag, string endFrag, string startNode, string contents,
        string emptyStringValue)
    {
        RootNodeName = rootNodeName;
        StartFrag = startFrag;
        EndFrag = endFrag;
        StartNode = startNode;
        Contents = contents;
        EmptyStringValue = emptyStringValue;
    }

    public string RootNodeName { get; set; }
    public string StartNode { get; set; }
    public string StartFrag { get; set; }
    public string EndFrag { get; set; }
    public string Contents { get; set; }
    public string EmptyStringValue { get; set; }
}
