/*
 * Displays one achievement in the achievements list: title, description, icon, progress bar, count
 * and reward, and lets the player claim the reward. A claim is recorded by saving a player-data
 * key named after the achievement's title id. A completed achievement without that key shows an
 * active, glowing reward button; one with the key shows the greyed, validated state. Refresh runs
 * on Awake and again each time the achievements menu signals it opened. Claiming hands the reward
 * count to the scene's ArtefactsContainer, which animates the crystals and raises the total.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine.UI.Extensions;
using ALSATO;
public class AchievementSlot : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField] public AchievementDefinition achievementDefinition;
    [SerializeField] private TextMeshProUGUI achievementTitleText;
    [SerializeField] private TextMeshProUGUI achievementDefinitionText;
    [SerializeField] private TextMeshProUGUI achievementCountText;
    [SerializeField] private TextMeshProUGUI rewardAmountText;
    [SerializeField] private TextMeshProUGUI rewardAmountTextGray;
    [SerializeField] private Button rewardButton;
    [SerializeField] private Image rewardImage;
    [SerializeField] private Image icon;
    [SerializeField] private GameObject validationIcon;
    [SerializeField] private GameObject glow;
    [SerializeField] private GameObject iconHide;
    [SerializeField] private Animator rewardAnimator;
    [SerializeField] private RectTransform progressionFill;
    [SerializeField] private bool hideTextWhenNotUnlocked;
    [SerializeField] private ParticleSystem clickEffect;
#pragma warning restore 0649
    private RectTransform rewardTransform;
    private Vector2 fillDimension;
    private ArtefactsContainer artefactsContainer;

    void Awake()
    {
        GameEventSystem.Events.onAchievementsMenuOpened.AddListener(Refresh, this);

        // The fill's rect extents are captured before its anchors are collapsed to the left
        // middle, and later sizeDelta values are scaled from them.
        fillDimension = new Vector2(progressionFill.rect.xMax, progressionFill.rect.yMax);
        progressionFill.anchorMax = progressionFill.anchorMin = new Vector2(0, 0.5f);

        Refresh ();
    }

    // The popup hides itself after its first frame: each opening registers the slots again.
    void OnEnable() {
        GameEventSystem.Events.onAchievementsMenuOpened.AddListener(Refresh, this);
    }

    void OnDisable() {
        // This drops every listener this slot registered, including the Refresh listener added in
        // OnEnable.
        GameEventSystem.UnregisterFromAllEvents (this);
    }

    public void Refresh() {
        if (!achievementDefinition)
            return;

        achievementTitleText.text = Localization.Localize(achievementDefinition.titleLocaId);
        achievementDefinitionText.text = Localization.Localize(achievementDefinition.achievedDescription);
        icon.overrideSprite = achievementDefinition.image;

        if (achievementDefinition.Completed) {
            rewardAnimator.GetComponent<Image> ().material = null;
            rewardAmountTextGray.gameObject.SetActive (false);
            icon.gameObject.SetActive (true);
            iconHide.SetActive (false);

            // The absence of the saved key means the reward has not been claimed yet.
            if (!PlayerData.HasKey (achievementDefinition.titleLocaId)) {
                rewardButton.interactable = true;

                rewardButton.GetComponent<Image> ().material = null;
                rewardAnimator.enabled = true;

                glow.SetActive (true);

                rewardImage.color = Color.white;
            } else {
                SetCompleteUI();
            }
        } else {
            Debug.Log(achievementDefinition.titleLocaId);
            icon.gameObject.SetActive(false);
            iconHide.SetActive(true);
            if (hideTextWhenNotUnlocked)
            {
                achievementDefinitionText.text = Localization.Localize(achievementDefinition.unachievedDescription);
            }

        }

        float fillFactor = (float)achievementDefinition.Completion / 100;
        // The width grows from zero with completion: Completion 40 gives a factor of 0.4 and a
        // width of 0.4 times the captured xMax. The height is twice the captured yMax.
        progressionFill.sizeDelta = new Vector2(fillDimension.x * fillFactor, fillDimension.y * 2);

        // The count shown is derived back from the percentage: Completion 50 with an occurrence
        // count of 7 gives 3.5, which Mathf.RoundToInt rounds to 4, shown as 4/7.
        float count = fillFactor * achievementDefinition.occurenceCount;
        achievementCountText.text = Mathf.RoundToInt (count) + "/" + achievementDefinition.occurenceCount;

        rewardAmountText.text = rewardAmountTextGray.text = achievementDefinition.rewardCount.ToString ();
        
        // The container and the button's RectTransform are looked up on each refresh;
        // OnRewardButtonClicked uses both.
        artefactsContainer = FindObjectOfType<ArtefactsContainer> ();
        rewardTransform = rewardButton.GetComponent<RectTransform> ();
    }

    public void OnRewardButtonClicked(bool golden = false) {
        clickEffect.Play();

        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.artefactsCollectSFX, ScriptableObjectSingleton<SoundParameters>.Instance.worldMapAMG);

        // Saving the key marks the reward as claimed; only the key's presence is checked, and the
        // stored 0 is not read.
        PlayerData.SaveInt (achievementDefinition.titleLocaId, 0);

        rewardButton.interactable = false;
        rewardAnimator.Rebind ();
        rewardAnimator.enabled = false;

        glow.SetActive (false);
        
        SetCompleteUI();
        // The golden flag is persisted so ArtefactsContainer shows the golden icon the next time
        // it is enabled.
        PlayerData.SaveInt("ArtefactGolden", golden ? 1 : 0);
        artefactsContainer.PopCristals (rewardTransform, achievementDefinition.rewardCount, golden);
        // This runs after the key is saved, so the container can hide the achievements
        // notification once no completed slot is left unclaimed.
        artefactsContainer.CheckIfAchievementAvailable();
        GameEventSystem.Events.onArtefactsCollected.Invoke ();
    }

    private void SetCompleteUI()
    {
        rewardImage.color = Color.gray;
        rewardAmountText.color = Color.gray;
        validationIcon.SetActive(true);
        var colorBlock = rewardButton.colors;
        // A fully transparent disabled colour keeps the now non-interactable button from being
        // tinted.
        colorBlock.disabledColor = new Color(0f, 0f, 0f, 0f);
        rewardButton.colors = colorBlock;
    }
}
