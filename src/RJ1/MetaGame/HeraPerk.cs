/*
 * Scales service animation timing by the perk's effective value, used as a duration factor. On
 * levelReady every station's services are replaced by same-named clones with scaled customer
 * animations (and hero animations for hero services), and each station animator runs at 1/factor.
 * Each asked service's timing is also scaled in place when onServiceAsked fires.
 */
using ALSATO;
using ELRENOR;
using UnityEngine;

namespace RJ1.MetaGame
{
  internal class HeraPerk : GodPerk
  {
    public HeraPerk(MetaGameSystem system) : base("Hera", system)
    {
      var events = GameEventSystem.Events;
      events.levelReady.AddListener(OnLevelReady);
      events.onServiceAsked.AddListener(OnServiceAsked);
    }

    private void OnLevelReady(Level _)
    {
      var count = Station.GetStationsCount();
      for (var i = 0; i < count; i++)
        ConfigureStation(Station.GetStation(i));
    }

    private void ChangePropTiming(ref AnimationPropsSettings settings, float durationFactor)
    {
      settings.propReleaseTime = (int) (settings.propReleaseTime * durationFactor);
      settings.propShowTime = (int) (settings.propShowTime * durationFactor);
    }

    private void ChangeAnimTiming(ref TimedAnimation animation, float durationFactor)
    {
      // Durations are multiplied and truncated while playback speed is divided by the factor: with
      // 0.8, a duration of 1000 becomes 800 and speed 1 becomes 1.25. Prop release and show times
      // scale the same way.
      animation.duration = (int) (animation.duration * durationFactor);
      animation.speed /= durationFactor;
      var i = animation.propsSettings.Length;
      while (--i >= 0)
        ChangePropTiming(ref animation.propsSettings[i], durationFactor);
    }

    private void OnServiceAsked(Service serviceAsked)
    {
      var durationFactor = CurrentEffectiveValue;

      ChangeAnimTiming(ref serviceAsked.customerWorkAnimation, durationFactor);
      if (serviceAsked is HeroService heroService)
        ChangeAnimTiming(ref heroService.heroTimedAnimation, durationFactor);
    }

    private void ConfigureStation(Station station)
    {
      station.InstantiateStationParameters();
      var durationFactor = CurrentEffectiveValue;

      var i = station.parameters.services.Length;
      while (--i >= 0)
      {
        var service = station.parameters.services[i];
        // Empty service slots are left as they are.
        if (service)
        {
          var newService = Object.Instantiate(service);
          newService.name = service.name;
          ChangeAnimTiming(ref newService.customerWorkAnimation, durationFactor);
          if (newService is HeroService heroService)
            ChangeAnimTiming(ref heroService.heroTimedAnimation, durationFactor);
          station.parameters.services[i] = newService;
        }

        var stationController = station.GetComponent<StationController>();
        if (stationController) stationController.animator.speed = 1 / durationFactor;
      }
    }
  }
}
