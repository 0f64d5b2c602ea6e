/// <summary>
/// UI canvas contract: show, hide, activate and deactivate calls, a delayed hide, and settings for
/// auto-hiding and for proceeding to a game state after a maximum time.
/// </summary>
public interface IUICanvas
{
	void Show();
	void Hide();
	void Activate();
	void Deactivate();
	void DelayedHide(float delay);
	bool IgnoreAllStates { get; set; }
	bool AutoHide { get; set; }
	float AutoHideAfter { get; set; }
	bool AutoProceedToState { get; set; }
	float AutoProceedMaxTime { get; set; }
	Evdarel.GameModel.State AutoProceedState { get; set; }
}
