/*
 * Plays levels 2 and 3 of the first location through the test player. The tests cover the shop
 * before a shift, the hero's tray of products, products made, cooked or restocked at their
 * buttons, hints, and the checkout combo. Here StartLevel opens the shop by default and adds half
 * a second of waiting; tests that go straight to the shift pass true. Serve and Work wrap common
 * player steps and wait for the game's answer. Listeners are owned by the test and removed in
 * Dispose, before the base class resets the engine and deletes the saved data.
 */
using System.Linq;
using ALSATO;
using ALSATO.LevelScheduling;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : PlayerTest, System.IDisposable
    {
        /// <summary>
        /// Because the class lists IDisposable again, this method replaces the base one as the
        /// interface's Dispose, so listeners are removed before the base reset runs.
        /// </summary>
        public new void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        // Starts a level as the world map's Play button does, from the main scene.
        new static void StartLevel(int number, bool skipShop = false)
        {
            PlayerTest.StartLevel(number, skipShop);
            // The extra half second lets the shop or the level appear before the test looks for
            // it.
            Player.Wait(0.5f);
        }

        static int Coins => Currency.GetAvailableAmount(Currency.eCurrency.coin);

        static T Find<T>(string path) where T : Component => Player.Find(path).GetComponent<T>();

        /// <summary>
        /// Single fails unless exactly one shop button sells the named upgradable, so it can only
        /// be used while that button exists.
        /// </summary>
        static ShopButton ShopButtonOf(string upgradable) =>
            Object.FindObjectsOfType<ShopButton>().Single(b => b.upgradable.GetGameObject().name == upgradable);

        const string Popup = "MainCanvas/BuyUpgradePopup(Clone)";

        [Fact]
        public void Level2OpensTheShop_AnUpgradeIsInspectedBoughtOrRefused_PlayLeaves_TheNextVisitKeepsIt()
        {
            // 15 coins are enough for the towel shelf's first level at 10, but not for its second
            // at 30.
            Currency.Earn(Currency.eCurrency.coin, 15);
            StartLevel(2);
            Assert.True(Find<Canvas>("Shop").enabled);
            Assert.Equal("02", Find<TMPro.TextMeshProUGUI>("Shop/Level").text);
            Assert.Equal("15", Find<TMPro.TextMeshProUGUI>("Shop/Coins").text);
            Assert.Equal(2, Object.FindObjectsOfType<ShopButton>().Length);
            // Ordered by tenths of their depths: the nearer plant (1.78) over the towels (2.67).
            Assert.Equal((-17, -26), (ShopButtonOf("Plant").GetComponent<Canvas>().sortingOrder, ShopButtonOf("Towels").GetComponent<Canvas>().sortingOrder));
            Assert.False(LevelScheduler.Instance.IsInGamePlay());

            Player.Tap(Camera.main.WorldToScreenPoint(ShopButtonOf("Towels").upgradable.ShopPriceTagPosition)); // where the shelf's tag is drawn
            Player.Wait(1f);
            Assert.Equal("A bigger towel shelf", Find<TMPro.TextMeshProUGUI>(Popup + "/Title").text);
            Assert.Equal("10", Find<TMPro.TextMeshProUGUI>(Popup + "/Price").text);
            GameObject boughtVFX = ShopButtonOf("Towels").transform.Find("BoughtVFX").gameObject;
            // Buying spends 10 of the 15 coins, shows the bought effect, swaps the shelf sprite
            // and saves the purchase under Location1_Purchases.
            Player.Click(Popup + "/Buy");
            Player.Wait(1f);
            Assert.True(boughtVFX.activeSelf);
            Assert.Equal(5, Coins);
            Assert.Equal("5", Find<TMPro.TextMeshProUGUI>("Shop/Coins").text);
            Assert.Equal("towels_shelf2", Find<SpriteRenderer>("Products/Towels").sprite.name);
            // The saved entry is the product's path and its level, joined by a semicolon.
            Assert.Contains("Products/Towels;1", PlayerData.LoadString("Location1_Purchases", ""));

            Player.Wait(1f);
            Assert.False(boughtVFX.activeSelf); // the bought effect leaves after its time
            // The second level costs 30: the popup greys Buy out, and the shop itself refuses.
            Player.Click(ShopButtonOf("Towels").transform.Find("PriceTag").gameObject);
            Player.Wait(1f);
            Assert.False(Find<Button>(Popup + "/Buy").interactable);
            // Called directly, the shop also refuses: the coins stay at 5 and the level stays at
            // 1.
            Shop.Instance.BuyUpgradeFromShopButton(ShopButtonOf("Towels"));
            Assert.Equal((5, 1), (Coins, ShopButtonOf("Towels").upgradable.CurrentUpgradeLevel));

            // Play closes the popup and the shop canvas and starts the shift in the Location1
            // scene.
            Player.Click("Shop/Play");
            Player.Wait(1f);
            Assert.Null(Player.Find(Popup));
            Assert.False(Find<Canvas>("Shop").enabled);
            Assert.True(LevelScheduler.Instance.IsInGamePlay());
            Assert.Equal("Location1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name); // customers come into the location

            // Restarting the level must not leave a second shop or extra shop buttons.
            LevelScheduler.RestartLevel();
            Player.Wait(1f);
            Assert.Single(Object.FindObjectsOfType<Shop>());
            Assert.Equal(2, Object.FindObjectsOfType<ShopButton>().Length);

            // After a program restart the purchase is read back: the shelf keeps its second
            // sprite, and its tag shows the next price, 30.
            Restart();
            StartLevel(2);
            Assert.Equal("towels_shelf2", Find<SpriteRenderer>("Products/Towels").sprite.name);
            Assert.Equal(1, ShopButtonOf("Towels").upgradable.CurrentUpgradeLevel);
            Assert.Equal("30", ShopButtonOf("Towels").transform.Find("PriceTag/Price").GetComponent<TMPro.TextMeshProUGUI>().text);
        }

        [Fact]
        public void Level1HasNoShop_ItsShiftStartsAfterTheIntro()
        {
            // The shop is asked for here, yet level 1's shift starts on its own within six
            // seconds.
            StartLevel(1);
            Assert.True(Player.WaitUntil(() => LevelScheduler.Instance.IsInGamePlay(), 6f));
            Assert.False(Find<Canvas>("Shop").enabled);
            Assert.False(Player.Find("Products/Towels")); // shown from level 2 on
        }

        [Fact]
        public void ShopCheats_BuyEverythingThenResetRefunds()
        {
            StartLevel(2);
            // Coins are 0 both before and after buying everything, and no shop button is left;
            // ShopReset then pays out the refund and restores the first sprites and both buttons.
            Shop.ShopBuyEverything();
            Player.Frame();
            Assert.Empty(Object.FindObjectsOfType<ShopButton>());
            Assert.Equal("towels_shelf3", Find<SpriteRenderer>("Products/Towels").sprite.name);
            Assert.Equal("plant2", Find<SpriteRenderer>("Products/Plant").sprite.name);
            Assert.Equal(0, Coins);
            Shop.ShopReset();
            Assert.Equal(10 + 30 + 10 + 30, Coins); // every level bought is refunded
            Assert.Equal("towels_shelf1", Find<SpriteRenderer>("Products/Towels").sprite.name);
            Assert.Equal("plant0", Find<SpriteRenderer>("Products/Plant").sprite.name);
            Assert.Equal(2, Object.FindObjectsOfType<ShopButton>().Length);
            // The purchases entry is cleared to an empty string rather than removed, since the
            // default "x" is not returned.
            Assert.Equal("", PlayerData.LoadString("Location1_Purchases", "x"));
        }

        /// <summary>
        /// The hero's inventory, whose slots the tray items show.
        /// </summary>
        static Inventory Inventory => Hero.Instance.Inventory;

        /// <summary>
        /// Finds the tray item that shows the inventory slot at the given index.
        /// </summary>
        static TrayItemUI TrayItemOf(int slot) =>
            Object.FindObjectsOfType<TrayItemUI>().Single(t => t.GetSlot() == Inventory.GetSlotAt(slot));

        /// <summary>
        /// Returns the first active customer whose current order is for the named service, or null
        /// if there is none.
        /// </summary>
        static Customer CustomerAsking(string service) =>
            CustomerSpawner.Instance.activeCustomers.FirstOrDefault(c => c.currentOrder != null && c.currentOrder.service.name == service);

        [Fact]
        public void AProductFliesToTheTray_IsServedAtTheStation_OnlyOnceHeld()
        {
            // Goes straight to the shift: the tray has 3 slots and 6 TrayItemUI objects.
            StartLevel(2, true);
            Assert.Equal(3, Player.Find("Tray/Slots").transform.childCount);
            Assert.Equal(6, Object.FindObjectsOfType<TrayItemUI>().Length);

            // Waits for a towel customer whose balloon is up, then waits one more second before
            // using it.
            Player.WaitUntil(() => CustomerAsking("TowelRequest") && CustomerAsking("TowelRequest").Character.Balloon);
            Player.Wait(1f);
            Customer customer = CustomerAsking("TowelRequest");
            // Clicking the balloon and then the massage table sends the customer there, after
            // which it asks for its service.
            Player.Click(customer.Character.Balloon.gameObject);
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(customer.IsAskingForService));
            Player.Click("Location1/MassageTable"); // no towel yet: the request is not served
            Player.Wait(2f);
            Assert.True(customer.IsAskingForService());

            // Clicking the towels reserves slot 0 at once, before the flying product reaches the
            // tray.
            Player.Click("Products/Towels");
            Assert.True(Inventory.GetSlotAt(0).IsReserved());
            ProductToInventory flight = null;
            // The assignment inside the wait keeps the flight object for the position check that
            // follows.
            Assert.True(Player.WaitUntil(() => flight = Object.FindObjectOfType<ProductToInventory>()));
            Vector2 product = Camera.main.WorldToScreenPoint(Player.Find("Products/Towels").transform.position);
            Assert.Equal(product, (Vector2)flight.transform.position); // it starts at the product
            Assert.True(Player.WaitUntil(() => Inventory.Contains(Resources.Load<Product>("Scenes/Location1/Products/Towel"))));
            Assert.True(Player.WaitUntil(() => !Object.FindObjectOfType<ProductToInventory>()));
            Assert.Equal("product_towel", TrayItemOf(0).productImage.overrideSprite.name);
            Assert.Equal(Color.white, TrayItemOf(0).productImage.color);
            // Taking one towel leaves 1 on the shelf, and the stock label shows it.
            Assert.Equal(1, Find<ProductButton>("Products/Towels").CurrentQuantity);
            Assert.Equal("1", Find<TMPro.TextMeshPro>("Products/Towels/Stock").text);

            // Holding the towel, the click serves the request: the customer moves on to asking for
            // checkout, and the towel leaves slot 0.
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(() => customer.GetCurrentStateType() == typeof(ALSATO.States.AskForCheckoutState)));
            Assert.True(Inventory.GetSlotAt(0).IsEmpty());
        }

        // Clicks a button and waits for the hero's work on it.
        void Work(string button)
        {
            bool done = false;
            // done is set when a workFinished event's name matches the last path segment, so
            // "Products/Towels/Extra" matches an object named Extra.
            GameEventSystem.Events.workFinished.AddListener(b => done |= button.EndsWith("/" + b.name), this);
            Player.Click(button);
            Assert.True(Player.WaitUntil(() => done));
            Player.Wait(1f);
        }

        [Fact]
        public void Ingredients_InOrder_MakeTheCompound_AThrownProductLeavesTheTray()
        {
            StartLevel(1, true); // the tray of a level played before lays it out the same
            StartLevel(2, true);
            var balm = Resources.Load<Product>("Scenes/Location1/Products/Balm");
            // Herbs alone make no balm; oil worked after them does.
            Work("Products/Herbs");
            Assert.False(Inventory.Contains(balm));
            Work("Products/Oil");
            Assert.True(Inventory.Contains(balm));

            // Waits up to 10 seconds for the first objective card to reach its Closed state, so
            // that the cards do not take the tap below.
            Assert.True(Player.WaitUntil(() => Player.Find("GameBar/Objectives/Card1")?.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Closed") == true, 10f));
            Player.Wait(1f); // the missions' black fade is gone
            Vector2 item = Player.ScreenPoint(TrayItemOf(0).gameObject);
            // The tray item must lie on screen for the tap to reach it.
            Assert.InRange(item.y, 0f, Screen.height);
            // Tapping the tray item throws the balm away and leaves slot 0 empty.
            Player.Tap(item);
            Player.Wait(1f);
            Assert.False(Inventory.Contains(balm));
            Assert.True(Inventory.GetSlotAt(0).IsEmpty());
        }

        [Fact]
        public void QuickClicksAreWorkedInTurn_ThreeSoapsFillTheTrayAndAFourthIsRefused_HerbsThenOilMakeABalm()
        {
            StartLevel(2, true);
            var full = new System.Collections.Generic.List<Product>();
            GameEventSystem.Events.inventoryFull.AddListener(p => full.Add(p), this);
            var soap = Resources.Load<Product>("Scenes/Location1/Products/Soap");
            // Four quick clicks are made on soap. inventoryFull has already fired once before the
            // first three soaps land, so the fourth is refused at once.
            for (int i = 0; i < 4; i++)
            {
                Player.Click("Products/Soap");
            }
            Assert.Single(full);
            Assert.True(Player.WaitUntil(() => Enumerable.Range(0, 3).All(i => Inventory.GetSlotAt(i).IsFull() && Inventory.GetSlotAt(i).GetPreviewSprite() == soap.sprite)));
            // Each click goes to whichever tray item shows slot 0, throwing the soaps away one by
            // one.
            for (int i = 0; i < 3; i++)
            {
                Player.Click(TrayItemOf(0).gameObject);
                Player.Wait(1f);
            }

            // Herbs and then oil, clicked without waiting, still make a balm, so quick clicks are
            // worked in turn.
            Player.Click("Products/Herbs");
            Player.Click("Products/Oil");
            Assert.True(Player.WaitUntil(() => Inventory.Contains(Resources.Load<Product>("Scenes/Location1/Products/Balm"))));
        }

        [Fact]
        public void TheCookedItemIsTakenWhenReady_AnEmptyItemIsRestocked_AFullTrayBlinks()
        {
            StartLevel(2, true);
            var full = new System.Collections.Generic.List<Product>();
            GameEventSystem.Events.inventoryFull.AddListener(p => full.Add(p), this);
            Work("Products/Kettle");
            // Counting starts here so that the first kettle work, which starts the tea, is not
            // counted.
            int mistakes = 0;
            GameEventSystem.Events.heroMistake.AddListener(b => mistakes++, this);
            Work("Products/Kettle"); // more leaves while the tea cooks are a mistake that spoils it
            Assert.Equal(1, mistakes);
            var teapot = Find<SelfCookingItemButton>("Products/Teapot");
            // After the spoiled tea the teapot can cook again; a third kettle work starts it, and
            // CanCook turns false.
            Assert.True(teapot.CanCook());
            Work("Products/Kettle");
            Assert.False(teapot.CanCook());
            // The teapot test below sees the tea ready after this same 3.5 second wait.
            Player.Wait(3.5f);
            Work("Products/Teapot");
            Assert.True(Inventory.Contains(Resources.Load<Product>("Scenes/Location1/Products/Tea")));

            // Taking two towels empties the shelf: the stock label goes blank and its sprite
            // becomes stock_empty.
            Work("Products/Towels");
            Work("Products/Towels");
            Assert.Equal(0, Find<ProductButton>("Products/Towels").CurrentQuantity);
            Assert.Equal("", Find<TMPro.TextMeshPro>("Products/Towels/Stock").text);
            Assert.Equal("stock_empty", Find<SpriteRenderer>("Products/Towels/Stock").sprite.name);
            // The tray's parked items stand over the cupboard's right half and take no tap.
            Player.Tap(Player.ScreenPoint(Player.Find("Products/Cupboard")) + new Vector2(40, 0));
            // The shelf back at 2 shows that the tap reached the cupboard.
            Assert.True(Player.WaitUntil(() => Find<ProductButton>("Products/Towels").CurrentQuantity == 2));
            Assert.Equal(("2", "stock_filled"), (Find<TMPro.TextMeshPro>("Products/Towels/Stock").text, Find<SpriteRenderer>("Products/Towels/Stock").sprite.name));

            // Tea and two towels fill the three slots, so soap is refused, inventoryFull fires
            // once, and the tray plays its InventoryFull state.
            Player.Click("Products/Soap");
            Assert.Single(full);
            Assert.True(Find<Animator>("Tray").GetCurrentAnimatorStateInfo(0).IsName("InventoryFull"));
        }
        [Fact]
        public void TheTeapotShowsTheTeaCookingThenReady_TheTeaLeftReadyBurns_ThenTheTeapotIsEmpty()
        {
            StartLevel(2, true);
            var burnt = new System.Collections.Generic.List<LootObject>();
            // decay reports each spoiled loot object.
            GameEventSystem.Events.decay.AddListener(burnt.Add, this);
            Work("Products/Kettle");
            var teapot = Find<SpriteRenderer>("Products/Teapot");
            // The teapot goes from cooking, to ready after 3.5 seconds, to burnt within 3 more;
            // the decay event follows within 6.
            Assert.Equal("teapot_cooking", teapot.sprite.name);
            Player.Wait(3.5f);
            Assert.Empty(burnt); // ready, for a while
            Assert.Equal("teapot_ready", teapot.sprite.name);
            Assert.True(Player.WaitUntil(() => teapot.sprite.name == "teapot_burnt", 3f));
            Assert.True(Player.WaitUntil(() => burnt.Count > 0, 6f));
            Assert.Equal("Tea", burnt.Single().product.name);
            // Clicking the burnt teapot gives the hero nothing, so slot 0 stays empty.
            Player.Click("Products/Teapot");
            Player.Wait(2f);
            Assert.True(Inventory.GetSlotAt(0).IsEmpty());
        }

        [Fact]
        public void TheBiggerTowelShelfHoldsTwoTowelsMore_TheCupboardRestocksThem()
        {
            // 10 coins pay for exactly the shelf's first upgrade.
            Currency.Earn(Currency.eCurrency.coin, 10);
            StartLevel(2);
            Shop.Instance.BuyUpgradeFromShopButton(ShopButtonOf("Towels"));
            Player.Click("Shop/Play");
            Player.Wait(1f);
            // The bought shelf adds an Extra product button holding 2 towels, next to the 2 of the
            // first.
            var extra = Find<ProductButton>("Products/Towels/Extra");
            Assert.Equal((2, 2), (Find<ProductButton>("Products/Towels").CurrentQuantity, extra.CurrentQuantity));
            Work("Products/Towels/Extra");
            Assert.True(Inventory.Contains(Resources.Load<Product>("Scenes/Location1/Products/Towel")));
            Assert.Equal("1", Find<TMPro.TextMeshPro>("Products/Towels/Extra/Stock").text);
            // Working the cupboard refills Extra from 1 back to 2.
            Work("Products/Cupboard");
            Assert.Equal(2, extra.CurrentQuantity);
        }

        [Fact]
        public void TheMissionHintWaitsForItsClick_ThenTheArrowPointsAtTheStationAsked_TheProductAsked_TheRestockOfAnEmptyItem_FromLevel3()
        {
            StartLevel(3, true);
            var arrow = Find<SpriteRenderer>("Products/HintManager/Arrow");
            Transform hint = Player.Find("Products/HintManager").transform;
            // First the crate's mission: its hint (the objective's own, no arrow) until it is clicked.
            MissionHint mission = HintManager.Instance.GetHints().OfType<MissionHint>().Single();
            // Within 10 seconds the mission hint wants to show; it points at the push objective,
            // and the arrow stays off.
            Assert.True(Player.WaitUntil(mission.WantToShowHint, 10f));
            Assert.Same(Object.FindObjectOfType<PushObjective>(), mission.GetGameButtonHint());
            Assert.False(arrow.enabled);
            // Clicking the objective makes the mission hint stop wanting to show at once.
            Player.Click("Objectives/PushCrate");
            Assert.False(mission.WantToShowHint());
            Assert.True(Player.WaitUntil(() => CustomerAsking("TowelRequest") && CustomerAsking("TowelRequest").Character.Balloon, 60f));
            Customer customer = CustomerAsking("TowelRequest");
            // Four seconds after the towel customer is found, the arrow is on.
            Player.Wait(4f);
            Assert.True(arrow.enabled);
            Assert.Equal(2.5f, hint.position.x, 1); // the free bathtub that a customer asks for

            // With work false, Serve only brings each customer to its station, where it keeps
            // asking; the arrow then goes off for a moment before pointing again.
            Serve(CustomerAsking("Bath"), "Bathtub", false);
            Serve(customer, "MassageTable", false);
            Player.Wait(1f);
            Assert.False(arrow.enabled);
            Player.Wait(3f);
            Assert.True(arrow.enabled);
            Assert.Equal(-2.5f, hint.position.x, 1); // the towels asked at the massage table

            // Taking one towel turns the arrow off. Taking the second empties the shelf, and 1.5
            // seconds later the arrow moves to x 8.
            Work("Products/Towels");
            Assert.False(arrow.enabled); // the hero holds the towel
            Work("Products/Towels");
            Player.Wait(1.5f);
            Assert.True(arrow.enabled);
            Assert.Equal(8f, hint.position.x, 1);
        }

        // Level 3's gesture customer, its gestures played, asks at the bathtub for a balm: the hint points at its ingredients in turn.
        [Fact]
        public void TheProductHintPointsAtTheHerbsThenTheOilOfTheBalmAskedInLevel3()
        {
            StartLevel(3, true);
            // The level's only ProductAskedHint is followed through the balm's ingredients.
            ProductAskedHint hint = HintManager.Instance.GetHints().OfType<ProductAskedHint>().Single();
            // Allows up to 120 seconds for the gesture customer to appear.
            Assert.True(Player.WaitUntil(() => CustomerAsking("GestureService") && CustomerAsking("GestureService").Character.Balloon, 120f));
            Customer customer = CustomerAsking("GestureService");
            Serve(customer, "MassageTable", false);
            // A further click at the massage table starts its gestures: a swipe, then a circle.
            Player.Click("Location1/MassageTable");
            Assert.True(Player.WaitUntil(() => Player.Find("SwipeGesture(Clone)"), 10f));
            // The swipe drags the cursor 600 pixels to the right.
            Player.Drag("SwipeGesture(Clone)/Cursor", (Vector2)Player.Find("SwipeGesture(Clone)/Cursor").transform.position + new Vector2(600, 0));
            Assert.True(Player.WaitUntil(() => Player.Find("CircleGesture(Clone)"), 1f));
            Vector2 center = Player.Find("CircleGesture(Clone)").transform.position;
            // Six points on a circle of radius 200 around the gesture's centre, at 60, 120, up to
            // 360 degrees, make one full turn.
            Player.Drag("CircleGesture(Clone)/Cursor", Enumerable.Range(1, 6).Select(i => center + 200 * new Vector2(Mathf.Cos(i * Mathf.PI / 3), Mathf.Sin(i * Mathf.PI / 3))).ToArray());
            // At the bathtub the hint points at the herbs first, and at the oil once the herbs are
            // worked.
            Serve(customer, "Bathtub", false);
            Assert.Same(Find<IngredientButton>("Products/Herbs"), hint.GetGameButtonHint());
            Work("Products/Herbs");
            Assert.Same(Find<IngredientButton>("Products/Oil"), hint.GetGameButtonHint());
        }

        // Two served customers wait at the till; two clicks on it check them out in a row.
        [Fact]
        public void TwoCheckoutsInARowAtTheTillScoreTheCheckoutCombo()
        {
            var streaks = new System.Collections.Generic.List<int>();
            // Records the streak count carried by each checkout combo event.
            GameEventSystem.Events.stationaryCheckoutComboEvent.AddListener(d => streaks.Add(d.checkoutStreak), this);
            StartLevel(2, true);
            Player.WaitUntil(() => CustomerAsking("Massage") && CustomerAsking("Massage").Character.Balloon);
            Customer first = CustomerAsking("Massage");
            Serve(first, "MassageTable");
            Player.WaitUntil(() => CustomerAsking("Bath") && CustomerAsking("Bath").Character.Balloon);
            Customer second = CustomerAsking("Bath");
            Serve(second, "Bathtub");

            // The first checkout alone raises no combo.
            Player.Click("Location1/Till");
            Assert.True(Player.WaitUntil(() => first.GetCurrentStateType() != typeof(ALSATO.States.AskForCheckoutState)));
            Assert.Empty(streaks);
            Player.Wait(1.5f); // its hearts fly to the score bar
            // The score and the second customer's mood are read before its checkout; the expected
            // gain is 10 per heart plus 10 more.
            int score = ScoreSystem.Instance.GetScore(), hearts = second.mood.GetCurrentMood();
            Player.Click("Location1/Till");
            Assert.True(Player.WaitUntil(() => streaks.Count > 0));
            Assert.Equal(new[] { 2 }, streaks);
            Assert.True(Player.WaitUntil(() => ScoreSystem.Instance.GetScore() == score + 10 * hearts + 10, 2f));
        }

        // Sends a customer to its station as a player does, and serves it there: it then waits at the till.
        static void Serve(Customer customer, string station, bool work = true)
        {
            Player.Wait(1f);
            Player.Click(customer.Character.Balloon.gameObject);
            Player.Click("Location1/" + station);
            Assert.True(Player.WaitUntil(customer.IsAskingForService));
            // With work false the customer is left asking for its service, for tests that serve it
            // with a product or a gesture.
            if (work)
            {
                Player.Click("Location1/" + station);
                Assert.True(Player.WaitUntil(() => customer.GetCurrentStateType() == typeof(ALSATO.States.AskForCheckoutState)));
            }
        }
    }
}
