/*
 * EFrameRate is a Flags enum whose members are distinct bits, with 2 skipped, so values combine
 * bitwise.
 */
using System;
namespace UnityEngine.Recorder
{
    [Flags]
    public enum EFrameRate {
        FR_CUSTOM = 1,
        FR_23 = 4,
        FR_24 = 8,
        FR_25 = 16,
        FR_29 = 32,
        FR_30 = 64,
        FR_50 = 128,
        FR_59 = 256,
        FR_60 = 512,
    }
}
