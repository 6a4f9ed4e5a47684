/*
 * The overlay that PopupManager keeps under the top window that uses a blocker: a full-screen image in that window's
 * blocker colour, which stops the pointer from reaching the windows below. There is one, reused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELRENOR
{
    public class UI_Blocker : PopupBaseWindow
    {
        [SerializeField]
        Image image;

        public void SetColor(Color color)
        {
            Image target = image ? image : GetComponent<Image>();
            if (target)
            {
                target.color = color;
            }
        }

        // While shown, it stops the pointer from reaching the world too.
        protected override void OnEnable() => PointerManager.Block((int)PointerManager.eBlockedBy.Blocker_UI, true);

        void OnDisable() => PointerManager.Block((int)PointerManager.eBlockedBy.Blocker_UI, false);

        public override bool IsReusable() => true;

        public override bool UsesBlocker() => false;

        public override bool IsFullScreen() => false;
    }
}
