// Stand-in for Full Inspector: only its namespace, which PigPen.cs and MorphGlove.cs import without using anything from it.
namespace FullInspector
{
	internal static class Namespace { }
}
