// Stand-in for the CC package: only its namespace, which BadgeGetterWB.cs imports without using anything from it.
namespace CC
{
	internal static class Namespace { }
}
