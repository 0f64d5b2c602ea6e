using System;
using System.Collections.Generic;
using UnityEngine;

public class InputImages : MonoBehaviour
{
     public List<ControlerSource> InputImageRelations;

    /// <summary>
    /// Gets the icon for the specific key and controller.. if there is no specific controller found fallback to keyboard.. this is handled inside the found controller source.
    /// </summary>
    /// <param name="stringkey"></param>
    /// <param name="controller"></param>
    /// <returns></returns>
    public Sprite GetIcon(string stringkey, string controller = "None")
    {
        // Falls back to the first controller entry when the name is not found, so the list must
        // not be empty.
        ControlerSource cs = InputImageRelations.Find(c => c.ControllerName == controller);

        if (cs == null)
            cs = InputImageRelations[0];

        // A missing button yields a default struct whose image is null, which falls back to the
        // first entry's icon.
        var img = cs.InputImageRelations.Find(n => n.ButtonName == stringkey).image;
        return img == null ? cs.InputImageRelations[0].image : img;
    }
}

[Serializable]
public class ControlerSource
{
    [Serializable]
    public struct NamedImage
    {
        public string ButtonName;
        public Sprite image;
    }
    public string ControllerName;
    public List<NamedImage> InputImageRelations;
}
