/*
 * An object taken from a pool and given back to it (VFXPool): OnSpawn when taken, OnDespawn when given back,
 * which the pool does by itself timeToLive milliseconds after the spawn (never when it is 0 or less).
 */
namespace ELRENOR
{
    public class AutoDespawnPoolableMono : ELRENORMono
    {
        public float timeToLive = 1000f;

        internal AutoDespawnPoolableMono prefab;

        public bool IsSpawned { get; internal set; }

        public virtual void OnSpawn()
        {
        }

        public virtual void OnDespawn()
        {
        }

        public void Despawn() => VFX.VFXPool.Despawn(this);
    }
}
