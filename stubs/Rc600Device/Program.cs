// Stands in for the looper's drive on the command line: dotnet run --project stubs/Rc600Device -- <folder> [RC-600|RC-505MK2]
if (args.Length == 0)
{
    Console.Error.WriteLine("usage: Rc600Device <folder> [RC-600|RC-505MK2]");
    return 1;
}
Console.WriteLine(Rc600Device.Rc600Folder.Create(args[0], args.Length > 1 ? args[1] : "RC-600"));
return 0;
