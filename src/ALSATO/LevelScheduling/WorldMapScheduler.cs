/*
 * Runs the world map's configured steps in order as one coroutine started from Start, creating the
 * step instances from the container first. Setting Abort stops the remaining steps, but only once
 * the current step finishes.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;

namespace ALSATO.LevelScheduling
{
	public class WorldMapScheduler : Singleton<WorldMapScheduler>
	{
		[SerializeField] WorldMapStepsContainer container;

		/// <summary>
		/// Checked only between steps, never while a step is running.
		/// </summary>
		public bool Abort { get; set; }

		void Start()
		{
			StartCoroutine(PlayWorldMap());
		}

		IEnumerator PlayWorldMap()
		{
			using (container.CreateStepInstances(this))
			{
				for (int i = 0; i < container.InstanceCount; ++i)
				{
					yield return container[i].Run(this);
					if (Abort)
					{
						yield break;
					}
				}
			}
		}
	}
}
