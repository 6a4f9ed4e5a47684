/*
 * Runs a listening minigame in which the wave rides on the draggable, and each drag compares the
 * target marker's x with the main wave's x. A smaller gap gives thinner text dilation and a more
 * opaque main image. Holding the gap under 0.1 units for goodPosDuration seconds triggers success,
 * which notifies the window and snaps the wave into alignment. The game finishes once that snap
 * tween ends.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using ALSATO.MiniGames.ListneningSkills;
using ELRENOR;

public class ListeningSkills_Wave : ELRENORMono
{
    [SerializeField]
    private TextMeshProUGUI textField;
    [SerializeField]
    private Image mainImage;
    [SerializeField]
    private Transform goodWave;
    [SerializeField]
    private float goodPosDuration = 0.75f;

	private ListeningSkillsMinigameWindow context;

    private ListeningSkills_Draggable draggable;
    #pragma warning disable 0618
    private ListeningSkills_MainWave mainWave;
    #pragma warning restore 0618

    private readonly int dilateID = Shader.PropertyToID("_FaceDilate");
    [HideInInspector]
    public bool success;

    private Material textMat;
    private bool goodPos;
    private float timer;

    public void Init(ListeningSkillsMinigameWindow game) {
        context = game;

        // Copies the font material so that changing the dilation affects only this text field.
        textMat = new Material(textField.fontSharedMaterial);
        textField.fontMaterial = textMat;

        draggable = context.draggable;
        draggable.wave = this;
        mainWave = context.mainWave;

        // Parented under the draggable so the wave follows every drag move; x is zeroed so it sits
        // on the draggable's centre.
        transformCached.SetParent(draggable.transform);
        transformCached.localPosition = new Vector2(0, transformCached.localPosition.y);

        // Places the target marker at the negative of the mask's anchored x.
        goodWave.GetComponent<RectTransform>().anchoredPosition = new Vector2(-mainWave.GetComponent<ListeningSkills_MainWave>().mask.anchoredPosition.x, 0);

        draggable.RandomizePosition();

        SetDilateValue();
        SetFadeValue();
    }

    private void SetDilateValue() {
        float _distance = goodWave.position.x - mainWave.transform.position.x;

        if (_distance > 0) {
            _distance *= -1;
        }
        // Example: a gap of 0.3 on either side becomes -0.3, any gap beyond 0.5 clamps to -0.5,
        // and exact alignment gives 0.
        _distance = Mathf.Clamp(_distance, -0.5f, 0);

        textField.fontMaterial.SetFloat(dilateID, _distance);
    }

    private void SetFadeValue() {
        float _distance = mainWave.transform.position.x - goodWave.position.x;

        if (_distance < 0) {
            _distance *= -1;
        }

        // Opacity is 1 minus the absolute gap: a gap of 0.25 gives 0.75, and a gap of 1 or more
        // fades the image fully out.
        _distance = Mathf.Clamp((1 - _distance), 0, 1);
        mainImage.DOFade(_distance, 0.05f);
    }

    public bool TooCloseFromEnd() {
        return (Mathf.Abs(goodWave.position.x - mainWave.transform.position.x) < 1.0f);
    }

    public void OnDrag() {
        textField.fontMaterial = textMat;
        SetDilateValue();
        SetFadeValue();

        goodPos = (Mathf.Abs(goodWave.position.x - mainWave.transform.position.x) < 0.1f);
    }

    private void Success() {
        success = true;

        context.OnGameCompleted();
        context.OnGameCorrect(transform, "minigameClickParticlesPool");
        // Moves by the remaining gap so the target lines up exactly with the main wave; the window
        // is told the game is finished only when this tween completes.
        transform.DOMoveX(transform.position.x - goodWave.position.x + mainWave.transform.position.x, 0.1f).OnComplete(() => { context.OnGameFinished(); });

        textField.fontMaterial = textMat;

        mainImage.DOFade(1, 0.05f);
        textField.fontMaterial.SetFloat(dilateID, 0);
    }

    private void Update() {
        if (success) return;

        if (goodPos) {
            timer += Time.deltaTime;
            if (timer >= goodPosDuration) {
                Success();
                timer = 0;
            }
        }else {
            timer = 0;
        }
    }
}
