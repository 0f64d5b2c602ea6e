/// <summary>
/// Three difficulty levels in ascending order; Easy is zero and the enum's default.
/// </summary>
public enum Difficulty
{
    Easy,
    Medium,
    Hard
}
