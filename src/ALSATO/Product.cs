/*
 * A product the hero carries in the inventory and customers ask for; its sprite is drawn in balloons and on the tray.
 */
using UnityEngine;

namespace ALSATO
{
    public class Product : ScriptableObject
    {
        public Sprite sprite;
    }
}
