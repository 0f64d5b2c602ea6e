/// <summary>
/// Player styles: SINGLEPLAYER_DEFAULT, which is zero and the default, plus zeppelin and arcade
/// coop.
/// </summary>
public enum PlayerStyleEnum
{
    SINGLEPLAYER_DEFAULT,
    ZEPPELIN_COOP,
    ARCADE_COOP
}
