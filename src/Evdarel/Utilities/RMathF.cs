/*
 * Extension that returns a new array scaled to sum 1, with one entry set to a value clamped to
 * 0..1 and the change shared among the other entries in proportion to their size, so the total
 * stays 1; null or empty input comes back unchanged.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Utilities {
    public static class RMathf {
        [Pure]
        public static float[] SetValueAndNormalize(this float[] arr, int index, float value) {
            if (arr == null || arr.Length <= 0) {
                return arr;
            }
            if (index < 0 || index >= arr.Length) {
                throw new IndexOutOfRangeException();
            }

            var arrSum = arr.Sum();
            // A zero or NaN sum cannot be divided by, so entries are repaired first: NaN becomes 1
            // and zero or negative becomes 0.01, e.g. [0, 0] normalizes to [0.5, 0.5].
            if (float.IsNaN(arrSum) || Math.Abs(arrSum) < Mathf.Epsilon) {
                for (int i = 0; i < arr.Length; i++) {
                    arr[i] = !float.IsNaN(arr[i]) ? arr[i] <= 0f ? 0.01f : arr[i] : 1f;
                }
                arrSum = arr.Sum();
            }

            
            var newArray = arr.Select(a => a / arrSum).ToArray();
            if (newArray.Length <= 1) {
                newArray[0] = 1f;
                return newArray;
            }

            var Current = newArray[index];
            value = Mathf.Clamp(value, 0f, 1f);

            if (Math.Abs(Current - value) > Mathf.Epsilon) {
                float diff = Current - value;
                newArray[index] = value;

                // E.g. [1, 1, 2], index 0, value 0.5: normalized [0.25, 0.25, 0.5], diff -0.25,
                // rest sum 0.75, so the others take a third and two thirds of diff, giving [0.5,
                // 0.1667, 0.3333]; a zero rest sum splits diff evenly.
                float restSum = newArray.Where((t, i) => i != index).Sum();
 
                for (int i = 0, size = newArray.Length; i < size; i++) {
                    if (i == index) {
                        continue;
                    }

                    var arrayValue = newArray[i];
                    float t = Math.Abs(restSum) >= Mathf.Epsilon ? arrayValue / restSum : (1f / (newArray.Length - 1));
                    arrayValue += diff * t;
                    newArray[i] = arrayValue;
                }
            }

            return newArray;
        }
    }
}
