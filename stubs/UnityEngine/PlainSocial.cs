// Stand-in for Unity's Social API: only the local user's signed-in flag, set by the Google Play stand-in.
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        /// <summary>The local user; unlike Unity's, its authenticated can be set (sign-in sets it).</summary>
        public static LocalUser localUser { get; } = new LocalUser();

        public class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
        }
    }
}
