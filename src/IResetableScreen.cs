/// <summary>
/// Screen that offers a ResetScreen call.
/// </summary>
public interface IResetableScreen {
    void ResetScreen();

}
