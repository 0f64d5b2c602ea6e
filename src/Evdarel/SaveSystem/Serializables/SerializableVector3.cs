/*
 * Plain-float copies of Unity's Quaternion and Vector3, marked [Serializable] with public fields
 * so serializers that handle only such members can store rotations and positions. Implicit
 * conversions copy the components one by one in both directions, and SerializableTransform relies
 * on them.
 */
using System;
using UnityEngine;

namespace Evdarel.SaveSystem.Serializables
{
	[Serializable]
	public struct SerializableQuaternion
	{
		public SerializableQuaternion(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public float X;
		public float Y;
		public float Z;
		public float W;

		public override string ToString() => $"[{X}, {Y}, {Z}, {W}]";

		/// <summary>
		/// Components are copied exactly as stored, with no normalization, so a non-unit quaternion
		/// stays non-unit.
		/// </summary>
		public static implicit operator Quaternion(SerializableQuaternion value)
		{
			return new Quaternion(value.X, value.Y, value.Z, value.W);
		}

		public static implicit operator SerializableQuaternion(Quaternion value)
		{
			return new SerializableQuaternion(value.x, value.y, value.z, value.w);
		}
	}
	[Serializable]
	public struct SerializableVector3
	{
		public SerializableVector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}


		public float X;
		public float Y;
		public float Z;

		/// <summary>
		/// For (1, 2, 3) this gives "[1, 2, 3]".
		/// </summary>
		public override string ToString() => $"[{X}, {Y}, {Z}]";

		public static implicit operator Vector3(SerializableVector3 value)
		{
			return new Vector3(value.X, value.Y, value.Z);
		}

		public static implicit operator SerializableVector3(Vector3 value)
		{
			return new SerializableVector3(value.x, value.y, value.z);
		}
	}
}
