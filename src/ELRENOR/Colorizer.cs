/*
 * Asset type that holds two textures, three materials and a color as serialized,
 * inspector-editable data, with no behaviour of its own.
 */
using UnityEngine;

namespace ELRENOR
{
	public class Colorizer : ScriptableObject
	{
		[SerializeField] private Texture2D grayScale;
		[SerializeField] private Texture2D colorized;
		[SerializeField] private Material baseMaterial;
		[SerializeField] private Material comparisonMaterial;
		[SerializeField] private Material colorizeMaterial;
		[SerializeField] private Color color;

	}
}
