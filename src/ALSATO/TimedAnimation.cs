/*
 * An animation clip played on a character for a duration (ms of level time) at a speed, with the propsSettings the
 * character carries while it plays. Stop blends it out; propsSettings marked releasePropAtEnd are released then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO
{
    [Serializable]
    public struct TimedAnimation
    {
        public AnimationClip clip;
        /// <summary>
        /// Milliseconds of level time that PlayOn waits through WaitForDurationInLevel before
        /// stopping.
        /// </summary>
        public int duration;
        /// <summary>
        /// Applied to the clip's SimpleAnimation state only when above 0; otherwise the state keeps
        /// its own speed.
        /// </summary>
        public float speed;
        /// <summary>
        /// Seconds that Stop waits after stopping the animations. At 0 or below it returns at once.
        /// </summary>
        public float blendLength;
        public AnimationPropsSettings[] propsSettings;

        public bool HasClip() => clip != null;

        public void SetClip(AnimationClip animationClip) => clip = animationClip;

        public void StartPlayOn(Character character)
        {
            if (!character)
            {
                return;
            }
            // Props are added before the clip check, so an entry without a clip still equips them.
            // A null array counts as empty.
            foreach (AnimationPropsSettings prop in propsSettings ?? new AnimationPropsSettings[0])
            {
                character.AddProp(prop);
            }
            if (!clip)
            {
                return;
            }
            character.ChangeCinematicAnimation(new List<AnimationClip> { clip }, true);
            Animator animator = character.GetAnimator();
            // The state is looked up by the clip's name. A missing Animator or SimpleAnimation
            // leaves the speed untouched.
            SimpleAnimation.State state = animator ? animator.GetComponent<SimpleAnimation>()?.GetState(clip.name) : null;
            if (state != null && speed > 0)
            {
                state.speed = speed;
            }
        }

        public void StartPlayOn(Character character, Vector3 lookAt)
        {
            if (character)
            {
                // The look-at target is set before playing, so the animation starts facing it.
                character.lookAtTarget = lookAt;
            }
            StartPlayOn(character);
        }

        /// <summary>
        /// Runs start, the level-time wait, then Stop with its blend wait, so the coroutine lasts
        /// duration plus blendLength.
        /// </summary>
        public IEnumerator PlayOn(Character character, Vector3 lookAt)
        {
            StartPlayOn(character, lookAt);
            yield return new WaitForDurationInLevel(duration);
            yield return Stop(character);
        }

        public IEnumerator Stop(Character character)
        {
            if (!character)
            {
                yield break;
            }
            // Only props flagged releasePropAtEnd are released here; the others stay on the
            // character until RemoveProps.
            foreach (AnimationPropsSettings prop in propsSettings ?? new AnimationPropsSettings[0])
            {
                if (prop.releasePropAtEnd)
                {
                    character.ReleaseProp(prop);
                }
            }
            character.StopCurrentAnimations();
            if (blendLength > 0)
            {
                yield return new WaitForSeconds(blendLength);
            }
        }

        /// <summary>
        /// Releases every prop whatever its releasePropAtEnd flag, which covers those Stop leaves
        /// in place.
        /// </summary>
        public void RemoveProps(Character character)
        {
            if (character && propsSettings != null)
            {
                foreach (AnimationPropsSettings prop in propsSettings)
                {
                    character.ReleaseProp(prop);
                }
            }
        }
    }
}
