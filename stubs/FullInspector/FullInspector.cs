// Stand-in for Full Inspector: only its namespace, which PigPenWB.cs and PipeTreePistonWB.cs import without using anything from it.
namespace FullInspector
{
	internal static class Namespace { }
}
