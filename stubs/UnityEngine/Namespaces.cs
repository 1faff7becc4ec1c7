// Stand-in for the Unity engine: namespaces that the game's scripts import but use nothing from.
namespace UnityEngine.SocialPlatforms { internal static class Imported { } }
namespace UnityEngine.UI { internal static class Imported { } }
