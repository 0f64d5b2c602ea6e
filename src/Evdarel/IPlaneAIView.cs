/*
 * Sky actor view for AI planes that also exposes BlackAce and RedAce GameObjects.
 */
using Evdarel.AI.Personas;
using Evdarel.Helpers;

using UnityEngine;

namespace Evdarel
{
	public interface IPlaneAIView : ISkyActorView
	{
		GameObject BlackAce { get; }
		GameObject RedAce { get; }
	}
}
