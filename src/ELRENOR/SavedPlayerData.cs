/*
 * A value saved on the device, shared by all profiles: Value reads it through the load function at every access and
 * writes it through the save function.
 */
using System;

namespace ELRENOR
{
    public class SavedPlayerData<T>
    {
        readonly string key;
        readonly T defaultValue;
        readonly Action<string, T> save;
        readonly Func<string, T, T> load;

        public SavedPlayerData(string key, T defaultValue, Action<string, T> save, Func<string, T, T> load)
        {
            this.key = key;
            this.defaultValue = defaultValue;
            this.save = save;
            this.load = load;
        }

        public T Value
        {
            get => load(key, defaultValue);
            set => save(key, value);
        }

        public static implicit operator T(SavedPlayerData<T> data) => data.Value;
    }
}
