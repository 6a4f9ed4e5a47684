/*
 * Lets subclasses register event listeners right after Unity deserializes them, under this
 * object's context, and unregisters them all on destroy.
 */
using UnityEngine;

namespace ALSATO
{
	[ExecuteInEditMode]
	public abstract class PostLoadInitializer : MonoBehaviour, ISerializationCallbackReceiver
	{
		public void OnBeforeSerialize()
		{
			
		}
		public void OnAfterDeserialize()
		{
			lock (ELRENOR.GameEventSystem.Instance)
			{
				using (var eventContext = ELRENOR.GameEventSystem.Context(this))
				{
					Register(eventContext);
				}
			}
		}
		
		void OnDestroy()
		{
			ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
		}
		protected abstract void Register(ELRENOR.EventHolder events);
	}
}
