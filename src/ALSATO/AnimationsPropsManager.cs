/*
 * Gives characters their animation props: an existing one lying in the scene or carried unlocked, when
 * asked, else a released one of the same prefab, else a new one. Released props are kept hidden for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALSATO
{
    public static class AnimationsPropsManager
    {
        static readonly List<AnimationProp> released = new List<AnimationProp>();

        public static AnimationProp GetProp(GameObject prefab, bool pickupExisting)
        {
            released.RemoveAll(p => !p);
            AnimationProp prop = null;
            if (pickupExisting)
            {
                foreach (AnimationProp existing in Object.FindObjectsOfType<AnimationProp>())
                {
                    if (existing.prefab == prefab && !existing.locked && (!prop || !existing.carrier))
                    {
                        prop = existing;
                    }
                }
            }
            if (!prop)
            {
                prop = released.Find(p => p.prefab == prefab);
                released.Remove(prop);
            }
            if (!prop)
            {
                GameObject go = Object.Instantiate(prefab);
                prop = go.GetComponent<AnimationProp>() ?? go.AddComponent<AnimationProp>();
                prop.prefab = prefab;
                prop.gameObject.SetActive(false);
            }
            return prop;
        }

        public static void ReleaseProp(AnimationProp prop)
        {
            prop.carrier = null;
            prop.locked = false;
            prop.transform.SetParent(null, false);
            prop.gameObject.SetActive(false);
            released.Add(prop);
        }
    }
}
