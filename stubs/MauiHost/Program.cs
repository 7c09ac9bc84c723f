// Stands in for the platform's start: opens the program's window, prints it, then plays the typed (or piped) lines.
using MauiHost;

HostPlatform.StartApp();
Console.WriteLine(HostPlatform.Show());
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        Console.WriteLine(HostPlatform.Execute(line));
    }
    catch (Exception ex)
    {
        Console.WriteLine("[error] " + (ex.InnerException ?? ex).Message);
    }
    if (line.Trim() == "quit") break;
}
