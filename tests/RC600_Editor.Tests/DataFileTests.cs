using System.Reflection;
using System.Xml.Linq;
using RC600_Editor.Classes;

namespace RC600_Editor.Tests;

// The device data CommonObjectService reads as embedded resources. Until RcFile and CommonObjectService
// compile, these check the files through the loader and value definition that do.
public class DataFileTests
{
    static string Read(string name)
    {
        var assembly = typeof(RcValueDef).Assembly;
        var read = assembly.GetType("RC600_Editor.Classes.AssemblyExtensions")!.GetMethod("ReadResourceAsync")!;
        return ((Task<string>)read.Invoke(null, [assembly, name])!).Result;
    }

    [Theory]
    [InlineData("600NodeValueDefinitions.RC0"), InlineData("505NodeValueDefinitions.RC0")]
    [InlineData("600SystemNodeValueDefinitions.RC0"), InlineData("505SystemNodeValueDefinitions.RC0")]
    [InlineData("600MEMORY.RC0"), InlineData("505MEMORY.RC0"), InlineData("600SYSTEM.RC0"), InlineData("505SYSTEM.RC0")]
    [InlineData("EDITOR.RCE")]
    public void EachResourceIsEmbeddedOnceAndParses(string name)
    {
        var text = Read(name);
        // The factory files parse the way GetFactoryDefaultValue reads them: without the declaration, in one root.
        if (text.StartsWith("<?xml")) text = text[(text.IndexOf("?>", StringComparison.Ordinal) + 2)..];
        XElement.Parse("<root>" + text + "</root>");
    }

    [Fact]
    public void ValueDefinitionsBuildWithUniqueNames()
    {
        // CommonObjectService.RcValueDefs drops every definition when one name repeats.
        var defs = XElement.Parse(Read("ValueDefinitions.xml")).Elements().Select(e => new RcValueDef(e)).ToList();
        Assert.All(defs, d => Assert.Null(d.LastException));
        Assert.Equal(defs.Count, defs.Select(d => d.Name).Distinct().Count());
    }
}
