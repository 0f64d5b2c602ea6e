/*
 * Holds a string key paired with an integer index, both set by the constructor.
 */
using System;
using CydaNix.UI;
using UnityEngine;

namespace CydaNix.Analytics
{
    public struct CustomDimMet {
        public string Key;
        public int Index;

        public CustomDimMet(string k, int i)
        {
            Key = k;
            Index = i;
        }
    }
}
