/*
 * Fires the UnityEvent configured in the inspector each time Trigger is called.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ALSATO
{
public class SimpleEvent: MonoBehaviour
{
	public UnityEvent simpleEvent;
	
	public void Trigger()
	{
		simpleEvent.Invoke();
	}
}
}
