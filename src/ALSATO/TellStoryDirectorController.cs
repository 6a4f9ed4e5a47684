/*
 * The director of a tell-story objective: Load readies it when the objective starts, Unload stops it and frees its
 * asset when the objective ends.
 */
namespace ALSATO
{
    public class TellStoryDirectorController : DirectorController
    {
        public void Load()
        {
            Director.enabled = true;
        }

        public void Unload()
        {
            Director.Stop();
            Director.playableAsset = null;
        }
    }
}
