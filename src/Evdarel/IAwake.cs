/*
 * Lets code call a Unity-style Awake on an object through an interface.
 */
namespace Evdarel
{
    public interface IAwake
    {
        void Awake();
    }
}
