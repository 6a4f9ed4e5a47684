/*
 * A clickable object of the level (station, item, objective...). The pointer events of its Pointable call the
 * virtual OnPointer* and OnClicked; a click raises gameButtonClicked and, when CanHeroWorkOnButton allows it, sends
 * the hero there to run the states that CreateStateParams gives. The hero stands at the nearest of heroPoints.
 * OnWorkFinished is called on every workFinished. It is also an upgradable object of the shop: each upgrade bought
 * changes its sprite and outline and switches named children on or off.
 */
using System.Collections.Generic;
using ALSATO.StateParams;
using ELRENOR;
using UnityEngine;
using UnityEngine.Audio;

namespace ALSATO
{
    public class GameButton : ELRENORMono, IUpgradable, ICharacterDestination
    {
        /// <summary>
        /// Source of the pointer callbacks. Without it, nothing in this class hooks OnClicked or
        /// the hover handlers to input.
        /// </summary>
        public Pointable pointable;
        /// <summary>
        /// Candidate standing spots. GetNearestCharacterPoint picks among them, and builds a point
        /// at the button itself when this is null or empty.
        /// </summary>
        public AnchorReference heroPoints;
        /// <summary>
        /// Only the first entry is ever read, through hintPoint.
        /// </summary>
        [SerializeField] AnchorReference hintPoints;
        /// <summary>
        /// Handed to the default CreateStateParams. An override that builds its own params may
        /// ignore it.
        /// </summary>
        public TimedAnimation workAnimation;
        public SFX clickSFX;
        public AudioMixerGroup audioMixerGroup;
        /// <summary>
        /// Optional: every use is null-checked, so a button without it just skips the emission
        /// fades and the visibility changes.
        /// </summary>
        public SimpleInstancedMaterialControl materialControler;

        [Header("Shop")]
        [SerializeField] List<ShopUpgrade> availableUpgrades = new List<ShopUpgrade>();
        [SerializeField] Sprite shopOutlineSprite;
        [SerializeField] Vector2 shopOutlinePosition;
        [SerializeField] Vector2 shopPriceTagPosition;

        /// <summary>
        /// Shared flag for the upgrade helpers: ApplyUpgradeLevel hands it by ref, so
        /// Upgrades.ApplyLevel can set it, and ResetUpgrade passes its current value to
        /// Upgrades.Reset.
        /// </summary>
        bool originalsKept;

        // Where the hint arrow points at, if set.
        public AnchorPoint hintPoint => hintPoints != null && hintPoints.Count > 0 ? hintPoints[0] : null;

        protected virtual void OnEnable()
        {
            // Registered with this as owner, the same key OnDisable passes to
            // UnregisterFromAllEvents.
            GameEventSystem.Events.workFinished.AddListener(OnWorkFinished, this);
            if (pointable)
            {
                // These listeners carry no owner, so OnDisable removes each one by hand. Pairing
                // OnEnable with OnDisable keeps one registration per enable.
                pointable.OnPointerClicked.AddListener(OnClicked);
                pointable.OnPointerEnter.AddListener(OnPointerEnter);
                pointable.OnPointerExit.AddListener(OnPointerExit);
                pointable.OnPointerPressed.AddListener(OnPointerPressed);
                pointable.OnPointerReleased.AddListener(OnPointerReleased);
            }
        }

        protected virtual void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            if (pointable)
            {
                pointable.OnPointerClicked.RemoveListener(OnClicked);
                pointable.OnPointerEnter.RemoveListener(OnPointerEnter);
                pointable.OnPointerExit.RemoveListener(OnPointerExit);
                pointable.OnPointerPressed.RemoveListener(OnPointerPressed);
                pointable.OnPointerReleased.RemoveListener(OnPointerReleased);
            }
        }

        public virtual void OnClicked()
        {
            // The event and the click sound happen on every click, even when no hero is sent.
            GameEventSystem.Events.gameButtonClicked.Invoke(this);
            OnClickedSFX();
            Hero hero = Hero.Instance;
            if (hero && CanHeroWorkOnButton(hero))
            {
                // WorkOn queues a move to this button and then the params from CreateStateParams.
                hero.WorkOn(this);
            }
        }

        public void OnClickedSFX()
        {
            if (clickSFX)
            {
                SFXSingletonPlayer.StaticPlay(clickSFX, audioMixerGroup);
            }
        }

        public virtual void OnPointerEnter()
        {
            if (materialControler)
            {
                materialControler.FadeInEmission();
            }
        }

        public virtual void OnPointerExit()
        {
            if (materialControler)
            {
                materialControler.FadeOutEmission();
            }
        }

        public virtual void OnPointerPressed()
        {
        }

