/*
 * Data types for character tints and hats: HairAndSkinColor pairs a hair Tint with a skin Tint,
 * and HatsList exposes read-only entries pairing a hat Outfit with optional TransformData
 * placement.
 */
using UnityEngine;

namespace ALSATO
{
    [System.Serializable]
	public struct HairAndSkinColor {
		public Tint hair, skin;

		public HairAndSkinColor(Tint hair, Tint skin) {
			this.hair = hair;
			this.skin = skin;
		}
	}
	
	public class HatsList : ScriptableObject
	{
		[System.Serializable]
		public class OutfitHat
		{
			[SerializeField] Outfit _outfit;
			[SerializeField] TransformData _transformData;
			
			public Outfit outfit
			{
				get { return _outfit; }
			}

			public TransformData transformData
			{
				get { return _transformData; }
			}
		}

		[SerializeField] OutfitHat[] _hats;
		public OutfitHat[] hats
		{
			get { return _hats; }
		}	
	}
}
