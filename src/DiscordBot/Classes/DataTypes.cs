/*
 * Enumerations for member profiles: skill tier, main class, weapon, guild and event kind. Every
 * enum starts at 1, so a field left at its default 0 matches no named member.
 */
namespace DiscordBot.Classes
{
    #region Enumerators

    public enum tier
    {
        Beginner = 1,
        Novice,
        JourneyMan,
        Adept,
        Expert,
        Master,
        GrandMaster,
        Elder
    }
    public enum mainClassType
    {
        Warrior = 1,
        Hunter,
        Mage
    }
    public enum weaponType
    {
        //1X
        Sword = 11,
        /// <summary>
        /// Values run on from each group's first entry, so Axe is 12 and Crossbow is 15.
        /// </summary>
        Axe,
        Mace,
        Hammer,
        Crossbow,
        //2X
        Bow = 21,
        Spear,
        NatureStaff,
        Dagger,
        QuarterStaff,
        //3X
        FireStaff = 31,
        HolyStaff,
        ArcaneStaff,
        FrostStaff,
        CursedStaff
    }

    public enum guildType
    {
        JustAGame = 1,
        RUIN,
        Nilfgaard,
        CraftLegends
    }
    public enum eventType
    {
        GvG = 1,
        YellowHG,
        RedHG,
        FameDungeon,
        RaidCampDefence,
        RaidCampAttack
    }
    #endregion Enumerators
}
