// Stand-in for UnityEngine.Timeline.TimelineAsset and TimelineClip: a timeline is a flat list of clips, each a
// playable asset placed at a start time for a duration; a director plays them (shared/DESIGN.md §3).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class TimelineClip
    {
        [SerializeField]
        internal double m_Start;
        [SerializeField]
        internal double m_Duration = -1d;
        [SerializeField]
        internal PlayableAsset m_Asset;

        public double start => m_Start;
        public double duration => m_Duration >= 0d ? m_Duration : m_Asset != null && !double.IsInfinity(m_Asset.duration) ? m_Asset.duration : 0d;
        public double end => start + duration;
        public Object asset => m_Asset;
    }

    public class TimelineAsset : PlayableAsset
    {
        [SerializeField]
        internal double m_Duration = -1d;
        [SerializeField]
        internal List<TimelineClip> m_Clips = new List<TimelineClip>();

        public override double duration => m_Duration >= 0d ? m_Duration : m_Clips.Count == 0 ? 0d : m_Clips.Max(c => c.end);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;

        internal override IEnumerable<TimelineClip> Clips() => m_Clips;
    }
}
