/*
 * AddScale adds the same amount to all three scale axes, so 0.5 on (1,2,1) gives (1.5,2.5,1.5),
 * and SetPosition copies the world position of another transform.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
public class TransformModifier : ELRENORMono
{
	public void AddScale(float value)
	{
		var scale = transformCached.localScale;

		transformCached.localScale = new Vector3(scale.x + value, scale.y + value, scale.z + value);
	}

	public void SetPosition(Transform point)
	{
		transformCached.position = point.position;
	}
}
}
