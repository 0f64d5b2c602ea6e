/*
 * IDialogueActor is the speaker contract for dialogue trees. It provides a name, a portrait as a
 * Texture2D or Sprite, a color, a position and a transform.
 */
using UnityEngine;


namespace NodeCanvas.DialogueTrees
{

    public interface IDialogueActor{
        string name {get;}
        Texture2D portrait {get;}
        Sprite portraitSprite {get;}
        Color dialogueColor {get;}
        Vector3 dialoguePosition {get;}
        Transform transform {get;}
    }
}
