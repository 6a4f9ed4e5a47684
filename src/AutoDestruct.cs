/*
 * Removes its whole GameObject from the scene whenever DestroyStep is invoked.
 */
using UnityEngine;

public class AutoDestruct : MonoBehaviour
{
	[SerializeField] private float time;

	private void Start()
	{

	}

	public void DestroyStep()
	{
		Destroy(gameObject);
	}
}
