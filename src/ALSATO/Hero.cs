/*
 * The player's character. A click on a game button (or an objective's objectiveClicked) sends it there: it walks
 * to the button and runs the states the button gives. A new request waits for the work under way (an objective's
 * work stops early when another request is queued); each work finished moves it on. It holds the inventory the tray
 * shows, made for each level with the level's tray size, and counts its service chain: the customers served while
 * no customer loses a heart. It is built in its own look and dressed in its outfit, shoes and hat.
 */
using ALSATO.LevelScheduling;
using ALSATO.StateParams;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class Hero : CharacterBehaviour
    {
        static Hero instance;

        [SerializeField] int inventoryCapacity = 6;
        public bool aCustomerIsSelected;

        [Header("Appearance")]
        [SerializeField] CharacterBuilder characterBuilder;
        [SerializeField] CharacterBuilder.BuildParameters appearance;
        [SerializeField] string outfit;
        [SerializeField] string shoes;
        [SerializeField] string hat;

        Inventory inventory;
        int serviceChainCombo;

        public static Hero Instance => instance ? instance : (instance = FindObjectOfType<Hero>());

        public Inventory Inventory => inventory ?? (inventory = CreateInventory(LevelScheduler.Exists() ? LevelScheduler.Instance.CurrentLevel : null));

        // The builder names a character after its body type: the hero keeps its own name.
        void Awake()
        {
            if (characterBuilder)
            {
                string heroName = name;
                appearance.SetGameObject(gameObject);
                characterBuilder.Build(ref appearance, transformCached.position);
                name = heroName;
            }
            CustomizableCharacter dressing = GetComponent<CustomizableCharacter>();
            if (dressing)
            {
                dressing.SetOutfit(outfit);
                dressing.SetShoes(shoes);
                dressing.SetHat(hat);
                dressing.ShowOutline(false);
            }
        }

        void OnEnable()
        {
            instance = this;
            using (var events = GameEventSystem.Context(this))
            {
                events.levelLoaded.AddListener(level => inventory = CreateInventory(level));
                events.objectiveClicked.AddListener(WorkOn);
                events.workFinished.AddListener(button => NextState());
                events.moodDecreased.AddListener(customer => serviceChainCombo = 0);
            }
        }

        void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        Inventory CreateInventory(Level level)
        {
            serviceChainCombo = 0;
            return new Inventory(level is CustomerLevel customerLevel ? customerLevel.traySize : 0, inventoryCapacity);
        }

        public void WorkOn(GameButton button)
        {
            currentStation = button as Station;
            EnqueueStateParam(new MoveToParam(button));
            foreach (BaseParam step in button.CreateStateParams())
            {
                EnqueueStateParam(step);
            }
            if (!Character.work && !Character.run)
            {
                NextState();
            }
        }

        public void IncreaseServiceChainCombo(Customer customer)
        {
            serviceChainCombo++;
            GameEventSystem.Events.productServed.Invoke(new IntAndCustomer { serviceChainCombo = serviceChainCombo, customer = customer });
        }
    }
}
