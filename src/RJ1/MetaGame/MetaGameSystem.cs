/*
 * Holds the meta-game state as a ScriptableObject: the twelve god perks, the artefact balance
 * saved in the player profile, the artefact cost of a perk, the rules for choosing the next perk,
 * and per-god stat tables. OnEnable makes the first enabled asset the static Instance and creates
 * the perks inside an event context; OnDisable shuts them down and clears Instance. Progress is
 * the sum of perk levels, each treated as maxing at 3, and that sum both indexes the selection
 * rules and sets the next cost. Changing ArtefactCount raises onArtefactsCountChanged for
 * listeners such as the meta-game screen.
 */
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Serialization;

namespace RJ1.MetaGame
{
    public class MetaGameSystem : ScriptableObject
    {
        [SerializeField]
        private PerkRule[] perkSelectionRules;
        
        public GodPerk AphroditePerk;
        public GodPerk ApolloPerk;
        public GodPerk AresPerk;
        public GodPerk ArtemisPerk;
        public GodPerk AthenaPerk;
        public GodPerk DemeterPerk;
        public GodPerk DionysusPerk;
        public GodPerk HephaestusPerk;
        public GodPerk HeraPerk;
        public GodPerk HermesPerk;
        public GodPerk PoseidonPerk;
        public GodPerk ZeusPerk;

        [SerializeField] 
        [FormerlySerializedAs("starsPerPerk")] 
        private int artefactsPerPerk = 10;
        
        /// <summary>
        /// Backed by the player profile under the "Artefacts" key with a default of 0; in this
        /// class it is read and written only through ArtefactCount.
        /// </summary>
        private readonly PlayerData.ProfileInt artefactCount = new PlayerData.ProfileInt("Artefacts", 0);

        [SerializeField]
        public int DemeterQuickServiceTime = 5000;

        [SerializeField]
        public int DemeterReward = 50;

        [LocalizedText]
        public string DemeterRewardMessage = "KADO";
        
        public int ArtefactsPerPerks => artefactsPerPerk;

        /// <summary>
        /// Pairs a god name with its effectiveValue and displayValues arrays, which GetLevelValues
        /// finds by name.
        /// </summary>
        [System.Serializable]
        public struct StatPerLevel
        {
            public string godName;
            public float[] effectiveValue;
            [FormerlySerializedAs("perLevelValue")] public int[] displayValues;
        }

        [SerializeField] 
        private StatPerLevel[] statsPerLevels;

        public GodPerk[] perks;

        /// <summary>
        /// Sums every perk's Level, so three perks at level 1 and one at level 2 give 5.
        /// </summary>
        public int TotalPerkLevels => perks.Aggregate(0, (i, p) => i + p.Level);

        /// <summary>
        /// Clears Instance only if this asset holds it, so disabling another copy leaves the static
        /// reference alone.
        /// </summary>
        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            foreach (var perk in perks)
            {
                perk.ShutDown();
            }
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public static MetaGameSystem Instance { get; private set; }
        
        /// <summary>
        /// Only the first enabled asset becomes Instance and builds the perks; later ones return at
        /// once. The perks are created inside an event context for this object and then gathered
        /// into perks in a fixed order, which the cheat indices follow.
        /// </summary>
        private void OnEnable()
        {
            if (Instance)
            {
                return;
                
            }
            Instance = this;
            using (GameEventSystem.Context(this)) {
                AphroditePerk = new AphroditePerk(this);
                ApolloPerk = new ApolloPerk(this);
                AresPerk = new AresPerk(this);
                ArtemisPerk = new ArtemisPerk(this);
                AthenaPerk = new AthenaPerk(this);
                DemeterPerk = new DemeterPerk(this);
                DionysusPerk = new DionysusPerk(this);
                HephaestusPerk = new HephaestusPerk(this);
                HeraPerk = new HeraPerk(this);
                HermesPerk = new HermesPerk(this);
                PoseidonPerk = new PoseidonPerk(this);
                ZeusPerk = new ZeusPerk(this);

            }
            perks = new[]
            {
                AphroditePerk, ApolloPerk, AresPerk, ArtemisPerk, AthenaPerk, DemeterPerk,
                DionysusPerk, HephaestusPerk, HeraPerk, HermesPerk, PoseidonPerk, ZeusPerk
            };
        }
        
        /// <summary>Gets the star cost for next perk. Return 0 if the player has all perks.</summary>
        /// <value>The star cost for next perk.</value>
        public int StarCostForNextPerk
        {
            get
            {
                var total = TotalPerkLevels;
                // Example: with 10 artefacts per perk and 4 levels already gained, the next perk
                // costs 10 × 5 = 50.
                return HaveAllPerks(total) ? 0 : (ArtefactsPerPerks * (total + 1));
            }
        }

