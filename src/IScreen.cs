/*
 * Menu screen with OnEnter and OnExit hooks, and a Process call that receives the MenuStack.
 */
using UnityEngine.Events;

public interface IScreen
{
    void Process(MenuStack stack);
    void OnEnter();
    void OnExit();
}
