/*
 * Asset holding a hat's local position, Euler rotation and integer uniform scale, which default to
 * zero, zero and 1.
 */
using UnityEngine;

namespace ALSATO
{	
	public class TransformData : ScriptableObject
	{
		[SerializeField] Vector3 _position = Vector3.zero;
		public Vector3 position
		{
			get { return _position; }
		}

		[SerializeField] Vector3 _rotation = Vector3.zero;
		public Vector3 rotation
		{
			get { return _rotation; }
		}

		[SerializeField] int _scale = 1;
		public int scale
		{
			get { return _scale; }
		}
	}
}
