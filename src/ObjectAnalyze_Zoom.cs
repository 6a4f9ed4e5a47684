/*
 * Moves the zoomed view opposite to the lens. Moving the lens 1 unit right from its start puts the
 * view 1 unit left of where it began. The z position is dropped to 0, and the view stops moving
 * once the window reports success.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;
using ALSATO.MiniGames.Fingerprint;

public class ObjectAnalyze_Zoom : MonoBehaviour
{
    [SerializeField]
    private ObjectAnalyzeMinigameWindow context;

    public Transform lens;
    private Vector3 lensStartPos;
    public RectTransform objectToAnalyze;
    private Vector3 startOffset;
    public RectTransform character;

    private void OnEnable() {
        lensStartPos = lens.position;
        startOffset = transform.position - lens.position;
    }

    private void LateUpdate() {
        if (context.success) return;

        transform.position = (Vector2)(lens.position + startOffset + (lensStartPos - lens.position) * 2);
    }
}
