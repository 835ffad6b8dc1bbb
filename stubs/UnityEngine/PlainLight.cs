// Stand-in for Unity's lighting settings: Light, RenderSettings and QualitySettings keep their values.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
    }

    /// <summary>A light component that keeps its settings.</summary>
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public LightShadows shadows = LightShadows.None;
        public float shadowStrength = 1f;
    }

    /// <summary>The scene's ambient, fog and sky settings.</summary>
    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Material skybox = new Material(Shader.Find("Skybox/6 Sided")) { name = "Default-Skybox" };
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }
}
