/*
 * A place of the game (the world map, the main menu, a location with levels): the scene that shows it, its title
 * and its levels.
 */
using UnityEngine;

namespace ALSATO
{
    public class Location : ScriptableObject
    {
        // Localization key of the location's title.
        public string displayName;
        public string sceneName;
        public Level[] levelsInLocation = new Level[0];
        public bool enforceScreenRatio;
    }
}
