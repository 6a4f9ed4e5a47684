/*
 * Asset exposing an array of Outfit entries for lookup by index or name.
 */
using UnityEngine;

namespace ALSATO
{
	public class OutfitsList : ScriptableObject
	{
		[SerializeField] Outfit[] _outfits;
		public Outfit[] outfits
		{
			get { return _outfits; }
		}
	}
}
