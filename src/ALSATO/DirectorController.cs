/*
 * Drives the PlayableDirector of its object. RebindTracks drops the director's graph, so that the next Play binds
 * the tracks of its current asset anew.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

namespace ALSATO
{
    [RequireComponent(typeof(PlayableDirector))]
    public class DirectorController : ELRENORMono
    {
        PlayableDirector director;

        public PlayableDirector Director => director ? director : (director = GetComponent<PlayableDirector>());

        public void RebindTracks()
        {
            Director.playableAsset = Director.playableAsset;
        }
    }
}