        /// <summary>
        /// Assumes each perk tops out at level 3, so twelve perks need 36 levels in total.
        /// </summary>
        private bool HaveAllPerks(int totalPerks)
        {
            return totalPerks >= perks.Length * 3;
        }
        
        [CheatFunction(CheatCategory.Data, true)]
        public static void MetaGameStatus()
        {
            if (!Instance)
            {
                CheatMessages.Display("Meta game not started");
                return;
            }

            for (var i = 0; i < Instance.perks.Length; i++)
            {
                var perk = Instance.perks[i];
                CheatMessages.Display($"{i} : {perk}", 15f);
            }
        }

        /// <summary>Gets the perk.</summary>
        /// <param name="godName">Name of the god.</param>
        /// <returns>The perk.</returns>
        public GodPerk GetPerk(string godName)
        {
            // Matches exact, case-sensitive god names; any other string returns null.
            return godName switch
                   {
                       "Zeus" => ZeusPerk,
                       "Apollo" => ApolloPerk,
                       "Poseidon" => PoseidonPerk,
                       "Hera" => HeraPerk,
                       "Hermes" => HermesPerk,
                       "Demeter" => DemeterPerk,
                       "Hephaestus" => HephaestusPerk,
                       "Ares" => AresPerk,
                       "Dionysus" => DionysusPerk,
                       "Artemis" => ArtemisPerk,
                       "Athena" => AthenaPerk,
                       "Aphrodite" => AphroditePerk,
                       _ => null
                   };
        }

        /// <summary>Selects the random perk.</summary>
        /// <returns>The random perk.</returns>
        public GodPerk SelectRandomPerk()
        {
            // The rule used is chosen by how many levels have been gained, so with 2 levels gained
            // rule 2 is used. When the total reaches the rule count or no rules are set, the
            // null-conditional comparison is false and the default PerkRule is used. Returns null
            // once all perks are maxed.
            var total = TotalPerkLevels;
            if (HaveAllPerks(total))
            {
                return null;
            }
            
            return (total < perkSelectionRules?.Length ? perkSelectionRules[total] : default).SelectRandom(perks);
        }

        private GodPerk GetPerkForCheat(int godIndex)
        {
            // Indices follow the order of perks, from 0 for Aphrodite up to perks.Length − 1.
            if (perks.InRange(godIndex))
            {
                return perks[godIndex];
            }

            CheatMessages.Display($"{nameof(godIndex)} should bebetwwen 0 and {perks.Length - 1}");
            return null;
        }
        
        [CheatFunction(CheatCategory.Data, true)]
        private static void MetaGameAddLevel(int godIndex)
        {
            if (!Instance)
            {
                CheatMessages.Display("Meta game not started");
                return;
            }

            var perk = Instance.GetPerkForCheat(godIndex);
            if (perk == null)
            {
                return;
            }
            
            // Leaves perks already at level 3 unchanged.
            if (perk.Level == 3)
            {
                CheatMessages.Display("Meta game perk already level 3!");
                return;
            }

            perk.Level += 1;
        }
        

        [CheatFunction(CheatCategory.Data, true)]
        private static void MetaGameResetLevel(int godIndex)
        {
            if (!Instance)
            {
                CheatMessages.Display("Meta game not started");
                return;
            }
            
            var perk = Instance.GetPerkForCheat(godIndex);
            if (perk == null)
            {
                return;
            }

            perk.Level = 0;
        }

        [CheatFunction(CheatCategory.Data, true)]
        private static void MetaGameResetAllLevels()
        {
            if (!Instance)
            {
                CheatMessages.Display("Meta game not started");
                return;
            }

            foreach (var perk in Instance.perks)
            {
                perk.Level = 0;
            }
        }

        [CheatFunction(CheatCategory.Data, true)]
        private static void MetaGameSetArtefactCount(int count)
        {
            // Goes through the setter, so onArtefactsCountChanged fires when the value changes.
            Instance.ArtefactCount = count;
        }


        public int ArtefactCount
        {
            get => artefactCount.Value;
            set
            {
                // Skipping equal values means the event fires only on a real change.
                if (artefactCount.Value == value)
                {
                    return;
                }
                artefactCount.Value = value;
                GameEventSystem.Events.onArtefactsCountChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Scans statsPerLevels and returns the arrays stored in the first entry with a matching
        /// name, so writes to them change the table itself. An unknown name throws rather than
        /// returning empty arrays.
        /// </summary>
        public void GetLevelValues(string godName, out int[] displayValues, out float[] effectiveValues)
        {
            for (var i = 0; i < statsPerLevels.Length; i++)
            {
                if (statsPerLevels[i].godName == godName)
                {
                    displayValues = statsPerLevels[i].displayValues;
                    effectiveValues = statsPerLevels[i].effectiveValue;
                    return;
                }
            }

            throw new System.Exception($"Unknown god {godName}");
        }
    }
}