        public virtual void OnPointerReleased()
        {
        }

        /// <summary>
        /// By default any existing hero may come, as long as this component is active and enabled.
        /// </summary>
        public virtual bool CanHeroWorkOnButton(Hero hero) => hero && isActiveAndEnabled;

        // What the hero does once at the button.
        public virtual BaseParam[] CreateStateParams()
        {
            // One work state at this button, played with workAnimation.
            return new BaseParam[] { new WorkStateParam<GameButton>(this) { timedAnimation = workAnimation } };
        }

        /// <summary>
        /// Called for every workFinished raised, whichever button finished. An override that cares
        /// only about this button must compare the argument with this.
        /// </summary>
        protected virtual void OnWorkFinished(GameButton button)
        {
        }

        // The nearest hero point, or the button's own place when it has none.
        public virtual AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
        {
            AnchorPoint nearest = null;
            // Distances are measured from the character, or from the button itself when no
            // character is given.
            Vector3 from = character ? character.transformCached.position : transformCached.position;
            // The null check sits in the loop condition, so a null heroPoints skips the loop and
            // falls through to the fallback.
            for (int i = 0; heroPoints != null && i < heroPoints.Count; i++)
            {
                // Squared lengths keep the same order as real distances without a square root. For
                // example, from (0,0,0) the points (3,4,0) and (1,1,0) give 25 and 2, so the
                // second one wins. On a tie, the earlier point stays.
                if (nearest == null || (heroPoints[i].WorldPosition - from).sqrMagnitude < (nearest.WorldPosition - from).sqrMagnitude)
                {
                    nearest = heroPoints[i];
                }
            }
            if (nearest == null)
            {
                // With a PlaneProj, the fallback point is built from the button's screen position;
                // without one, from its raw world position. A new point is made on each such call.
                PlaneProj proj = Singleton<PlaneProj>.Instance;
                nearest = new AnchorPoint();
                nearest.Initialize(proj ? proj.WorldToScreen(transformCached.position) : transformCached.position, proj);
            }
            return nearest;
        }

        public void EnableHitbox(bool enable)
        {
            // The true argument includes inactive children, so hidden hitboxes are switched too.
            foreach (Collider2D hitbox in GetComponentsInChildren<Collider2D>(true))
            {
                hitbox.enabled = enable;
            }
        }

        public void MaterialControlerShowObject()
        {
            if (materialControler)
            {
                materialControler.ShowObject();
            }
        }

        public void MaterialControlerSetObjectVisibility(bool visible)
        {
            if (materialControler)
            {
                materialControler.SetObjectVisibility(visible);
            }
        }

        #region IUpgradable
        public List<ShopUpgrade> AvailableUpgrades { get => availableUpgrades; set => availableUpgrades = value; }
        /// <summary>
        /// Not serialized, so it starts at 0 on each load until an upgrade level is set.
        /// </summary>
        public int CurrentUpgradeLevel { get; set; }
        public Sprite ShopOutlineSprite { get => shopOutlineSprite; set => shopOutlineSprite = value; }
        public Vector2 ShopOutlinePosition { get => shopOutlinePosition; set => shopOutlinePosition = value; }
        public Vector2 ShopPriceTagPosition { get => shopPriceTagPosition; set => shopPriceTagPosition = value; }
        public Sprite OriginalSprite { get; set; }
        public Sprite OriginalOutlineSprite { get; set; }

        /// <summary>
        /// Looked up on each access. It is null when the object has no SpriteRenderer.
        /// </summary>
        SpriteRenderer Renderer => GetComponent<SpriteRenderer>();

        /// <summary>
        /// With 2 upgrades, levels 2 and above count as full. An empty list counts as fully
        /// upgraded already at level 0.
        /// </summary>
        public bool FullyUpgraded() => CurrentUpgradeLevel >= availableUpgrades.Count;

        // The buttons are in the level from the start; upgrades only improve them.
        public bool IsAvailableForGameplay() => true;

        public GameObject GetGameObject() => gameObject;

        public SimpleInstancedMaterialControl GetMaterialControler() => materialControler;

        public virtual void ApplyUpgradeLevel(int upgrade) => Upgrades.ApplyLevel(this, Renderer, ref originalsKept, upgrade);

        /// <summary>
        /// Only changes visibility through the material controller, so it does nothing without one.
        /// </summary>
        public void DisplayUpgradable(bool display = true)
        {
            MaterialControlerSetObjectVisibility(display);
        }

        public void ResetUpgrade() => Upgrades.Reset(this, Renderer, originalsKept);

        public string GetIdentifier() => Upgrades.Identifier(transformCached);
        #endregion
    }
}
