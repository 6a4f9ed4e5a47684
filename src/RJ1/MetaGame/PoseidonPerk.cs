/*
 * At levelReady with perk level 1 or more, every station in the scene gets extra customer
 * mood-drop duration and extra quick-service time on each of its services.
 */
using ALSATO;
using ELRENOR;
using UnityEngine;

namespace RJ1.MetaGame
{
  internal class PoseidonPerk : GodPerk
  {
    public PoseidonPerk(MetaGameSystem system) : base("Poseidon", system)
    {
      GameEventSystem.Events.levelReady.AddListener(OnLevelReady);
    }

    private void OnLevelReady(Level level)
    {
      if (Level < 1) return;

      var stations = Object.FindObjectsOfType<Station>();
      // The bonus is the effective value times 1000, truncated, so 1.5 gives 1500. Services are
      // cloned under their own names before the bonus is added, which leaves the original assets
      // unchanged.
      var bonus = (int) (CurrentEffectiveValue * 1000);
      for (var i = stations.Length - 1; i >= 0; i--)
        UpgradeStation(stations[i], bonus);
    }

    private void UpgradeStation(Station station, int bonus)
    {
      station.InstantiateStationParameters();
      var stationUpgrade = station.parameters;
      stationUpgrade.customerMoodDroppingDuration += bonus;
      for (var index = 0; index < stationUpgrade.services.Length; index++)
      {
        var service = stationUpgrade.services[index];
        if (!service) continue;
        stationUpgrade.services[index] = Object.Instantiate(service);
        stationUpgrade.services[index].name = service.name;
        stationUpgrade.services[index].quickServiceTime += bonus;
      }
    }
  }
}
