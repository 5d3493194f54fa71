// Stand-in for UnityEngine.Networking (UNet): the game only imports the namespace.
namespace UnityEngine.Networking
{
	internal static class Placeholder { }
}
