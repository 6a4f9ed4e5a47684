/*
 * Coroutine yield that assigns an asset to a director, rebinds tracks through a DirectorController
 * when present, starts playback and keeps waiting while the director reports Playing.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ALSATO
{

	public class WaitForPlayableEnd : CustomYieldInstruction
	{
		readonly PlayableDirector playableDirector;
		public WaitForPlayableEnd(PlayableDirector director, PlayableAsset playThis)
		{
			playableDirector = director;

			playableDirector.playableAsset = playThis;
			var directorController = director.GetComponent<DirectorController>();
			if (directorController)
				directorController.RebindTracks();
			playableDirector.Play();
		}

		public override bool keepWaiting => playableDirector.state == PlayState.Playing;
	}
}
