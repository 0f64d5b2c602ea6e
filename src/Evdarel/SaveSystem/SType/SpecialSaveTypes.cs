namespace Evdarel.SaveSystem.SType
{
	/// <summary>
	/// Stores some predefined SaveTypes for special usage
	/// </summary>
	public static class SpecialSaveTypes
	{
		/// <summary>
		/// Contains the meta informations.
		/// </summary>
		public static readonly SaveType MetaInformation = "Metadata";

		/// <summary>
		/// Contains persistent options.
		/// </summary>
		public static readonly SaveType Options = "Options";
	}
}
