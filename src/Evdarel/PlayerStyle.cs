/*
 * Holds the current and previous player style and announces each actual change through a static
 * event shared by all instances.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    public class PlayerStyle
    {
        public PlayerStyle()
        {
            // Both start at SINGLEPLAYER_DEFAULT, so LastPlayerStyle equals the current style
            // until the first change.
            CurrentPlayerStyle = PlayerStyleEnum.SINGLEPLAYER_DEFAULT;
            LastPlayerStyle = CurrentPlayerStyle;
        }

        public static Action<PlayerStyleEnum> OnPlayerStyleChanged;

        public PlayerStyleEnum CurrentPlayerStyle { get; private set; }

        public PlayerStyleEnum LastPlayerStyle { get; private set; }

        public void SetPlayerStyle(PlayerStyleEnum newStyle)
        {
            // Setting the same style again changes nothing and raises no event.
            if (CurrentPlayerStyle == newStyle)
            {
                return;
            }

            LastPlayerStyle = CurrentPlayerStyle;
            CurrentPlayerStyle = newStyle;
            
            if (OnPlayerStyleChanged != null)
            {
                OnPlayerStyleChanged(newStyle);
            }
        }
    }
}
