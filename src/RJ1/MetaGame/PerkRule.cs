/*
 * Gacha draw rules: three general rules based on ownership, then one rule per god that draws that
 * god's level-0 perks.
 */
namespace RJ1.MetaGame
{
    /// <summary>
    /// Used for the gacha, determines what perk will be chosen.
    /// </summary>
    public enum PerkRule
    {
        Random = 0,             //Just a random perk, no matter the one
        AlreadyOwned = 1,       //The perk is already owned 
        NewOne = 2,             //The player doesn't own the perk
        AphroditeLevel0 = 3,    //Level 0 (unowned, available to buy), for the god Aphrodite
        /// <summary>
        /// Each later value follows the Aphrodite pattern for its own god; the gods are listed
        /// alphabetically and take values 3 to 14.
        /// </summary>
        ApolloLevel0 = 4,
        AresLevel0 = 5,
        ArtemisLevel0 = 6,
        AthenaLevel0 = 7,
        DemeterLevel0 = 8,
        DionysusLevel0 = 9,
        HephaestusLevel0 = 10,
        HeraLevel0 = 11,
        HermesLevel0 = 12,      
        PoseidonLevel0 = 13,    
        ZeusLevel0 = 14,        
    }
}
