/*
 * Picks an Image sprite from a list of state-to-icon entries each time the object is enabled. The
 * state checked is the current, last or pre-pause game state, chosen by StateCheckType; the first
 * entry with a matching state supplies the icon, and with no match the Image keeps its existing
 * sprite.
 */
using System;
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class StateSensitiveIconData
{
	public GameModel.State State;
	public Sprite Icon;
}

public class StateSensitiveIcon : MonoBehaviour
{
	public enum StateCheckTypeEnum
	{
		CURRENT_STATE,
		LAST_STATE,
		STATE_BEFORE_PAUSE
	}

	//---------------------------------------------------------------
	//							Variables
	//---------------------------------------------------------------
	#region Variables

	[Header("Configuration")]
	public List<StateSensitiveIconData> Icons;
	public StateCheckTypeEnum StateCheckType;

	private Image myIMG;

	#endregion

	//---------------------------------------------------------------
	//							Methods	
	//---------------------------------------------------------------
	#region Methods

	private void OnEnable()
	{
		myIMG = GetComponent<Image>();
		// The Image is fetched before getIcon because the no-match case returns its current
		// sprite.
		myIMG.sprite = getIcon();
	}

	private Sprite getIcon()
	{
		// NONE remains only if StateCheckType holds a value outside the three cases, and then only
		// an entry for NONE can match.
		GameModel.State state = GameModel.State.NONE;

		switch (StateCheckType)
		{
			case StateCheckTypeEnum.CURRENT_STATE:
				state = GameView.Instance.CurrentState;
				break;

			case StateCheckTypeEnum.LAST_STATE:
				state = GameView.Instance.LastState;
				break;

			case StateCheckTypeEnum.STATE_BEFORE_PAUSE:
				state = GameView.Instance.StateBeforePause;
				break;
		}

		StateSensitiveIconData data = Icons.Find(ic => ic.State == state);

		return data != null ? data.Icon : myIMG.sprite;
	}

	#endregion
}
