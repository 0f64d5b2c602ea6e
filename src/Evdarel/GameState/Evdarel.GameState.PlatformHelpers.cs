/*
 * Reports the current platform as a constant: always standalone.
 */
using UnityEngine;

namespace Evdarel.GameState
{
	public static class PlatformHelpers
	{
		public static PlatformName CurrentPlatform => PlatformName.Standalone;
	}
}
