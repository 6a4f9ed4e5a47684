/*
 * Asset naming an outfit and holding the mesh and material applied to a renderer.
 */
using UnityEngine;

namespace ALSATO
{
	public class Outfit : ScriptableObject
	{
		public string outfitName;

    	public Mesh outfitMesh;
   		public Material outfitMaterial;
	}
}
