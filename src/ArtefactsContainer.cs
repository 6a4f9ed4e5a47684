/*
 * Shows the player's artefact total and animates reward crystals flying into its icon. PopCristals
 * and the star-unlock event both spawn crystals at a start rect, fan them out by angle, and then
 * move each one to the icon. Each arrival plays effects, increments the displayed count and
 * destroys that crystal. The MetaGameSystem count is raised up front, while the displayed
 * savedAmount catches up one crystal at a time. On enable it gathers the scene's achievement
 * slots, registers its listeners and shows the perk or achievement notifications.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using RJ1.MetaGame;
using ALSATO;
public class ArtefactsContainer : MonoBehaviour {
#pragma warning disable 0649
    public RectTransform icon;
    [SerializeField] private Image glow;
    public AchievementSlot [] slots;
    private Color glowColor;
    [SerializeField] private TextMeshProUGUI artefactsText;
    [SerializeField] private RectTransform artefactPrefab;
    [SerializeField] private RectTransform artefactGoldenPrefab;
    [SerializeField] private float radius;
    [SerializeField] private ParticleSystem arrivedEffect;
    [SerializeField] private GameObject notificationMeta;
    [SerializeField] private GameObject notificationAchievements;
    [SerializeField] public MetaGameSystem metaGame;
    [SerializeField] private Sprite artefactGolden;
#pragma warning restore 0649

    private float scaleFactor;
    private float artefactAngle;
    int savedAmount;

    public void OnCristalArrived(RectTransform cristal, bool golden = false) {
        arrivedEffect.Play();

        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.artefactGainSFX, ScriptableObjectSingleton<SoundParameters>.Instance.worldMapAMG);

        icon.DOKill (false);
        // Killing tweens and resetting to the scale captured in OnEnable keeps repeated punches
        // from accumulating size.
        icon.localScale = Vector3.one * scaleFactor;
        icon.DOPunchScale (-Vector3.one * .1f, .1f, 10, 1f);

        // The perks notification turns on once the meta count reaches the number of artefacts per
        // perk.
        if (metaGame.ArtefactCount >= metaGame.ArtefactsPerPerks && !notificationMeta.activeSelf)
        {
            notificationMeta.SetActive(true);
        }
        if (golden)
        {
            icon.GetComponent<Image>().overrideSprite = artefactGolden;
        }
        
        glow.DOKill(false);
        glow.color = Color.white;

        glow.DOColor(glowColor, .5f);

        savedAmount++;

        RefreshText ();

        Destroy (cristal.gameObject);
    }

    public void CheckIfAchievementAvailable()
    {
        // It returns early while any completed achievement is still unclaimed; only when none
        // remain is the achievements notification hidden.
        foreach (var slot in slots)
        {
            if (slot.achievementDefinition.Completed)
                if (!PlayerData.HasKey(slot.achievementDefinition.titleLocaId))
                {                    
                    return;
                }
         
        }
        notificationAchievements.SetActive(false);
        return;
    }
    
    // Pop artefact using 1 star achievement
    void UnlockArtefactWithStar(Transform startTransform) {

        // A star unlock spawns a single crystal at the slow speed, starting from the angle last
        // set by SetArtefactID.
        StartCoroutine(PopCristalsAnimation(startTransform as RectTransform, 1, fast: false, artefactAngle));
    }

    // Update total artefacts count
    void TotalStarsUnlocked(int totalStars)
    {        
        metaGame.ArtefactCount += totalStars;
    }

    void SetArtefactID(int _artefactID)
    {
        // Each artefact id moves the start angle back by 0.3 radians: id 1 gives 1.5, id 3 gives
        // 0.9.
        artefactAngle = 1.5f - (_artefactID - 1) * 0.3f;
    }

    public void PopCristals (RectTransform startRect, int rewardsAmount, bool golden = false) {
        // The meta count is raised immediately; the displayed text reaches it only as crystals
        // arrive.
        metaGame.ArtefactCount += rewardsAmount;
        StartCoroutine (PopCristalsAnimation (startRect, rewardsAmount, fast : true, golden: golden));
    }

    IEnumerator PopCristalsAnimation (RectTransform startRect, int rewardsAmount, bool fast, float _angle = 1.5f, bool golden= false) {

        // Crystals are spread evenly around a circle: with 4 rewards, 6.283 / 4 gives about 1.571
        // radians between them.
        float deltaAngle = 6.283f / rewardsAmount;
        float angle = _angle;

        List<RectTransform> cristals = new List<RectTransform> ();

        for (int i = 0; i < rewardsAmount; i++) {
            var cristal = Instantiate (golden?artefactGoldenPrefab: artefactPrefab, transform);
            cristals.Add (cristal);
            cristal.position = startRect.position;
            cristal.localScale = Vector2.zero;

            cristal.DOScale (1, fast ? 0.2f : 0.5f);

            var direction = new Vector3 (Mathf.Cos (angle), Mathf.Sin (angle), 0);
            // Fast mode lands each crystal at a random distance between half the radius and the
            // full radius; slow mode uses a fixed 100 units.
            var arrivalPosition = (Vector2)(fast ? Random.Range (radius / 2, radius) * direction : 100 * direction);
            cristal.DOAnchorPos (arrivalPosition + startRect.switchToRectTransform (cristal), fast ? 0.2f : 0.5f);

            angle += deltaAngle;
            // The spawn delay shrinks as the amount grows: 5 crystals wait 0.02 seconds each, and
            // 10 wait 0.01.
            yield return new WaitForSeconds (0.02f * (5f / rewardsAmount));
        }

        yield return new WaitForSeconds (fast ? 0.5f : 1);

        for (int i = 0; i < cristals.Count; i++) {
            var cristal = cristals[i];

            cristal.DOScale (.5f, fast ? 0.3f : 1);
            // The callback captures the per-iteration local, so each arrival handles and destroys
            // its own crystal.
            AutoSingleton<MoveTransformWithCMR>.Instance.MoveRectTransform(cristal, cristal.anchoredPosition, cristal.switchToRectTransform (icon), travelDuration : fast ? 300 : 1000, OnObjectArrived : () => {
                OnCristalArrived (cristal, golden);
            });
            yield return new WaitForSeconds (0.15f * (5f / rewardsAmount));
        }
    }
    
    private void OnEnable() {
        scaleFactor = icon.localScale.x;
        glowColor = glow.color;
        // The display starts from the meta count, so rewards added while the container was
        // disabled show at once.
        savedAmount = metaGame.ArtefactCount;

        if (PlayerData.LoadInt("ArtefactGolden",0) == 1)
        {
            icon.GetComponent<Image>().overrideSprite = artefactGolden;
        }

        RefreshText ();
        // A saved amount of at least 10 turns on the perks notification.
        if (savedAmount >= 10)
        {
            notificationMeta.SetActive(true);
        }
        // Slots are ordered by sibling index, and AchievementsPopup uses that order as the list
        // position when scrolling.
        slots = FindObjectsOfType<AchievementSlot> ().OrderBy (m => m.transform.GetSiblingIndex ()).ToArray ();
        // Listeners are registered in a context keyed by this object, the same object OnDisable
        // unregisters.
        using (var events = GameEventSystem.Context (this)) {

            events.onArtefactsUnlocked.AddListener (UnlockArtefactWithStar);
            events.artefactUnlockedID.AddListener (SetArtefactID);
            events.onArtefactsCountChanged.AddListener(OnArtefactsCountChanged);
            events.totalArtefactUnlocked.AddListener (TotalStarsUnlocked);
        }
        // The achievements notification is shown as soon as one completed but unclaimed slot is
        // found.
        foreach (var slot in slots)
        {
            if (slot.achievementDefinition.Completed)
                if (!PlayerData.HasKey(slot.achievementDefinition.titleLocaId))
                {
                    notificationAchievements.SetActive(true);

                    return;
                }
        }

        return;
    }

    private void OnArtefactsCountChanged(int amount)
    {
       
    }

    private void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents (this);
    }

    void RefreshText() {
        artefactsText.text = savedAmount.ToString ();
    }
}
