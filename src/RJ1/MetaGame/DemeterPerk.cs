/*
 * Gives some customers of a level an extra, randomly chosen quick-service order and rewards them
 * for finishing it. On levelReady the perk picks one customer order time per extra customer.
 * onSetCustomerParameters then appends the order to each customer whose time was picked. The
 * expiry and finished-work events recognise that order by its cloned service, and onClearLevel
 * checks the count before resetting the shared lists.
 */
using System.Collections.Generic;
using ALSATO;
using ALSATO.LevelScheduling;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using CustomerParameters = ALSATO.CustomerParameters;

namespace RJ1.MetaGame
{
  internal class DemeterPerk : GodPerk
  {
    // <service>
    private readonly HashSet<Service> possibleServices = new HashSet<Service>();

    // <the time of when to add a new order>
    private readonly List<float> selectedTimes = new List<float>();

    // <the services created for every customer>
    private readonly List<Service> extraServices = new List<Service>(3);

    private List<Service> getOneOf = new List<Service>(10);

    public DemeterPerk(MetaGameSystem system) : base("Demeter", system)
    {
      var events = GameEventSystem.Events;
      events.levelReady.AddListener(OnLevelReady);
      events.onSetCustomerParameters.AddListener(OnSetCustomerParameters);
      events.onClearLevel.AddListener(OnClearLevel);
      events.quickServiceExpired.AddListener(OnQuickServiceExpired);
      events.customerFinishedWork.AddListener(OnCustomerFinishedWork);
    }

    private void OnClearLevel()
    {
      var numberOfGuys = (int) CurrentEffectiveValue;
      // Each picked time should have produced exactly one cloned service, so a mismatch means
      // picks and customers did not pair up one to one.
      if (extraServices.Count != numberOfGuys) Debug.LogError("Incorrect number of guys");

      Reset();
    }

    private void OnSetCustomerParameters(Customer customer)
    {
      var time = customer.Parameters.GetTime();
      // Times are compared exactly, and removing one occurrence lets each pick serve a single
      // customer.
      if (selectedTimes.Contains(time))
      {
        AddRandomOrderTo(customer);
        selectedTimes.Remove(time);
      }
    }

    private void OnLevelReady(Level level)
    {
      Reset();

      if (Service.forbidQuickService) return;

      var perkLevel = Level;
      if (perkLevel < 1) return;

      var cl = level as CustomerLevel;
      if (!cl) return;

      var cols = cl.CustomerOrderList;
      var possibleCols = new List<int>(cols.Count);

      for (var j = 0; j < cols.Count; j++)
      {
        var service = cols[j].orderList[0].service;
        // Only the first order of each entry counts. Entries whose service is missing, automatic
        // or derived from SelfTreatment are excluded, and the remaining services also form the
        // candidate pool for AddRandomOrderTo.
        if (service is null
            || service.IsAutomatic
            || service.GetType().DerivesFrom(typeof(SelfTreatment))) continue;

        possibleCols.Add(j);
        possibleServices.Add(service);
      }

      if (possibleCols.Count == 0) return;

      var sliceStart = 0;
      // Eligible entries are split into slices of count/perkLevel, and each pick draws from the
      // next slice, wrapping by modulo: with 6 entries, level 2 and 3 picks, the ranges are [0,3),
      // [3,6), then [6,9), which wraps to [0,3).
      var sliceWidth = possibleCols.Count / perkLevel;

      var numberOfGuys = (int) CurrentEffectiveValue;
      for (var i = 0; i < numberOfGuys; i++)
      {
        var indexInPossibleCols = Random.Range(sliceStart, sliceStart + sliceWidth) % possibleCols.Count;
        sliceStart += sliceWidth;

        var selectedCol = possibleCols[indexInPossibleCols];
        selectedTimes.Add(cols[selectedCol].GetTime());
      }
    }

    private void Reset()
    {
      extraServices.Clear();
      possibleServices.Clear();
      selectedTimes.Clear();
    }

    private void AddRandomOrderTo(Customer customer)
    {
      var toEdit = customer.Parameters;
      var orders = toEdit.orderList;
      var station = orders[0].station;
      var service = orders[0].service;

      getOneOf.Clear();
      for (var index = 0; index < station.services.Length; index++)
      {
        var serv = station.services[index];
        // Candidates are the station's other services that some eligible customer asks for first;
        // if there are none, the customer's own service is reused and an error is logged.
        if (serv != service && possibleServices.Contains(serv)) getOneOf.Add(serv);
      }

      if (getOneOf.Count == 0)
      {
        getOneOf.Add(service);
        Debug.LogError("Only one service is currently available at station " + station.name + "... ");
      }

      var newOrder = new CustomerParameters.Order(station, getOneOf.GetElementAtRandomIndex());
      // Cloning keeps the quick-service flag and time on this order only; the clone keeps the
      // original name and is recorded so later events can match it by reference.
      var extraService = Object.Instantiate(newOrder.service);
      extraService.name = newOrder.service.name;
      extraService.specialQuickService = true;
      newOrder.service = extraService;
      extraServices.Add(newOrder.service);
      newOrder.service.quickServiceTime = MetaGameSystem.Instance.DemeterQuickServiceTime;
      orders.Add(newOrder);
      Debug.Log($"Added {newOrder} to customer {toEdit.GetTime()}");
    }

    /// <summary>
    /// Runs the action once per recorded clone equal to the current service, so only customers
    /// working on an extra order are affected.
    /// </summary>
    private void IfMyCustomerDo(Customer customer, System.Action<Customer> action)
    {
      var service = customer.currentOrder.service;
      foreach (var extraService in extraServices)
        if (extraService == service)
          action(customer);
    }

    private void OnQuickServiceExpired(Customer customer)
    {
      IfMyCustomerDo(customer, GameEventSystem.Events.cancelAskForService.Invoke);
    }

    private void OnCustomerFinishedWork(Customer customer)
    {
      IfMyCustomerDo(customer, SendReward);
    }

    private void SendReward(Customer customer)
    {
      var system = MetaGameSystem.Instance;
      GameEventSystem.Events.onReward.Invoke(new GenericReward
      {
        value = system.DemeterReward,
        origin = customer.Character.GetBalloonAnchorPosition(),
        type = RewardType.Score,
        message = Localization.Localize(system.DemeterRewardMessage)
      });
    }
  }
}
