// Stand-in for the Unity engine's UnityEngine.Networking namespace (not the real engine): the game imports it but calls nothing from it.
namespace UnityEngine.Networking
{
}
