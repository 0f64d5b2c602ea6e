/*
 * Sensor contract: Init prepares it, UpdateSensor refreshes it, and Updateable tells callers
 * whether it takes updates.
 */
namespace ActionAI.Sensors
{
    public interface IAISensor
    {
        bool Updateable { get; }
        void Init();
        void UpdateSensor();
    }
}
