/*
 * Category panel whose item list holds a single ID, drawn at random from possibleItemIDs in Awake
 * before the base setup runs; Instance keeps the most recently awakened panel.
 */
using UnityEngine;
using CydaNix.Util;

namespace Evdarel
{
	public class TradeShopCategoryPanel : ShopCategoryPanel
	{
		public string[] possibleItemIDs;
		public static TradeShopCategoryPanel Instance;

		public string itemID { get { return itemIDs [0]; } }

		string getRandomItemID()
		{
			int r = RealRandom.Next(0, possibleItemIDs.Length);
			return possibleItemIDs [r];
		}

		public override void Awake ()
		{
			Instance = this;
			itemIDs = new string[1];
			itemIDs [0] = getRandomItemID ();
			base.Awake();
		}
	}
}
