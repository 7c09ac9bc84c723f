namespace RC600_Editor.Tests;

public class StartTests
{
    [Fact]
    public void AssemblyLoads() => Assert.Equal("RC600_Editor", typeof(RC600_Editor.Classes.AppVersionInfo).Assembly.GetName().Name);
}
