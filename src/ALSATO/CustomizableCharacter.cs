/*
 * Changes a character's outfit, shoes and hat from ScriptableObject lists, and switches its
 * outline on or off. Each public setter first checks that its renderer fields are assigned, then
 * resolves the item by clamped index or by name, or takes it as given. An Apply method checks the
 * mesh and material before assigning them as shared values. Failures log a warning and leave the
 * current look unchanged, and a hat can be hidden by disabling its renderer.
 */
using UnityEngine;
using ELRENOR;

namespace ALSATO
{
	public class CustomizableCharacter : ELRENORMono
    {
    	#region Containers
        [Header("COMPONENTS")]
		[SerializeField, Space(10f)] SkinnedMeshRenderer outfitMeshRenderer;
    	[SerializeField] SkinnedMeshRenderer shoesMeshRenderer;
    	[SerializeField, Space] MeshFilter hatMeshFilter;
    	[SerializeField] protected MeshRenderer hatMeshRenderer;

		[Header("CUSTOMIZATION")]
		[SerializeField, Space(10f)] OutfitsList outfitsList;
		[SerializeField] OutfitsList shoesList;
		[SerializeField] HatsList hatsList;

    	/// <summary>
    	/// Cached on first use from the hat MeshFilter's object; ApplyHat moves it.
    	/// </summary>
    	Transform _hatTransform;
    	Transform hatTransform
    	{
    		get
    		{
    			if(!_hatTransform)
    			{
    				_hatTransform = hatMeshFilter.transform;
    			}
    			return _hatTransform;
    		}
    	}

    	#endregion

    	#region Show outline 
    	/// <summary>
    	/// Sets the outline width on every SkinnedMeshRenderer below this object, then on the hat;
    	/// .material gives each renderer its own material instance, so other characters sharing the
    	/// material keep their outline.
    	/// </summary>
    	public void ShowOutline(bool show)
    	{
    		SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
    		foreach(SkinnedMeshRenderer smr in skinnedMeshRenderers)
    		{
    			smr.material.SetFloat(Character.outlineWidthHash, show ? Character.outlineWidth : 0.00f);
    		}
			hatMeshRenderer.material.SetFloat(Character.outlineWidthHash, show ? Character.outlineWidth : 0.00f);
    	}
    	#endregion

    	#region Integrity checks
    	bool CheckOutfitMeshRenderer()
		{
        	if (!outfitMeshRenderer)
		    {
		    	Debug.LogWarning("Outfit MeshRenderer (" + gameObject.name + ") has not been assigned and cannot be edited.");
		    	return false;
		    }
		    return true;
        }
		bool CheckShoesMeshRenderer()
		{
        	if (!shoesMeshRenderer)
		    {
		    	Debug.LogWarning("Shoes MeshRenderer (" + gameObject.name + ") has not been assigned and cannot be edited.");
		    	return false;
		    }
		    return true;
        }
        bool CheckHatMeshRenderer()
        {
			if (!hatMeshFilter || !hatMeshRenderer)
		    {
		    	Debug.LogWarning("Hat component is missing on " + gameObject.name + ".");
		    	return false;
		    }
		    return true;
        }

        /// <summary>
        /// Clamps the ID into the list, so with 5 outfits 9 becomes 4 and -2 becomes 0; a null slot
        /// logs a warning and returns null.
        /// </summary>
        Outfit GetOutfit(int outfitID, OutfitsList list)
        {
			Outfit[] outfits = list.outfits;
			
			int listSize = outfits.Length - 1;

			if(outfitID < 0) outfitID = 0;
			else if (outfitID > listSize) outfitID = listSize;
			
			if(!outfits[outfitID])
		    {
		    	Debug.LogWarning("Outfit " + outfitID + " from list " + list.name + " is null and cannot be assigned.");
		        return null;
		    }

		    return outfits[outfitID];
        }

        /// <summary>
        /// Scans the whole list without stopping and skips null slots, so when names repeat the
        /// last match wins.
        /// </summary>
        Outfit GetOutfit(string outfitName, OutfitsList list)
        {
        	if(string.IsNullOrEmpty(outfitName))
		    {
		    	Debug.LogWarning("Outfit name is empty or incorrect and cannot be assigned.");
		        return null;
		    }

		    Outfit[] outfits = list.outfits;

		    int outfitIndex = -1;
		    
		    for (int i = 0; i < outfits.Length; i++)
		    {
		    	if(outfits[i])
				{
					if(outfitName == outfits[i].outfitName)
					{
						outfitIndex = i;
					}
		        }
		    }

		    if(outfitIndex == -1)
		    {
		    	Debug.LogWarning("Outfit \"" + outfitName + "\" has not been found in list " + list.name + " and cannot be assigned.");
		        return null;
		    }
		    
		    return outfits[outfitIndex];
        }
    	#endregion
    	#region Set outfits
        public void SetOutfit(int outfitID)
        {
        	if(!CheckOutfitMeshRenderer()) return;

        	Outfit outfit = GetOutfit(outfitID, outfitsList);

        	if(!outfit) return;

        	ApplyOutfit(outfit);
        }

		public void SetOutfit(string outfitName)
        {
        	if(!CheckOutfitMeshRenderer()) return;

        	Outfit outfit = GetOutfit(outfitName, outfitsList);
        	
        	if(!outfit) return;

        	ApplyOutfit(outfit);
        }

