using System;
using System.Reflection;
using CydaNix.Util;
using UnityEngine;

//
// Class containing some small but useful functions to extend existing classes
//
public static class ClassExtensions
{
	//
	// Extends the Array class by Shuffle(), which uses Fisher-Yates' algorithm
	//
	// Returns nothing but instead shuffles the elements of the specified array using a random number generator
	//
	public static void Shuffle<T>(this T[] array)
	{
		for (var t = array.Length - 1; t > 0; t--)
		{
			// If Next excludes its upper bound, an item never stays in place and the result is not
			// a uniform Fisher-Yates shuffle.
			var nrand = RealRandom.Next(0, t);
			var swap = array[t];

			array[t] = array[nrand];
			array[nrand] = swap;
		}
	}

	//
	// Inverts all axes of a given Vector3
	//
	// Returns a Vector3 containing the previous leftHand Vector3's values but inverted
	//
	public static Vector3 Invert(this Vector3 leftHand)
	{
		var result = leftHand;

		result.x = -result.x;
		result.y = -result.y;
		result.z = -result.z;

		return result;
	}

	/// <summary>
	/// Copies the declared fields and writable properties of other onto comp, returning null if
	/// their exact types differ.
	/// </summary>
	public static T GetCopyOf<T>(this Component comp, T other) where T : Component
	{
		var type = comp.GetType();

		if (type != other.GetType())
			return null; // type mis-match

		// DeclaredOnly leaves out inherited members, so base class state is not copied.
		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		var pinfos = type.GetProperties(flags);

		foreach (var pinfo in pinfos)
		{
			if (pinfo.CanWrite)
			{
				try
				{
					// Properties whose getter or setter throws are skipped silently.
					pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
				}

				catch
				{
					// In case of NotImplementedException being thrown. For some reason specifying
					// that exception didn't seem to catch it, so I didn't catch anything specific.
				}
			}
		}

		var finfos = type.GetFields(flags);

		foreach (var finfo in finfos)
			finfo.SetValue(comp, finfo.GetValue(other));

		return comp as T;
	}

	public static T AddComponent<T>(this GameObject go, T toAdd) where T : Component
	{
		// Adds a new component of type T, then copies toAdd's state onto it.
		return go.AddComponent<T>().GetCopyOf(toAdd);
	}
}
