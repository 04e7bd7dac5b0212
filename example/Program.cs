using System;
using System.IO;

/// <summary>
/// dotnet run --project example [commands-file]: starts the app and reads commands from the file,
/// a pipe or the keyboard until quit.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		using (Host host = new Host())
		{
			host.Start();
			TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			bool bolEcho = args.Length > 0 || Console.IsInputRedirected;
			string strLine;
			while ((strLine = input.ReadLine()) != null && strLine.Trim() != "quit")
			{
				if (strLine.Trim().Length == 0 || strLine.StartsWith("#"))
				{
					continue;
				}
				if (bolEcho)
				{
					Console.WriteLine("> " + strLine);
				}
				host.Run(strLine);
			}
		}
	}
}
