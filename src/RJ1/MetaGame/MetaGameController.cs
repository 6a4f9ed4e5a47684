/*
 * Drives the meta-game screen, where the player spends collected artefacts to raise god perks. On
 * enable it wires the activation and back buttons, the ring and the god buttons. It also listens
 * for artefact-count changes, finished perk-upgrade effects and perk info requests. Pressing
 * activation runs PopArtefacts, which flies one artefact per unit of perk cost toward the counter;
 * when OnArtefactArrived has counted them all, the system picks a perk, the ring spins to it, and
 * OnRotationFinished raises its level and deducts the cost. Focusing swaps the god buttons for the
 * ring view, and a perk popup unfocuses it again when it closes.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using ELRENOR.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RJ1.MetaGame
{
    internal class MetaGameController : ELRENORMono
    {
        
#region Fields

        [Header("SYSTEM")]
        [SerializeField]
        private MetaGameSystem metaGame;

        [Space(16)]
        [SerializeField]
        private Button activationButton;
        [SerializeField]
        private TextMeshProUGUI priceText;
        [SerializeField]
        private TextMeshProUGUI starsCount;
        [SerializeField]
        private Ring ring;

        [MinMaxRange(0f, 10f)]
        [SerializeField]
        public MinMaxRange rotationDuration;


        [MinMaxRange(0,30)]
        [SerializeField]
        public MinMaxRangeInt numberOfTurns;

        [SerializeField]
        private AnimationCurve[] activationEases;

        [SerializeField]
        private Button backButton;

        [SerializeField]
        public GameObject[] permanentFxPerLevelPrefab;

        [SerializeField]
        public GameObject[] upgradeFxPerLevelPrefab;
        
        [SerializeField]
        public Color[] colorPerLevel = { new Color(0.51317f, 0.2297f, 0.0627f, 0f), Color.cyan, Color.green, Color.yellow };
        
        [SerializeField] 
        public GodPerkInfo[] perkInfos;

        [SerializeField] 
        private PerkPopup perkPopupPrefab;
        
        [SerializeField] 
        private PerkPopup newPerkPopupPrefab;
        
        [SerializeField]
        private PerkPopup upgradePerkPopupPrefab;
        

        [SerializeField] 
        private Color notEnoughArtefactColor = Color.red;

        [SerializeField] 
        private float updateSymbolColorDuration = 0.75f;

        [SerializeField, LocalizedText] 
        public string costText = "GUI_Metagame_ReachStarCount";
        
        [SerializeField, LocalizedText] 
        public string activateText = "GUI_Metagame_Activate";
        
        private TextMeshProUGUI buttonText;

        [SerializeField] 
        private Canvas myCanvas;

        [SerializeField] 
        private GodButton[] godButtons;


        [Space]
        [SerializeField]
        private GameObject[] artefactPrefabs;
        [SerializeField]
        private RectTransform artefactSpawnPosition;
        [Space]
        [SerializeField]
        private float artefactSpawnInterval = 0.5f;

        [Space]
        [SerializeField]
        private RectTransform artefactCounter;
        [SerializeField]
        private ParticleSystem vfxSpawnArtefact;

        private Tween artefactCounterTween;

        /// <summary>
        /// Tracks whether the ring view is focused; FocusOnRing compares against it, so repeated
        /// requests for the same state do nothing.
        /// </summary>
        private bool focused;
        
#endregion
#region Properties

        /// <summary>
        /// Fetches the Animator lazily; Unity's bool conversion is also false for a destroyed
        /// component, so the lookup reruns in that case too.
        /// </summary>
        private Animator animator
        {
            get
            {
                if (!_animator)
                {
                    _animator = GetComponent<Animator>();
                }
                return _animator;
            }
        }
        private Animator _animator;

        /// <summary>Gets the meta game system.</summary>
        /// <value>The system.</value>
        public MetaGameSystem System
        {
            get { return metaGame; }
        }

        /// <summary>Gets the duration of the update symbol color.</summary>
        /// <value>The duration of the update symbol color.</value>
        public float UpdateSymbolColorDuration
        {
            get { return updateSymbolColorDuration; }
        }
#endregion
#region Methods

        /// <summary>
        /// Holds the popup opened by OpenPerkPopup; while it is set, OpenPerkPopup refuses to open
        /// another.
        /// </summary>
        private PerkPopup openedPopup;
        
#region OnEnableMehtods

        private void OnEnable()
        {
            
            SetStarCountText();
            
            activationButton.onClick.AddListener(OnActivationButton);
            ring.InitWith(this);
            
            buttonText = activationButton.GetComponentInChildren<TextMeshProUGUI>();

            backButton.onClick.AddListener(ALSATO.LevelsManifest.LoadWorldMap);

            // isFT stays true only when no god button's perk has a level above 0; in that case the
            // activation button is set up after a 0.5 s delay instead of at once.
            bool isFT = true;
            foreach (var godButton in godButtons)
            {
                if (godButton.symbol.Perk.Level > 0)
                {
                    isFT = false;
                    SetActivationButton();
                    break;
                }
                
            }
            if (isFT)
            {
                Invoke(nameof(SetActivationButton), 0.5f);
            }

            foreach (var godButton in godButtons)
            {
                godButton.Init();
            }
            
            // The listeners below are added inside an event context opened for this object, and
            // OnDisable unregisters this object from all events.
            using var events = GameEventSystem.Context(this);
            
            events.onArtefactsCountChanged.AddListener(OnArtefactsCountChange);
            events.godPerkUpdateFxFinished.AddListener(OnGodPerkUpdated);
            events.godPerkInfoRequested.AddListener(OnGodPerkInfoRequested);
            
            events.onMetaGameOpened.Invoke();

        }

        /// <summary>
        /// Returns the first entry whose godName matches the perk's, or the default value when none
        /// does.
        /// </summary>
        private GodPerkInfo GetPerkInfo(GodPerk perk)
        {
            return perkInfos.FirstOrDefault(info => info.godName == perk.godName);
        }
        
        private void OnGodPerkInfoRequested(GodPerk perk)
        {
            OpenPerkPopup(perk, true, false);
        }

        /// <summary>
        /// Opens at most one popup, and none for a perk below level 1. firstUnlock takes priority
        /// over info; when both are false, the upgrade popup shows the level just reached against
        /// the previous one.
        /// </summary>
        private void OpenPerkPopup(GodPerk perk, bool info, bool firstUnlock)
        {
            if (perk.Level < 1 || openedPopup)
            {
                return;
            }

            if (firstUnlock)
            {
                openedPopup = PopupManager.PopWindow(newPerkPopupPrefab, false);
                openedPopup.InitForUnlock(perk, GetPerkInfo(perk), this);
                return;
            }
            
            if (info)
            {
                openedPopup = PopupManager.PopWindow(perkPopupPrefab, false);
                openedPopup.InitForInfo(perk, GetPerkInfo(perk), this);
                return;
            }

            openedPopup = PopupManager.PopWindow(upgradePerkPopupPrefab, false);
            openedPopup.InitForUpdate(perk, GetPerkInfo(perk), this);


        }

        /// <summary>
        /// Runs when a perk's upgrade effect ends. Level 1 means the perk was just unlocked, so the
        /// unlock popup is shown; any higher level gets the upgrade popup.
        /// </summary>
        private void OnGodPerkUpdated(GodPerk perk)
        {
            SetActivationButton();
            OpenPerkPopup(perk, false, perk.Level == 1);

        }

#endregion
/// <summary>
/// Removes the button listeners OnEnable adds, so each enable cycle leaves a single copy of each.
/// </summary>
private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            activationButton.onClick.RemoveListener(OnActivationButton);
            backButton.onClick.RemoveListener(ALSATO.LevelsManifest.LoadWorldMap);
        }


        private void SetStarCountText()
        {
            starsCount.SetText(metaGame.ArtefactCount.ToString());
        }

        private void OnArtefactsCountChange(int count)
        {
            SetActivationButton();
            SetStarCountText();
        }

        /// <summary>
        /// The button becomes clickable at a fixed threshold of 10 artefacts, while the price label
        /// shows ArtefactsPerPerks. Example: 12 artefacts give a white price and a clickable
        /// button; 7 give notEnoughArtefactColor and a disabled button.
        /// </summary>
        private void SetActivationButton()
        {
            var minimumCost = 10;
            bool enoughStar = metaGame.ArtefactCount >= minimumCost;
            activationButton.interactable = enoughStar;
            priceText.SetText(metaGame.ArtefactsPerPerks.ToString());
            
            priceText.color = enoughStar ? Color.white : notEnoughArtefactColor;

            // fullyUnlocked ends true only when every perk is at level 3. The first lower perk
            // stops the loop with false, and an empty perk list also leaves it false. Once hidden,
            // the button is not shown again by this method.
            bool fullyUnlocked = false;
            foreach (var perk in metaGame.perks)
            {
                if (perk.Level != 3)
                {
                    fullyUnlocked = false;
                    break;
                }

                fullyUnlocked = true;
            }

            if (fullyUnlocked)
            {
                activationButton.gameObject.SetActive(false);
            }
            
        }

        /// <summary>
        /// The button is disabled first so the artefact sequence cannot start twice;
        /// artefactArrived restarts the count that OnArtefactArrived compares with the cost.
        /// </summary>
        private void OnActivationButton()
        {
            artefactArrived = 0;
            activationButton.interactable = false;
            StartCoroutine(PopArtefacts());
        }


        /// <summary>
        /// Invoked by the ring once it has spun to the selected perk. Lowering ArtefactCount
        /// through its setter raises onArtefactsCountChanged, which refreshes the button and the
        /// star text here through OnArtefactsCountChange.
        /// </summary>
        private void OnRotationFinished(GodPerk perk)
        {
            perk.Level++;
            metaGame.ArtefactCount -= metaGame.ArtefactsPerPerks;
        }

        /// <summary>Gets the rotation ease.</summary>
        /// <returns>The rotation ease.</returns>
        public AnimationCurve GetRotationEase()
        {
            return activationEases.GetElementAtRandomIndex();
        }

        /// <summary>
        /// Spawns ArtefactsPerPerks artefacts, waiting artefactSpawnInterval before each, so with a
        /// cost of 10 and the 0.5 s default the last one spawns 5 s after the press. The counter
        /// text counts down from a local copy, and the stored ArtefactCount is left untouched until
        /// OnRotationFinished.
        /// </summary>
        private IEnumerator PopArtefacts()
        {
            int temporaryArtefactCount = metaGame.ArtefactCount;
            for (int i = 0; i < metaGame.ArtefactsPerPerks; i++)
            {
                yield return new WaitForSeconds(artefactSpawnInterval);

                starsCount.SetText((--temporaryArtefactCount).ToString());

                // Completing the previous punch before starting a new one keeps overlapping
                // punches from stacking on the counter's scale.
                if (artefactCounterTween != null)
                {
                    artefactCounterTween.Complete();
                    artefactCounterTween = null;
                }
                
                artefactCounterTween = artefactCounter.DOPunchScale(Vector3.one * 0.05f, 0.2f, 10);


                // Even iterations use the first prefab and odd ones the second, so the array needs
                // at least two entries whenever the cost is above 1.
                GameObject prefab = i % 2 == 0 ? artefactPrefabs[0] : artefactPrefabs[1];
                var newCristal = Instantiate(prefab, artefactSpawnPosition);
                var cristalTransform = newCristal.GetComponent<RectTransform>();
                cristalTransform.anchoredPosition = Vector2.zero;
                cristalTransform.localScale = Vector3.one * 0.15f;
                
                cristalTransform.DOScale(Vector3.one * 0.41f, 0.2f);
                // The path tween jumps to waypoint 1 before playing; on completion it reports the
                // arrival and destroys the artefact.
                var tween = newCristal.GetComponent<DOTweenPath>().GetTween();
                tween.GotoWaypoint(1, false);
                tween.Play();
                tween.OnComplete(() =>
                {
                    OnArtefactArrived();
                    Destroy(newCristal);
                });
            }
        }

        private int artefactArrived;

        /// <summary>
        /// Each artefact's path completion lands here. When the count equals the cost, a perk is
        /// picked, the ring spins to it and the view focuses on the ring. If SelectRandomPerk
        /// returns null, no spin or focus happens.
        /// </summary>
        private void OnArtefactArrived()
        {
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<ALSATO.SoundParameters>.Instance.artefactGainSFX, ScriptableObjectSingleton<ALSATO.SoundParameters>.Instance.worldMapAMG);
            artefactArrived++;
            ring.OnArtefactArrived();

            if (artefactArrived == metaGame.ArtefactsPerPerks)
            {
                var newPerk = metaGame.SelectRandomPerk();
                if (newPerk == null)
                {
                    return;
                }
                ring.ActivatePerk(newPerk, () =>
                {
                    OnRotationFinished(newPerk);
                });
                FocusOnRing(true);
            }
        }

        /// <summary>
        /// Toggles each god button in turn with 0.05 s before each, so the last of n buttons
        /// changes after n × 0.05 s, for example 0.2 s for four.
        /// </summary>
        private IEnumerator ShowGodButtons(bool show)
        {
            foreach (var godButton in godButtons)
            {
                yield return new WaitForSeconds(0.05f);
                godButton.ToggleShow(show);
            }
        }

        /// <summary>
        /// Unfocusing hides the ring's god rays before the state flips. The god buttons are shown
        /// when unfocused and hidden when focused, and the animator gets the "Focus" or "UnFocus"
        /// trigger to match.
        /// </summary>
        private void FocusOnRing(bool focus)
        {
            if (focus == focused)
            {
                return;
            }
            
            if (!focus)
            {
                ring.HideGodRays();
            }
            this.focused = focus;
            StartCoroutine(ShowGodButtons(!focus));
            animator.SetTrigger(focus ? "Focus" : "UnFocus");
        }

        /// <summary>Delayed focuses the ring.</summary>
        /// <param name="focus">True to focus.</param>
        /// <param name="delay">The delay.</param>
        public void DelayedFocus(bool focus, float delay = 0f)
        {
            StartCoroutine(DelayedFocusCoroutine(focus, delay));
        }

        private IEnumerator DelayedFocusCoroutine(bool focus, float delay = 0f)
        {
            yield return new WaitForSeconds(delay);
            FocusOnRing(focus);
        }

#endregion
    }
}
