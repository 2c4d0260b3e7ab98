// Stand-in for the Unity UI module: the scripts only import the namespace, so it holds one marker type.
namespace UnityEngine.UI;

public static class UIModuleStandIn { }
