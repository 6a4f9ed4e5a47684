/*
 * Pooled UI element that lazily caches its Animator and child Images. On spawn it enables them and
 * rebinds the animator so the animation restarts from its default pose. On despawn it disables
 * them, so the object stays alive for reuse.
 */
namespace ALSATO
{
	using UnityEngine;
	using UnityEngine.UI;

	public class MoodDrop_UI : ELRENOR.AutoDespawnPoolableMono
	{
		private Animator _animator;
		public Animator Animator
		{
			get
			{
				if (_animator == null)
				{
					_animator = GetComponent<Animator>();
				}
				return _animator;
			}
		}

		private Image[] _images;
		public Image[] Images
		{
			get
			{
				if (_images == null)
				{
					// Cached on first access, so Images added as children afterwards are not
					// toggled.
					_images = GetComponentsInChildren<Image>();
				}
				return _images;
			}
		}

		public override void OnSpawn()
		{
			base.OnSpawn();
			Animator.enabled = true;
			Animator.Rebind();
			for (int i = 0; i < Images.Length; i++)
			{
				Images[i].enabled = true;
			}
		}

		public override void OnDespawn()
		{
			base.OnDespawn();
			Animator.enabled = false;
			for (int i = 0; i < Images.Length; i++)
			{
				Images[i].enabled = false;
			}
		}
	}
}
