// Stand-in for Unity (the game engine): the UI canvas that screen texts such as TextMeshProUGUI are drawn on.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>UI texts show only under a canvas; one in ScreenSpaceOverlay draws them over the screen.</summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
    }
}
