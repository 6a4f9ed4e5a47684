/*
 * The steps of a level: the default step lists of the two kinds of level, and the step instances of the level being
 * played, built by reflection from the level's step types. Creating them allocates the steps with resources;
 * disposing the container releases them.
 */
using System;
using System.Collections.Generic;

namespace ALSATO.LevelScheduling
{
    public class LevelStepsContainer : IDisposable
    {
        public static readonly Type[] DefaultStepsForLevelWithCustomers =
        {
            typeof(ShowAdIntroLevelStep),
            typeof(CloseLoadingScreenLevelStep),
            typeof(ShowShopLevelStep),
            typeof(StartShiftLevelStep),
            typeof(ServeCustomersLevelStep),
            typeof(HideCreateCustomerButtonLevelStep),
            typeof(WaitForAllCustomersExitLevelStep),
            typeof(ShowAdOutroLevelStep),
            typeof(WaitForEver),
        };

        public static readonly Type[] DefaultStepsForLevelWithoutCustomers =
        {
            typeof(ShowAdIntroLevelStep),
            typeof(PlayInterrogationLevelStep),
            typeof(WaitForEver),
        };

        readonly List<LevelStep> instances = new List<LevelStep>();

        public int InstanceCount => instances.Count;

        public LevelStep this[int index] => instances[index];

        public static LevelStepsContainer CreateStepInstances(LevelScheduler scheduler, Level level)
        {
            var container = new LevelStepsContainer();
            foreach (Type type in level.GetDefaultLevelSteps() ?? Type.EmptyTypes)
            {
                if (!(Activator.CreateInstance(type) is LevelStep step))
                {
                    throw new Exception(type.FullName + " isn't a LevelStep");
                }
                container.instances.Add(step);
            }
            foreach (LevelStep step in container.instances)
            {
                (step as LevelStepWithResources)?.Allocate(scheduler, level);
            }
            return container;
        }

        public void Dispose()
        {
            foreach (LevelStep step in instances)
            {
                (step as LevelStepWithResources)?.Dispose();
            }
        }
    }
}
