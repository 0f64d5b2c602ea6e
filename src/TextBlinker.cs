/*
 * Copies the blinker color onto this object's Text each frame, after the base update sets alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBlinker : StandardUIBlinker {
    
    Text blinkText;

    void Awake () {

        blinkText = GetComponent<Text>();

    }
    
    public override void Update() {
        base.Update();
        blinkText.color = Col;
    }



}
