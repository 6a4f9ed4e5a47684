/*
 * Tutorial action that turns the first ScrollSnap found in the scene to the configured page and
 * finishes at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace ALSATO
{
    public class FTUE_ScrollWorldMapOnPage : FTUE_Action
    {
        [SerializeField] int page;
        
        public override IEnumerator Execute(FTUETip ftueTip)
        {
            var scrollSnap = FindObjectOfType<ScrollSnap>();
            scrollSnap.ChangePage(page);
            yield break;
        }
    }
}
