// The program's start: does what Unity's first scene would do, and no more.
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("host: the start is not joined yet");
			return 0;
		}
	}
}
