/*
 * An asset that stores world map step types by assembly-qualified name and instantiates each
 * through its public parameterless constructor when the scheduler asks for them. The resulting
 * list is kept until the next creation, and the indexer and InstanceCount read it, returning null
 * and 0 before any creation.
 */
using ELRENOR.Core;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace ALSATO.LevelScheduling
{
	public class WorldMapStepsContainer : ScriptableObject
	{
		public static readonly Type[] DefaultSteps =  {
			typeof(LevelSuccessAnimationWorldMapStep),
		};

		[Serializable]
		public class StepDescription
		{
			[SerializeField, HideInInspector] string fullClassName;

			Type cachedType;

			public Type Type
			{
				// The type is resolved lazily and cached. An unknown name yields null without
				// throwing, and a null result is retried on later reads because the cache stays
				// empty.
				get => cachedType ?? (!string.IsNullOrEmpty(fullClassName) ? cachedType = Type.GetType(fullClassName, false) : null);
				// Assigning null clears both the stored name and the cache.
				set => fullClassName = (cachedType = value) == null ? null : cachedType.AssemblyQualifiedName;
			}
		}

		[SerializeField] List<StepDescription> levelsSteps;
		StepInstances instances;

		public int InstanceCount => instances != null ? instances.Count : 0;

		public WorldMapStep this[int index] => instances != null ? instances[index] : null;

		/// <summary>
		/// Each call replaces the previous instances. The returned disposable's Dispose does
		/// nothing, so the instances stay reachable through the container.
		/// </summary>
		public IDisposable CreateStepInstances(WorldMapScheduler scheduler) => instances = new StepInstances(scheduler, levelsSteps);

		public void SetElements(Type[] types)
		{
			levelsSteps = new List<StepDescription>(types.Length);
			foreach (var t in types)
			{
				levelsSteps.Add(new StepDescription { Type = t });
			}
		}

		class StepInstances : List<WorldMapStep>, IDisposable
		{
			public StepInstances(WorldMapScheduler scheduler, List<StepDescription> descriptions)
			{
				foreach (var desc in descriptions)
				{
					Add(GetStepInstance(desc));
				}
			}

			static WorldMapStep GetStepInstance(StepDescription desc)
			{
				// Only a public parameterless constructor is found here; a type without one
				// throws.
				var constructor = desc.Type.GetConstructor(Type.EmptyTypes);
				if (constructor == null)
				{
					throw new Exception("Can't find any constructor for " + desc.Type.FullName);
				}
				var stepObject = constructor?.Invoke(CollectionsExtensions.EmptyObjects);
				if (stepObject == null)
				{
					throw new Exception("Problem while calling " + desc.Type.FullName + " 's constructor");
				}
				var worldMapStep = stepObject as WorldMapStep;
				// A type that does not derive from WorldMapStep throws instead of being added.
				if (worldMapStep == null)
				{
					throw new Exception(desc.Type.FullName + " isn't a ILevelStep");
				}
				return worldMapStep;
			}

			public void Dispose()
			{
			}
		}
	}
}
