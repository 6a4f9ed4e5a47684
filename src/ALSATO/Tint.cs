/*
 * Asset holding one color, used as a hair or skin tint.
 */
using UnityEngine;

namespace ALSATO
{
	public class Tint : ScriptableObject
	{
		public Color color;
	}
}
