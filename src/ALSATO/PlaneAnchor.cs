/*
 * Places a sprite in depth on a projected plane. At the end of the frame after it is enabled, it
 * projects an anchor's screen position through PlaneProj, keeps its own x and y, takes the
 * projected z, and sets the sprite's sorting order from that depth.
 */
using UnityEngine;

namespace ALSATO
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class PlaneAnchor : MonoBehaviour 
	{

	    [SerializeField]
	    [AnchorRef(iconName = "Anchor", constrainOnX = true, hideForward = true, maxCount = 1)]
	    public AnchorReference OffsetAnchor;

		[HideInInspector,SerializeField]
		public SpriteRenderer _spriteRenderer;
		void OnEnable () 
		{
			StartCoroutine(InitNextUpdate());
		}
		System.Collections.IEnumerator InitNextUpdate()
		{
			yield return new WaitForEndOfFrame();
			var planeProj = ELRENOR.Singleton<PlaneProj>.Instance;
			if(!planeProj)
			{
				Debug.LogError("No plane proj");
				yield break;
			}

			Apply(planeProj);
		}
		public void Apply(PlaneProj planeProj)
		{
			var pos = planeProj.ScreenToWorld(OffsetAnchor.ScreenPosition);
	        var newPos = new Vector3(transform.position.x, transform.position.y, pos.z);
			if(SpriteRenderer)
			{
				SpriteRenderer.sortingOrder = planeProj.GetSortingOrder(newPos.z);
			}
	        transform.position = newPos;
	  
		}


		public SpriteRenderer SpriteRenderer
		{
			get
			{
				// Fetched once and cached in the serialized field; if none is found, the error is
				// logged and null is returned, which Apply checks.
				if(!_spriteRenderer)
				{
					_spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
					if(!_spriteRenderer)
					{
						Debug.LogError("No SpriteRendere found on "+name);
					}
				}
				return _spriteRenderer;
			}
		}
	}
}
