// Runs the phone stand-in on the console: one command a line on standard input, the screen after
// each, ended by an empty line. See Phone.cs for the commands.
using System;

namespace PhoneStandIn
{
	static class Program
	{
		static void Main()
		{
			var phone = new Phone();
			Console.WriteLine(phone.Start());
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				Console.WriteLine(phone.Run(line.Trim()));
		}
	}
}
