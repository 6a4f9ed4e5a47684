/*
 * Base for world map steps, each of which supplies a coroutine that the world map scheduler runs
 * in sequence.
 */
using System.Collections;

namespace ALSATO.LevelScheduling
{
	public abstract class WorldMapStep
	{
		public abstract IEnumerator Run(WorldMapScheduler scheduler);
	}
}
