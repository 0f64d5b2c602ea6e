/// <summary>
/// Read-only shot data: damage is a property, while range and speed are methods.
/// </summary>
public interface IShotInfo {
    float Damage { get; }
    float Range();
    float Speed();
}
