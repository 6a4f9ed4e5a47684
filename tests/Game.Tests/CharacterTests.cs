/*
 * Checks how characters are built and shown. CharacterBuilder assembles customers and the hero
 * from body and hair meshes, head textures, skin colour, voices and outfits. Other tests cover a
 * returning persistent customer, depth and sorting order taken from PlaneProj, mood-driven face
 * blend shapes, a pooled hand prop and click effect, and navmesh generation. Some tests build
 * characters from the builder asset without starting a level, while others start a level and
 * inspect scene objects by path. Look turns a character's appearance into one string, so two
 * characters, or one character before and after a rebuild, can be compared for equality.
 */
using System.Linq;
using ALSATO;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CharacterTests : PlayerTest
    {
        /// <summary>
        /// Loaded from Resources on each access. Because the same loaded asset comes back,
        /// buildParameters left by one Build can be read through a later access.
        /// </summary>
        static CharacterBuilder Builder => Resources.Load<CharacterBuilder>("Characters/CharacterBuilder");

        /// <summary>
        /// Joins the body mesh name, the hair mesh name, the head's _MainTex name and its
        /// _SkinColor. The texture and colour are read from the head renderer's property block, not
        /// from its material.
        /// </summary>
        static string Look(Character c)
        {
            var block = new MaterialPropertyBlock();
            c.headSkinnedMeshRenderer.GetPropertyBlock(block);
            return c.transform.Find("Body").GetComponent<SkinnedMeshRenderer>().sharedMesh.name + " "
                + c.transform.Find("Hair/HairMesh").GetComponent<SkinnedMeshRenderer>().sharedMesh.name + " "
                + block.GetTexture(Shader.PropertyToID("_MainTex")).name + " " + block.GetColor(Shader.PropertyToID("_SkinColor"));
        }

        [Fact]
        public void BuiltCustomers_LookDifferent_AndARebuildKeepsTheLook()
        {
            Character first = Builder.Build(Vector3.zero);
            Character second = Builder.Build(Vector3.right);
            Player.Frame();

            // The two builds must differ in look and in voice pack.
            Assert.NotEqual(Look(first), Look(second));
            Assert.NotEqual(first.voicePack, second.voicePack);
            Assert.NotNull(first.GetComponent<Customer>());
            Assert.Equal("BalloonAnchor", first.balloonAnchor.name);
            Assert.Single(first.GetComponentsInChildren<HeadGroup>());
            Assert.NotNull(first.headSkinnedMeshRenderer.GetComponent<CustomerMaterialController>());

            // buildParameters hold the last build, which is the second character. Rebuilding with
            // them by ref returns that same character with an unchanged look, and it still has a
            // single HeadGroup.
            CharacterBuilder.BuildParameters kept = Builder.buildParameters;
            string look = Look(second);
            Assert.Same(second, Builder.Build(ref kept, Vector3.zero));
            Assert.Equal(look, Look(second));
            Assert.Single(second.GetComponentsInChildren<HeadGroup>());
        }
    
        [Fact]
        public void ThePersistentCustomerOfLevel2_ComesBackTheSame()
        {
            var woken = new System.Collections.Generic.List<(Customer, string)>();
            // The body mesh name is captured when the event fires, so each entry records the look
            // at that moment.
            GameEventSystem.Events.onSetCustomerParameters.AddListener(c => woken.Add((c, c.transform.Find("Body").GetComponent<SkinnedMeshRenderer>().sharedMesh.name)), this);
            StartLevel(2);
            // Within 70 seconds, the PersistentCustomer must be set up twice. Both times it must
            // be the same object with the body "regular_body".
            Assert.True(Player.WaitUntil(() => woken.Count(w => w.Item1 is PersistentCustomer) == 2, 70f)); // fed up, it went back to its spot
            var regular = woken.Where(w => w.Item1 is PersistentCustomer).ToArray();
            Assert.Same(regular[0].Item1, regular[1].Item1);
            Assert.Equal(("regular_body", "regular_body"), (regular[0].Item2, regular[1].Item2));
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        [Fact]
        public void TheHero_IsBuiltInItsOwnLook_AndDressed_ItsBodyTypeGivesItsAnimator()
        {
            var outfits = Resources.Load<OutfitsList>("Characters/Outfits/Outfits");
            // The first outfit's material is given an outline width before the level starts.
            outfits.outfits[0].outfitMaterial.SetFloat(Character.outlineWidthHash, Character.outlineWidth); // left outlined
            StartLevel(1);
            Hero hero = Hero.Instance;
            Mesh Mesh(string path) => hero.transform.Find(path).GetComponent<SkinnedMeshRenderer>().sharedMesh;

            Assert.Equal("Hero", hero.name);
            // The hero uses entry 1 of the builder's body, haircut and voice lists.
            Assert.Same(Builder.bodies[1].mesh, Mesh("Body"));
            Assert.Same(Builder.hairCuts[1].mesh, Mesh("Hair/HairMesh"));
            Assert.Same(hero.Character.headSkinnedMeshRenderer, hero.transform.Find("Meshes/HeadGroup/Head").GetComponent<SkinnedMeshRenderer>());
            Assert.Same(Builder.voices[1], hero.Character.voicePack);
            Assert.Same(outfits.outfits[0].outfitMesh, Mesh("Outfit"));
            Assert.Equal("hero_sandals", Mesh("Shoes").name);
            Transform hat = hero.transform.Find("Hat");
            Assert.Equal("hero_laurel", hat.GetComponent<MeshFilter>().sharedMesh.name);
            Assert.True(hat.GetComponent<MeshRenderer>().enabled);
            Assert.Equal(new Vector3(0, 1.6f, 0), hat.localPosition);
            // The hero's outfit material has width 0 while the asset keeps the outline value, so
            // the hero draws with a separate material object.
            Assert.Equal(0f, hero.transform.Find("Outfit").GetComponent<SkinnedMeshRenderer>().sharedMaterial.GetFloat(Character.outlineWidthHash));
            Assert.Equal(Character.outlineWidth, outfits.outfits[0].outfitMaterial.GetFloat(Character.outlineWidthHash)); // the asset stays as it was

            RuntimeAnimatorController controller = Resources.Load<RuntimeAnimatorController>("Characters/CharacterAnimator");
            Assert.Same(controller, hero.Character.GetAnimator().runtimeAnimatorController);
            // The hero and the two built customers, placed at zero and at right, all share the
            // CharacterAnimator controller.
            Assert.All(new[] { Builder.Build(Vector3.zero), Builder.Build(Vector3.right) }, c => Assert.Same(controller, c.GetAnimator().runtimeAnimatorController)); // both body types
        }

        [Fact]
        public void StandingObjects_AndTheCharactersOfALevel_StartAtTheDepthOfTheFloorUnderThem()
        {
            StartLevel(2, false);
            // Waits until both shop buttons exist, so the scene is set up before positions are
            // read.
            Assert.True(Player.WaitUntil(() => Object.FindObjectsOfType<ShopButton>().Length == 2));
            string[] standing = { "Location1/Seat1", "Location1/MassageTable", "Location1/Bathtub", "Location1/Till", "Products/Towels", "Products/Soap", "Products/Herbs", "Products/Oil", "Products/Kettle", "Products/Teapot", "Products/Cupboard", "Products/Plant" };
            foreach (string path in standing)
            {
                Transform t = Player.Find(path).transform;
                // Each standing object's z must equal ScreenToWorld of its own position to four
                // decimals, and its sortingOrder must equal GetSortingOrder of that z.
                Assert.Equal(PlaneProj.Instance.ScreenToWorld(t.position).z, t.position.z, 4);
                Assert.Equal(PlaneProj.Instance.GetSortingOrder(t.position.z), t.GetComponent<SpriteRenderer>().sortingOrder);
            }
            foreach (ShopButton button in Object.FindObjectsOfType<ShopButton>())
            {
                // Each shop button sits at the depth of the object it upgrades.
                Assert.Equal(PlaneProj.Instance.ScreenToWorld(button.upgradable.GetGameObject().transform.position).z, button.transform.position.z, 4);
            }
            foreach (string path in new[] { "Location1/Hero", "Location1/Regular" })
            {
                Vector3 p = Player.Find(path).transform.position;
                Assert.Equal(PlaneProj.Instance.ScreenToWorld(p).z, p.z, 4);
            }
        }

        [Fact]
        public void WalkersOfALevel_StayOnTheWalkableFloor_AtItsDepth_TheNearerDrawnOverTheFarther()
        {
            StartLevel(2);
            var floor = Player.Find("Navmesh/Floor").GetComponent<ProjectedNavmesh>();
            // Clicking the towels gives the hero a place to walk to.
            Player.Click("Products/Towels");
            var last = new System.Collections.Generic.Dictionary<CharacterBehaviour, Vector3>();
            var running = new System.Collections.Generic.HashSet<string>();
            int steps = 0;
            // Over 300 frames, each walker is compared with its position on the previous frame.
            // Only walkers that moved are checked.
            for (int frame = 0; frame < 300; frame++)
            {
                Player.Frame();
                foreach (CharacterBehaviour walker in Object.FindObjectsOfType<CharacterBehaviour>())
                {
                    if (walker.Character.GetAnimator()?.GetCurrentAnimatorStateInfo(0).IsName("Run") == true)
                    {
                        running.Add(walker.GetType().Name); // built characters walk with their body type's animator
                    }
                    Vector3 p = walker.transform.position;
                    if (last.TryGetValue(walker, out Vector3 before) && before != p)
                    {
                        steps++;
                        Assert.Equal(PlaneProj.Instance.ScreenToWorld(p).z, p.z, 3); // farther up the screen, deeper
                        Assert.True(floor.IsUnder(p));
                        // Vertical movement times the change in sorting order must not be
                        // positive. For example, dy = +0.1 with order going from 10 to 12 gives
                        // 0.2 and fails, because moving up the screen must not draw nearer.
                        Assert.True((p.y - before.y) * (PlaneProj.Instance.GetSortingOrder(p.z) - PlaneProj.Instance.GetSortingOrder(before.z)) <= 0);
                    }
                    last[walker] = p;
                }
            }
            // More than 30 moves are required so that the checks above actually ran.
            Assert.True(steps > 30, steps.ToString());
            // Both a Customer and the Hero must have been seen in the Run state. Names are sorted
            // so that the order in which they were found does not matter.
            Assert.Equal(new[] { "Customer", "Hero" }, running.OrderBy(n => n));
        }

        [Fact]
        public void Face_FollowsTheMood_AndBlinks_TintingItsOwnMaterialOnly()
        {
            Character character = Builder.Build(Vector3.zero);
            Character other = Builder.Build(Vector3.right);
            // The second character's mood is started too, so its head material can show it stays
            // unaffected.
            other.GetComponent<Customer>().mood.Init(other.GetComponent<Customer>());
            var customer = character.GetComponent<Customer>();
            SkinnedMeshRenderer head = character.headSkinnedMeshRenderer;
            customer.mood.Init(customer);
            float blink = 0f;
            // Over 150 frames, the highest weight seen on blend shape 13 must reach 100.
            for (int i = 0; i < 150; i++)
            {
                Player.Frame();
                blink = Mathf.Max(blink, head.GetBlendShapeWeight(13));
            }
            Assert.Equal(100f, blink);
            // At rest, shape 17 sits at 10 and shape 0 at 0.
            Assert.Equal(10f, head.GetBlendShapeWeight(17));
            Assert.Equal(0f, head.GetBlendShapeWeight(0));

            // Raising the mood by 5 from the Hero source sets shape 0 to 80 and clears shape 17
            // within half a second.
            customer.mood.IncreaseMood(CustomerMood.MoodSource.Hero, 5);
            Player.Wait(0.5f);
            Assert.Equal(80f, head.GetBlendShapeWeight(0));
            Assert.Equal(0f, head.GetBlendShapeWeight(17));

            // Resetting the mood state and then ticking 1000 sets shape 4 to 70 and clears shape
            // 0. It also sets _Angriness to 1 on this head's shared material, while the other
            // head's material stays at 0.
            customer.mood.SetStateToBeforeMoodDropping(0, 100);
            customer.mood.Tick(1000f);
            Player.Wait(0.5f);
            Assert.Equal(70f, head.GetBlendShapeWeight(4));
            Assert.Equal(0f, head.GetBlendShapeWeight(0));
            Assert.Equal(1f, head.sharedMaterial.GetFloat(Shader.PropertyToID("_Angriness")));
            Assert.Equal(0f, other.headSkinnedMeshRenderer.sharedMaterial.GetFloat(Shader.PropertyToID("_Angriness")));
        }
    
        [Fact]
        public void CarriedProp_ShowsInTheHandDuringItsAnimation_AndIsReusedAfterItsRelease()
        {
            Character character = Builder.Build(Vector3.zero);
            // Uses the customer animation of the Bath service asset.
            TimedAnimation work = Resources.Load<Service>("Scenes/Location1/Services/Bath").customerWorkAnimation;

            work.StartPlayOn(character);
            Player.Frame();
            // The prop is found under the right hand, active, with this character as its carrier.
            AnimationProp prop = character.rightHand.GetComponentInChildren<AnimationProp>();
            Assert.True(prop.gameObject.activeInHierarchy);
            Assert.Same(character, prop.carrier);
            Assert.Equal("Cup(Clone)", prop.name);
            Assert.True(character.GetComponent<SimpleAnimation>().GetState("customer_bath").enabled);

            // Stop is a coroutine, so it runs on the character. After one frame, the prop is
            // inactive and has no parent.
            character.StartCoroutine(work.Stop(character));
            Player.Frame();
            Assert.False(prop.gameObject.activeSelf);
            Assert.Null(prop.transform.parent);

            // Playing again puts the same prop instance back in the hand.
            work.StartPlayOn(character);
            Assert.Same(prop, character.rightHand.GetComponentInChildren<AnimationProp>());
        }
    
        [Fact]
        public void ClickEffect_PopsAtItsPoint_ScalesAndClears_ThenIsReused()
        {
            // Scene 1 provides the effect pool. The camera transform serves as the point where the
            // effect spawns.
            Player.LoadScene(1);
            Transform point = Player.Find("Main Camera").transform;
            GameEventSystem.Events.vfx.Invoke(new VFXPosition(point, "minigameClickParticlesPool"));
            VFXScalingParticle effect = Object.FindObjectOfType<VFXScalingParticle>();
            var particles = effect.GetComponentInChildren<ParticleSystem>();
            Assert.Equal(point.position, effect.transform.position);
            Assert.True(particles.isPlaying);
            Player.Wait(0.45f);
            // After 0.45 seconds, the particles' x scale is between 0.9 and 1.
            Assert.InRange(particles.transform.localScale.x, 0.9f, 1f);

            // After 1.65 seconds in total, the effect object is inactive and its particles have
            // stopped. The next request reactivates that same object.
            Player.Wait(1.2f);
            Assert.False(effect.gameObject.activeSelf);
            Assert.False(particles.isPlaying);
            GameEventSystem.Events.vfx.Invoke(new VFXPosition(point, "minigameClickParticlesPool"));
            Assert.True(effect.gameObject.activeSelf);
        }

        [Fact]
        public void LocationNavmesh_IsProjectedOnTheGround_WalkableFloorAroundASolidCounter()
        {
            // No scene is loaded here, so a PlaneProj is created by hand before the navmesh prefab
            // that uses it.
            new GameObject("PlaneProj").AddComponent<PlaneProj>();
            GameObject navmesh = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Location1Navmesh"));
            var floor = navmesh.transform.Find("Floor").GetComponent<ProjectedNavmesh>();
            var counter = navmesh.transform.Find("Counter").GetComponent<ProjectedNavmesh>();
            floor.GenerateNavMesh(null, null);
            counter.GenerateNavMesh(null, null);

            Mesh walkable = floor.GetComponent<MeshFilter>().sharedMesh;
            // The floor mesh has 8 vertices and 6 triangles (18 indices), all at y = 0. Vertex 2
            // is the projection of the screen point (10, 3).
            Assert.Equal(8, walkable.vertices.Length);
            Assert.Equal(6 * 3, walkable.triangles.Length);
            Assert.All(walkable.vertices, v => Assert.Equal(0f, v.y));
            Assert.Equal(PlaneProj.Instance.ScreenToNavmesh(new Vector3(10, 3, 0)), walkable.vertices[2]);
            Mesh solid = counter.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(8, solid.vertices.Length);
            // The counter mesh has 8 vertices and (2 + 4) × 6 = 36 indices, which is 12 triangles,
            // and it is 0.5 units tall.
            Assert.Equal((2 + 4) * 6, solid.triangles.Length);
            Assert.Equal(0.5f, solid.bounds.size.y, 3);

            // The floor covers (-9, -3) and (0, 0). It does not cover (0, 2.7), which the counter
            // covers, or (11, 0).
            Assert.True(floor.IsUnder(new Vector2(-9, -3)));
            Assert.True(floor.IsUnder(new Vector2(0, 0)));
            Assert.False(floor.IsUnder(new Vector2(0, 2.7f)));
            Assert.True(counter.IsUnder(new Vector2(0, 2.7f)));
            Assert.False(floor.IsUnder(new Vector2(11, 0)));
        }
    }
}
