/*
 * A reference to a scene by its path in the project; the scene is loaded by its name.
 */
using System;
using System.IO;

namespace ELRENOR
{
    [Serializable]
    public class ScenePath
    {
        public string path;

        public string SceneName => Path.GetFileNameWithoutExtension(path);
    }
}
