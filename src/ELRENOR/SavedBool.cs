/*
 * A flag saved on the device as a PlayerPrefs int (0 or 1), shared by all profiles.
 */
using UnityEngine;

namespace ELRENOR
{
    public class SavedBool : SavedPlayerData<bool>
    {
        public SavedBool(string key, bool defaultValue)
            : base(key, defaultValue, (k, v) => PlayerPrefs.SetInt(k, v ? 1 : 0), (k, d) => PlayerPrefs.GetInt(k, d ? 1 : 0) != 0)
        {
        }
    }
}
