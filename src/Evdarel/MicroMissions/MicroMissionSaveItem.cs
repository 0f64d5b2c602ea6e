/*
 * Holds one saved micro mission record: its name, sky layer, and whether it was finished and
 * found.
 */
namespace Evdarel.MicroMissions
{
	[System.Serializable]
	public class MicroMissionSaveItem
	{
		public string MissionName;

		public int SkyLayer;

		public bool Finished;

		public bool Found;

		public MicroMissionSaveItem(string name, int layer, bool finished, bool found)
		{
			MissionName = name;
			SkyLayer = layer;
			Finished = finished;
			Found = found;
		}
	}
}
