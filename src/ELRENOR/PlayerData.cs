/*
 * The player's saved data, kept per profile in PlayerPrefs: every key is stored under the current profile's prefix,
 * and each profile lists the keys it holds so that deleting it removes them all. The profiles themselves (name per
 * slot, current slot) are shared by all profiles. Selecting, creating, renaming and deleting a profile raise the
 * profile events. ProfileInt, ProfileBool and ProfileString read their key in the current profile at every access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    public static class PlayerData
    {
        public const int MaxProfiles = 5;
        public const int MaxNameLength = 10;
        /// <summary>
        /// This key has no profile prefix, so the current slot is stored once for the whole device,
        /// outside any profile's data.
        /// </summary>
        const string currentProfileKey = "CurrentProfile";

        /// <summary>
        /// Slot names and key lists live under their own keys, such as "Profile2_Name" and
        /// "Profile2_Keys", apart from the "P2_" data keys, so deleting a profile's data keys
        /// leaves its name in place.
        /// </summary>
        static string NameKey(int profile) => "Profile" + profile + "_Name";
        static string KeysKey(int profile) => "Profile" + profile + "_Keys";
        /// <summary>
        /// The prefix follows CurrentProfileIndex at the moment of the call; with slot 2 selected,
        /// "score" becomes "P2_score", and the same key reads another value after a profile switch.
        /// </summary>
        static string ProfileKey(string key) => "P" + CurrentProfileIndex + "_" + key;

        #region Profiles
        public static int CurrentProfileIndex
        {
            // When no slot was ever selected, slot 0 is current.
            get => PlayerPrefs.GetInt(currentProfileKey, 0);
            set
            {
                PlayerPrefs.SetInt(currentProfileKey, value);
                // The event is raised on every assignment, even when the value does not change.
                GameEventSystem.Events.onProfileSelected.Invoke(value);
            }
        }

        /// <summary>
        /// Slots are counted, not numbered: with names in slots 0 and 3 only, the count is 2, so it
        /// cannot be used as the next free slot.
        /// </summary>
        public static int ProfilesCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < MaxProfiles; i++)
                {
                    count += HasProfile(i) ? 1 : 0;
                }
                return count;
            }
        }

        /// <summary>
        /// A slot holds a profile exactly when its stored name is non-empty; the name is the only
        /// marker of existence.
        /// </summary>
        public static bool HasProfile(int profile) => !string.IsNullOrEmpty(GetProfileName(profile));

        public static string GetProfileName(int profile) => PlayerPrefs.GetString(NameKey(profile), "");

        public static void CreateProfile(int profile, string name)
        {
            // Data left under this slot is wiped first, so a profile created over an existing one
            // starts empty.
            DeleteProfileKeys(profile);
            // Trimming means a name of only spaces is stored as "" and the slot still counts as
            // empty.
            PlayerPrefs.SetString(NameKey(profile), name.Trim());
            GameEventSystem.Events.onProfileCreated.Invoke(profile);
        }

        public static void SetProfileName(int profile, string name)
        {
            // Only the name changes; the profile's saved data keys are untouched.
            PlayerPrefs.SetString(NameKey(profile), name.Trim());
            GameEventSystem.Events.onProfileRenamed.Invoke(profile);
        }

        public static void DeleteProfile(int profile)
        {
            DeleteProfileKeys(profile);
            PlayerPrefs.DeleteKey(NameKey(profile));
            GameEventSystem.Events.onProfileDeleted.Invoke(profile);
        }

        /// <summary>
        /// A name is valid when it is not blank, not too long, and no other profile among the buttonCount shown
        /// has it (case ignored).
        /// </summary>
        public static bool NameIsValid(string name, int profileIndex, int buttonCount)
        {
            // A null name counts as empty and so is invalid.
            name = name == null ? "" : name.Trim();
            if (name.Length == 0 || name.Length > MaxNameLength)
            {
                return false;
            }
            // Only slots 0 to buttonCount - 1 are compared, and the edited slot itself is skipped,
            // so keeping a profile's own name, or changing only its case, stays valid.
            for (int i = 0; i < buttonCount; i++)
            {
                if (i != profileIndex && string.Equals(GetProfileName(i), name, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The list is one newline-joined string; RemoveEmptyEntries makes a missing or empty entry
        /// give an empty list instead of one blank key.
        /// </summary>
        static List<string> Keys(int profile) =>
            new List<string>(PlayerPrefs.GetString(KeysKey(profile), "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));

        static void DeleteProfileKeys(int profile)
        {
            foreach (string key in Keys(profile))
            {
                // The prefix is built from the given slot rather than the current one, because the
                // profile being deleted need not be the selected one.
                PlayerPrefs.DeleteKey("P" + profile + "_" + key);
            }
            PlayerPrefs.DeleteKey(KeysKey(profile));
        }

        /// <summary>
        /// Each write registers its key in the current profile's list, which is what lets
        /// DeleteProfileKeys find it later; reads use ProfileKey directly and register nothing.
        /// </summary>
        static string KeyForWrite(string key)
        {
            List<string> keys = Keys(CurrentProfileIndex);
            if (!keys.Contains(key))
            {
                keys.Add(key);
                PlayerPrefs.SetString(KeysKey(CurrentProfileIndex), string.Join("\n", keys));
            }
            return ProfileKey(key);
        }
        #endregion

        #region Values of the current profile
        public static bool HasKey(string key) => PlayerPrefs.HasKey(ProfileKey(key));

        /// <summary>
        /// The value goes, but the key stays in the profile's list; a later profile deletion just
        /// deletes it again.
        /// </summary>
        public static void Delete(string key) => PlayerPrefs.DeleteKey(ProfileKey(key));

        public static int LoadInt(string key, int defaultValue) => PlayerPrefs.GetInt(ProfileKey(key), defaultValue);

        public static void SaveInt(string key, int value) => PlayerPrefs.SetInt(KeyForWrite(key), value);

        public static string LoadString(string key, string defaultValue) => PlayerPrefs.GetString(ProfileKey(key), defaultValue);

        public static void SaveString(string key, string value) => PlayerPrefs.SetString(KeyForWrite(key), value);

        /// <summary>
        /// Saves a serializable object as its type name and its JSON.
        /// </summary>
        public static void SaveObject(string key, object value)
        {
            // Saving null deletes the entry, so a later LoadObject returns its default.
            if (value == null)
            {
                Delete(key);
                return;
            }
            // Stored as "<assembly-qualified type name>\n<JSON>", so loading can rebuild the
            // object without being told its type.
            SaveString(key, value.GetType().AssemblyQualifiedName + "\n" + JsonUtility.ToJson(value));
        }

        public static object LoadObject(string key, object defaultValue)
        {
            string saved = LoadString(key, "");
            // The first newline separates the two parts; the JSON after it is taken whole.
            int split = saved.IndexOf('\n');
            // No newline, or a type name that no longer resolves, yields null and hence the
            // default value.
            Type type = split < 0 ? null : Type.GetType(saved.Substring(0, split));
            return type == null ? defaultValue : JsonUtility.FromJson(saved.Substring(split + 1), type);
        }
        #endregion

        /// <summary>
        /// No value is cached: each access goes to PlayerPrefs under the profile current at that
        /// time.
        /// </summary>
        public class ProfileInt
        {
            readonly string key;
            readonly int defaultValue;

            public ProfileInt(string key, int defaultValue)
            {
                this.key = key;
                this.defaultValue = defaultValue;
            }

            public int Value
            {
                get => LoadInt(key, defaultValue);
                set => SaveInt(key, value);
            }

            public static implicit operator int(ProfileInt p) => p.Value;
        }

        public class ProfileBool
        {
            readonly string key;
            readonly bool defaultValue;

            public ProfileBool(string key, bool defaultValue)
            {
                this.key = key;
                this.defaultValue = defaultValue;
            }

            public bool Value
            {
                // Stored as an int where any non-zero value reads as true; the default is turned
                // into 0 or 1 the same way.
                get => LoadInt(key, defaultValue ? 1 : 0) != 0;
                set => SaveInt(key, value ? 1 : 0);
            }

            public static implicit operator bool(ProfileBool p) => p.Value;
        }

        public class ProfileString
        {
            readonly string key;
            readonly string defaultValue;

            public ProfileString(string key, string defaultValue = "")
            {
                this.key = key;
                this.defaultValue = defaultValue;
            }

            public string Value
            {
                get => LoadString(key, defaultValue);
                set => SaveString(key, value);
            }

            public static implicit operator string(ProfileString p) => p.Value;
        }
    }
}
