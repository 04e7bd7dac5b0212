using System;
using System.Threading;

namespace ApiServer
{
	static class Program
	{
		// dotnet run --project stubs/ApiServer -- <port>: serves until Enter or Ctrl+C.
		static void Main(string[] args)
		{
			Server server = new Server(args.Length > 0 ? int.Parse(args[0]) : 8080);
			server.Start();
			Console.WriteLine("Serving " + server.BaseUrl + " (Enter or Ctrl+C stops)");
			ManualResetEventSlim done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) =>
			{
				e.Cancel = true;
				done.Set();
			};
			new Thread(() =>
			{
				if (Console.ReadLine() != null)
				{
					done.Set();
				}
			}) { IsBackground = true }.Start();
			done.Wait();
			server.Stop();
		}
	}
}
