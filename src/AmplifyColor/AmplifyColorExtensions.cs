/*
 * Color grading options: mobile or standard quality, and tonemapping that is disabled,
 * photographic, filmic Hable or filmic ACES.
 */
using UnityEngine;
using Cinemachine;

namespace AmplifyColor
{
    public enum Quality
    {
        Mobile,
        Standard
    }

    public enum Tonemapping
    {
        Disabled,
        Photographic,
        FilmicHable,
        FilmicACES
    }
}
