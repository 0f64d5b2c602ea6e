// Stand-in for the data of Rewired's Input Manager asset (Rewired plug-in stand-in): action categories,
// controller elements and the default controller maps.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    static class InputManagerData
    {
        // Index = action category id. "Flying around" is the renamed Default category 0, so that the
        // callers' lookups line up: VisualButtonMapper turns action categories 1/2 into map categories
        // 2/1 (UI/Game), CheatSequence wants Cheat = 3, and the rebinding screen edits the flight
        // actions in map category 0.
        internal static readonly string[] ActionCategories = { "Flying around", "UI Navigation", "", "Cheat", "", "GameCoop" };

        internal static readonly string[] GamepadElements =
        {
            "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger",
            "A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start", "Left Stick Button",
            "Right Stick Button", "D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left", "Guide"
        };

        internal static readonly string[] MouseElements =
        {
            "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel", "Left Mouse Button", "Right Mouse Button", "Middle Mouse Button"
        };

        internal static readonly string[] KeyboardElements = Enumerable.Range('A', 26).Select(c => ((char)c).ToString())
            .Concat(Enumerable.Range(0, 10).Select(i => i.ToString()))
            .Concat(Enumerable.Range(1, 12).Select(i => "F" + i))
            .Concat(new[]
            {
                "Space", "Return", "Escape", "Tab", "Backspace", "Delete", "Insert", "Home", "End", "Page Up", "Page Down",
                "Up Arrow", "Down Arrow", "Left Arrow", "Right Arrow", "Left Shift", "Right Shift", "Left Control",
                "Right Control", "Left Alt", "Right Alt", "Minus", "Equals", "Comma", "Period", "Slash", "Semicolon"
            }).ToArray();

        // Bindings per controller type and map category: "actionId=element", a '-' before the element
        // makes it push the action's axis negative.
        internal static readonly Dictionary<(ControllerType, int), string> DefaultMaps = new Dictionary<(ControllerType, int), string>
        {
            { (ControllerType.Keyboard, 0), "32=D;32=-A;31=W;31=-S;10=Right Arrow;10=-Left Arrow;11=Up Arrow;11=-Down Arrow;14=Space;15=F;16=Q;17=E;18=Left Shift;19=R;20=C;33=P" },
            { (ControllerType.Keyboard, 2), "0=Return;1=Escape;2=E;3=Q;6=Page Up;6=-Page Down;21=C;22=R;23=X;24=Z;29=Right Arrow;29=-Left Arrow;30=Up Arrow;30=-Down Arrow;34=Space" },
            { (ControllerType.Keyboard, 5), "55=D;55=-A;56=W;56=-S;57=E;58=Return;59=Escape;60=P" },
            { (ControllerType.Mouse, 0), "14=Left Mouse Button;15=Right Mouse Button" },
            { (ControllerType.Mouse, 2), "6=Mouse Wheel;51=Mouse Horizontal;52=Mouse Vertical" },
            { (ControllerType.Joystick, 0), "32=Left Stick X;31=Left Stick Y;10=Right Stick X;11=Right Stick Y;14=Right Trigger;15=Left Trigger;16=Y;17=X;18=Right Shoulder;19=B;20=Left Shoulder;33=Start" },
            { (ControllerType.Joystick, 2), "0=A;1=B;2=Right Shoulder;3=Left Shoulder;6=Right Stick Y;21=X;22=Y;23=Right Trigger;24=Left Trigger;29=Left Stick X;29=D-Pad Right;29=-D-Pad Left;30=Left Stick Y;30=D-Pad Up;30=-D-Pad Down;34=Start" },
            { (ControllerType.Joystick, 3), "35=D-Pad Up;36=D-Pad Right;37=D-Pad Down;38=D-Pad Left;39=A;40=X;41=Y;42=B;43=Left Shoulder;44=Right Shoulder;45=Left Trigger;46=Right Trigger;47=Back;48=Start;49=Left Stick Button;50=Right Stick Button;53=Left Stick X;54=Right Stick X" },
            { (ControllerType.Joystick, 5), "55=Left Stick X;56=Left Stick Y;57=X;58=A;59=B;60=Start" },
        };

        // The co-op's players 1 to 3 share the keyboard, each with a co-op map on keys of its own.
        internal static readonly string[] CoopKeyboardMaps =
        {
            "55=Right Arrow;55=-Left Arrow;56=Up Arrow;56=-Down Arrow;57=Right Shift;58=Right Control;59=Backspace;60=Delete",
            "55=L;55=-J;56=I;56=-K;57=O;58=U;59=Y;60=H",
            "55=6;55=-4;56=8;56=-5;57=9;58=7;59=0;60=Minus",
        };
    }
}
