// Stand-in for Unity's input and platform enums, with Unity's values for the members the code names.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        F = 102,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        LandscapeLeft = 3,
        AutoRotation = 5,
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Indonesian = 20,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Unknown = 42,
    }
}
