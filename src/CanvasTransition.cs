/*
 * Serializable settings record for one canvas transition: duration, easing curve, transition kind,
 * and start and end positions taken from a 3×3 grid of screen anchors. It holds data only.
 */
using System;
using UnityEngine;

[Serializable]
public class CanvasTransition
{
    public enum MoveDirectionEnum
    {
        TOP_LEFT,
        TOP_CENTER,
        TOP_RIGHT,
        MIDDLE_LEFT,
        CENTER,
        MIDDLE_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_CENTER,
        BOTTOM_RIGHT
    }

    public enum TransitionTypeEnum
    {
        NONE,
        FADE,
        SLIDE,
        SLIDE_SCALE
    }

    public float Duration;
    public AnimationCurve Easing;
    public TransitionTypeEnum TransitionType;
    public MoveDirectionEnum MoveFrom;
    public MoveDirectionEnum MoveTo;
}
