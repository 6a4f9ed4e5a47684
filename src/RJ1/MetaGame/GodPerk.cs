/*
 * Base class for god perks. Each perk loads its per-level display and effective values from
 * MetaGameSystem by god name, and keeps the player's perk level in a profile value keyed by that
 * name, starting at 0. Level reads as 0 while disabled, which lasts from loading a level numbered
 * below 2 until onClearLevel.
 */
using ALSATO;
using ELRENOR;
using ELRENOR.Core;
using static ELRENOR.PlayerData;
using UnityEngine;

namespace RJ1.MetaGame
{
  public abstract class GodPerk
  {
    public readonly string godName;

    // <the player level of the god >
    private readonly ProfileInt level;

    // <the list of the levels of the god perk in game>
    private readonly float[] perLevelEffectiveValue;

    // <the parsed list describing the parameters of a god perk for every level>
    public readonly int[] perLevelDisplayValue;
    private bool disabled;


    /// <summary>
    /// Indexed by Level, so index 0 applies at level 0 or while disabled, and the array must cover
    /// the highest level.
    /// </summary>
    public float CurrentEffectiveValue => perLevelEffectiveValue[Level];

    public int Level
    {
      get => disabled ? 0 : (int) level;

      set
      {
        // Compares the stored level, not the disabled-adjusted one; going from 2 to 3 also raises
        // godPerkLevelMax before the update event.
        if ((int) level == value) return;

        if (level == 2 && value == 3)
          GameEventSystem.Events.godPerkLevelMax.Invoke();

        level.Value = value;
        GameEventSystem.Events.godPerkUpdated.Invoke(this);
      }
    }

    protected GodPerk(string godName, MetaGameSystem system)
    {
      this.godName = godName;
      system.GetLevelValues(godName, out perLevelDisplayValue, out perLevelEffectiveValue);
      level = new ProfileInt(godName + "PerkLevel", 0);

      GameEventSystem.Events.levelLoaded.AddListener(l => disabled = l.levelNumber < 2);
      GameEventSystem.Events.onClearLevel.AddListener(() => disabled = false);
    }

    public override string ToString()
    {
      return $"{godName} {Level}";
    }

    public virtual void ShutDown()
    {
    }

    protected void SendRewardFromPosition(Vector3 position, string message)
    {
      GameEventSystem.Events.onReward.Invoke(new GenericReward
      {
        type = RewardType.Score,
        value = (int) perLevelEffectiveValue[Level],
        message = message,
        origin = position
      });
    }
  }

  [System.Serializable]
  public class GodPerkEvent : GameEvent<GodPerk>
  {
  }
}
