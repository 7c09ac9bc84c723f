using System.Reflection;
using System.Xml.Linq;
using RC600_Editor.Classes;

namespace RC600_Editor.Tests;

// The RC-505MK2's device data, which CommonObjectService reads as embedded resources; the jobs' tests
// connect an RC-600, whose files (and EDITOR.RCE, ValueDefinitions.xml) they read themselves.
public class DataFileTests
{
    static string Read(string name)
    {
        var assembly = typeof(RcValueDef).Assembly;
        var read = assembly.GetType("RC600_Editor.Classes.AssemblyExtensions")!.GetMethod("ReadResourceAsync")!;
        return ((Task<string>)read.Invoke(null, [assembly, name])!).Result;
    }

    [Theory]
    [InlineData("505NodeValueDefinitions.RC0"), InlineData("505SystemNodeValueDefinitions.RC0")]
    [InlineData("505MEMORY.RC0"), InlineData("505SYSTEM.RC0")]
    public void EachResourceIsEmbeddedOnceAndParses(string name)
    {
        var text = Read(name);
        // The factory files parse the way GetFactoryDefaultValue reads them: without the declaration, in one root.
        if (text.StartsWith("<?xml")) text = text[(text.IndexOf("?>", StringComparison.Ordinal) + 2)..];
        XElement.Parse("<root>" + text + "</root>");
    }
}
