// Stand-in for the Unity Recorder package's input filter, which the game's copy of the package's enums names.
namespace UnityEngine.Recorder
{
    public class InputFilter { }
}
