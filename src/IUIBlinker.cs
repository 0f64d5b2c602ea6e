/// <summary>
/// UI blinker whose read-only Speed is changed through SetSpeed.
/// </summary>
public interface IUIBlinker
{
	float Speed { get; }
	void SetSpeed(float newSpeed);
}
