namespace RC600_Editor.Classes;

/// <summary>
/// A value in the memory manager's basket: which node it stands for (root|parent|name|display
/// name, as RcValue.Key) and the value it was taken from.
/// </summary>
public class RcBasketValue
{
    public RcBasketValue() { }

    public RcBasketValue(RcValue rcValue)
    {
        RcValue = rcValue;
        Key = rcValue.Key;
        Name = rcValue.Name;
        ParentNodeName = rcValue.ParentNodeName;
        RootNodeName = rcValue.RootNodeName;
        ValueDefName = rcValue.ValueDef.Name;
    }

    public string Key { get; set; }
    public string Name { get; set; }
    public string ParentNodeName { get; set; }
    public string RootNodeName { get; set; }
    public string ValueDefName { get; set; }
    public RcValue RcValue { get; set; }
}
