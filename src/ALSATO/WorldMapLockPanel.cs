/*
 * Holds inspector-assigned references to a lock image and a lock panel object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALSATO
{
    public class WorldMapLockPanel : MonoBehaviour
    {
        [SerializeField]
        private Image lockImage;
        [SerializeField]
        private GameObject lockPanel;

        private void OnEnable()
        {
        }
    }
}
