namespace Talmeria.Up
{
    /// <summary>
    /// Tag names the Up package sets and looks up.
    /// </summary>
    public static class Tags
    {
        public enum Tag
        {
            MainCamera,
            EffectCamera2D,
            EffectCamera3D
        }

        public static string GetTagStr(Tag tag)
        {
            return tag.ToString();
        }
    }
}
