// The start: a console program that plays Unity's part (PLAN.md). It holds the scenes Unity would load and runs the frame loop.
public static class Program
{
	public static int Main(string[] args)
	{
		System.Console.WriteLine("boot scene: empty until the core compiles");
		return 0;
	}
}
