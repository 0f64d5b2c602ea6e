/*
 * Keeps one shared MaterialProvider holding the laser-sight material; a later duplicate destroys
 * only its own component in Awake and leaves the first as Instance.
 */
using Newtonsoft.Json;
using NodeCanvas.Framework;
using System;
using UnityEngine;

namespace Evdarel
{
	public class MaterialProvider : MonoBehaviour
	{
		public static MaterialProvider Instance
		{
			get;
			private set;
		}

		[SerializeField]
		public Material LaserSightMaterial;

		private void Awake()
		{
			if (Instance != null)
			{
				UnityEngine.Object.Destroy(this);
				return;
			}
			Instance = this;
		}
	}
}
