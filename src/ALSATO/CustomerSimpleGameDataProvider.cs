/*
 * Ties a simple game to a customer. Customer updates are paused for the game, and each gesture is
 * placed at a station point in screen coordinates. At the end, finishing before the deadline earns
 * one mood point and a quickAction event. Every method does nothing when there is no customer.
 */
using UnityEngine;
using ELRENOR;
using ALSATO.LevelScheduling;

namespace ALSATO {
	public class CustomerSimpleGameDataProvider : ISimpleGameDataProvider {

		readonly Customer customer;

		public CustomerSimpleGameDataProvider(Customer customer) {
			this.customer = customer;
		}

		public void OnStartGame() {
			if (customer) {
				customer.SetUpdatable(false);
			}
		}

		public void OnEndGame(int quickActionDeadLine) {
			if (customer) {
				var quickService = customer.currentOrder.service.specialQuickService;
				// if there is a decidated special quick service, do not handle the give service quick action
				if (!quickService) {
					// A deadline of 0 means no quick action, because the expired event needs a
					// positive deadline.
					if (LevelScheduler.LevelTime < quickActionDeadLine) {
						customer.mood.IncreaseMood(CustomerMood.MoodSource.Station, 1);
						GameEventSystem.Events.quickAction.Invoke(customer);
					} else if (quickActionDeadLine > 0) {
						GameEventSystem.Events.quickActionExpired.Invoke(customer);
					}
				}

				customer.SetUpdatable(true);
			}
		}

		public void OnNewGesture(int index, BaseGesture gesture) {
			if (!customer) return;
			if (customer.currentStation.simpleGamePoint.Count == 0) {
				Debug.LogError("No simpleGamePoint defined on station " + customer.currentStation.name);
				return;
			}
			// The station point's world position is projected to screen space with the main
			// camera.
			gesture.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, customer.currentStation.simpleGamePoint.Modulo(index).WorldPosition);
		}

		public BaseGesture GetPrefab(GestureType paramGestureType) {
			return ScriptableObjectSingleton<GameParameters>.Instance.GetPrefabForGesture(paramGestureType);
		}
	}
}
