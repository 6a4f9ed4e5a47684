/*
 * The director of the scene's cinematics; the scene holds one.
 */
namespace ALSATO
{
    public class CineDirectorController : DirectorController
    {
        static CineDirectorController instance;

        public static CineDirectorController Instance => instance ? instance : (instance = FindObjectOfType<CineDirectorController>());
    }
}
