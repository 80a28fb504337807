/*
 * Entry point: connects the real OperatingSystem to ConsoleApp and runs one update.
 */
using System;

namespace Maperitive.Bootstrapper
{
	public class Program
	{
		public static void Main(string[] args)
		{
			IOperatingSystem operatingSystem = new OperatingSystem();
			ConsoleApp consoleApp = new ConsoleApp(args, operatingSystem);
			consoleApp.Start();
		}
	}
}
