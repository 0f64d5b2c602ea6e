using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a Rewired player and the text field for its name.
/// </summary>
public class DisplayXboxUserName : MonoBehaviour
{

	Rewired.Player player;
	int PlayerID;

	// The UI text field which will display the username
	[SerializeField]
	private Text userNameTextField;
	
}
