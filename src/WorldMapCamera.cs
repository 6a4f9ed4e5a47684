/*
 * Places the world-map camera from the scroll view every frame, interpolating between the origin
 * and lastPosition by the horizontal scroll value. It also offers a tweened page move with a swipe
 * sound, and sets a fixed 3D field of view on narrow screens.
 */
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapCamera : ELRENORMono
{
	[SerializeField] private ScrollRect scroll;
	[SerializeField] private float scrollDuration = 0.7f;
	[SerializeField] private Vector3 cameraOffset;
	[SerializeField] private Vector3 lastPosition;
	[SerializeField] private Ease easeMode;

	[Space]
	[SerializeField] private Camera camera3D;

	private void Awake()
	{
		var screenRatio = (float)Screen.width / Screen.height;

		// Screens wider than 4:3 keep the camera's own field of view; 4:3 or narrower screens use
		// 24.1.
		if (screenRatio > 1.333333f)
		{
			return;
		}

		camera3D.fieldOfView = 24.1f;
	}
	public void ChangePage(int direction = 0)
	{
		// direction 0 moves by +cameraOffset; any other value moves by -cameraOffset.
		var offset = direction == 0 ? cameraOffset : -cameraOffset;
		transformCached.DOLocalMove(transform.localPosition + offset, scrollDuration).SetEase(easeMode);

		SFXSingletonPlayer.StaticPlay(
			ScriptableObjectSingleton<ALSATO.SoundParameters>.Instance.swipeChapterSFX,
			ScriptableObjectSingleton<ALSATO.SoundParameters>.Instance.worldMapAMG);
	}

	public void Update()
	{
		// A scroll value of 0 puts the camera at the origin and 1 puts it at lastPosition; 0.5
		// gives the midpoint.
		transformCached.localPosition = Vector3.Lerp(Vector3.zero, lastPosition, scroll.horizontalNormalizedPosition);
	}
}
