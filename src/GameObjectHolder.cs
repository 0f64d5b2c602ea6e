/*
 * Gives access to a fixed set of scene objects, indexed by GameObjectType, through the static
 * Instance set in Start.
 */
using UnityEngine;

public class GameObjectHolder : MonoBehaviour
{

    public enum GameObjectType
    {
        DiveCineMachine,
        CrashCineMachine,
        LandingAirplaneHinge

    }

    public static GameObjectHolder Instance;

    public GameObject[] allGameObjects;

    public GameObjectType gameObjectSelection;

    void Start()
    {
        Instance = this;
    }



    public GameObject RequestGameObject(GameObjectType theParticle)
    {
        // The enum value is the array index, so the array order must match the enum. An empty slot
        // logs an error and returns null.
        if(allGameObjects[(int)theParticle] != null)
        {
            return allGameObjects[(int)theParticle];
        }
        else
        {
            Debug.LogError("GameObject Holder doesn't have reference to " + theParticle);
            return null;
        }

    }



}
