/*
 * Shows its child objects in the workshop, main menu, dive and crash-home states, and hides them
 * during a level. The switch happens one child per frame through a coroutine. States not listed
 * leave the children as they are.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Evdarel;

public class AmbientObjects : MonoBehaviour
{
    bool isEnabled = true;

    void Awake()
    {
        GameModel.AddOnGameStateChanged(OnGameStateChanged);
    }
    void OnDestroy()
    {
        GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
    }

    public void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
    {
        switch (e.Value)
        {
            case GameModel.State.WORKSHOP:
            case GameModel.State.MAIN_MENU:
            case GameModel.State.DIVE:
            case GameModel.State.CRASH_HOME:
                enableAll();
                break;
            case GameModel.State.LEVEL:
                disableAll();
                break;
        }
    }

    void disableAll()
    {
        // The flag is changed as soon as the coroutine starts, so repeated calls for the same
        // state never start a second routine.
        if (isEnabled==false) return;
        
        StartCoroutine(disableRoutine());
        isEnabled = false;
    }
    void enableAll()
    {
        if (isEnabled == true)
            return;

        StartCoroutine(enableRoutine());
        isEnabled = true;
    }

    System.Collections.IEnumerator disableRoutine()
    {
        // Yielding after each child spreads the activation cost over several frames, one child per
        // frame.
        for (var i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
            yield return null;
        }
    }
    System.Collections.IEnumerator enableRoutine()
    {
        for (var i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
            yield return null;
        }
    }


}