        /// <summary>
        /// Skips the lookup; the asset goes straight to the mesh and material check.
        /// </summary>
        public void SetOutfit(Outfit outfit)
        {
        	if(!CheckOutfitMeshRenderer()) return;

        	ApplyOutfit(outfit);
        }

        /// <summary>
        /// Shoes use the same Outfit type and lookups as outfits, but with shoesList and the shoes
        /// renderer.
        /// </summary>
        public void SetShoes(int shoesID)
        {
        	if(!CheckShoesMeshRenderer()) return;

        	Outfit shoes = GetOutfit(shoesID, shoesList);

        	if(!shoes) return;

        	ApplyShoes(shoes);
        }

		public void SetShoes(string shoesName)
        {
        	if(!CheckShoesMeshRenderer()) return;

        	Outfit shoes = GetOutfit(shoesName, shoesList);

        	if(!shoes) return;

        	ApplyShoes(shoes);
        }

        public void SetShoes(Outfit shoes)
        {
        	if(!CheckShoesMeshRenderer()) return;

        	ApplyShoes(shoes);
        }

        /// <summary>
        /// Unlike outfits, a negative ID means no hat and hides it; IDs past the end clamp to the
        /// last hat.
        /// </summary>
        public void SetHat(int hatID)
        {
        	if(!CheckHatMeshRenderer()) return;

			if(hatID < 0)
			{
            	HideHat();
                return;
            }

			HatsList.OutfitHat[] hats = hatsList.hats;
			
			int listSize = hats.Length - 1;
			
			if(hatID > listSize) hatID = listSize;

        	ApplyHat(hats[hatID]);
        }

		/// <summary>
		/// A null or empty name hides the hat; otherwise the last matching name wins, and an
		/// unknown name logs a warning and keeps the current hat.
		/// </summary>
		public void SetHat(string hatName)
        {
        	if(!CheckHatMeshRenderer()) return;

        	if(string.IsNullOrEmpty(hatName))
		    {
				HideHat();
		    	return;
		    }

		    HatsList.OutfitHat[] hats = hatsList.hats;

		    int hatIndex = -1;
		    
		    for (int i = 0; i < hats.Length; i++)
		    {
		    	Outfit outfit = hats[i].outfit;
		    	if(outfit)
				{
					if(hatName == outfit.outfitName)
					{
						hatIndex = i;
					}
		        }
		    }

		    if(hatIndex == -1)
		    {
		    	Debug.LogWarning("Outfit \"" + hatName + "\" has not been found in list " + hatsList.name + " and cannot be assigned.");
		        return;
		    }

			ApplyHat(hats[hatIndex]);
        }

        public void SetHat(HatsList.OutfitHat hat)
        {
        	if(!CheckHatMeshRenderer()) return;
        	
        	ApplyHat(hat);
        }
        #endregion

        #region Apply outfits
        /// <summary>
        /// Both mesh and material are required; outfits and shoes share this check.
        /// </summary>
        bool CheckOutfit(Outfit outfit)
        {
        	if(!outfit.outfitMesh || !outfit.outfitMaterial)
		    {
		    	Debug.LogWarning("Outfit " + outfit.name + " is missing an attribute and cannot be assigned.");
		    	return false;
		    }
		    return true;
        }

        void ApplyOutfit(Outfit outfit)
        {
        	if(!CheckOutfit(outfit)) return;
        	
			outfitMeshRenderer.sharedMesh = outfit.outfitMesh;
        	outfitMeshRenderer.sharedMaterial = outfit.outfitMaterial;
        }

        void ApplyShoes(Outfit shoes)
        {
        	if(!CheckOutfit(shoes)) return;
        	
			shoesMeshRenderer.sharedMesh = shoes.outfitMesh;
        	shoesMeshRenderer.sharedMaterial = shoes.outfitMaterial;
        }

        /// <summary>
        /// An entry without a mesh counts as no hat and hides it, while a missing material keeps
        /// the current hat; on success the renderer is re-enabled, which undoes HideHat.
        /// </summary>
        void ApplyHat(HatsList.OutfitHat hat)
        {
        	Outfit hatOutfit = hat.outfit;
        	if(!hatOutfit)
		    {
		    	Debug.LogWarning("Hat index is null and cannot be assigned.");
		        return;
		    }
        	
        	if(!hatOutfit.outfitMesh)
		    {
				HideHat();
		    	return;
		    }

        	if(!hatOutfit.outfitMaterial)
		    {
		    	Debug.LogWarning("Hat " + hatOutfit.name + " is missing a material and cannot be assigned.");
		    	return;
		    }

			hatMeshFilter.sharedMesh = hatOutfit.outfitMesh;
        	hatMeshRenderer.sharedMaterial = hatOutfit.outfitMaterial;
			hatMeshRenderer.enabled = true;
			
			// Without TransformData the hat keeps the previous hat's local position, rotation and
			// scale; the scale is uniform and an integer.
			TransformData transformData = hat.transformData;

			if(!transformData) return;
		
			hatTransform.localPosition = transformData.position;
			hatTransform.localEulerAngles = transformData.rotation;
			hatTransform.localScale = Vector3.one * transformData.scale;
        }

        /// <summary>
        /// Only disables the renderer; the mesh and material stay for the next ApplyHat.
        /// </summary>
        void HideHat()
        {
			hatMeshRenderer.enabled = false;
        }
        #endregion 
    }
}
