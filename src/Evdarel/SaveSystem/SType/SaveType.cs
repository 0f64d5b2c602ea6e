/*
 * Wraps one string identifier as a Unity-serializable save category. Equality compares identifiers
 * ordinally and requires identical runtime types. Implicit conversions let strings stand in for
 * instances.
 */
using System;
using UnityEngine;

namespace Evdarel.SaveSystem.SType
{
	[Serializable]
	public class SaveType
	{
		[SerializeField]
		private string _identifier;

		public SaveType(string identifier)
		{
			_identifier = identifier;
		}

		public string Identifier => _identifier;

		public override string ToString() => Identifier;

		#region Equality Members

		protected bool Equals(SaveType other)
		{
			return string.Equals(Identifier, other.Identifier);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// A subclass instance never equals a base SaveType, even when the identifiers match.
			if (obj.GetType() != GetType()) return false;
			return Equals((SaveType)obj);
		}

		public override int GetHashCode() => Identifier?.GetHashCode() ?? 0;

		#endregion

		public static implicit operator string(SaveType saveState) => saveState.Identifier;

		/// <summary>
		/// Every conversion makes a new object, and == is not overloaded. So two instances with
		/// equal identifiers compare unequal with == but equal with Equals.
		/// </summary>
		public static implicit operator SaveType(string str) => new SaveType(str);
	}
}
