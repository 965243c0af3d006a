/*
 * Holds one member's profile and adds static helpers that search the shared
 * MemberListClass.MemberList. The profile covers class, weapon, guild, ten native-skill tiers,
 * thirty-seven crafting tiers and seven text fields. A Member comes either from the short
 * constructor, which fills only name, role and timezone, or from the full constructor, which
 * MemberListClass.FileToMembers calls for each CSV row with values in a fixed column order.
 * SetBaseTiers uses reflection to set tier properties to Beginner. ValidateMemberName and
 * FindMember match AvatarName exactly, and Roles answers a chat command with a table of names and
 * roles sent through Responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Discord.WebSocket;

namespace DiscordBot.Classes
{
    /// <summary>
    /// All state sits in private fields behind plain get/set properties, and nothing checks values,
    /// so any tier can be stored, including numbers no enum member names.
    /// </summary>
    public class Member
    {
        #region Properties

        /// <summary>
        /// The avatar name is the key that every lookup here and in MemberListClass matches on; the
        /// constructors and the setter accept a name that another member already has.
        /// </summary>
        string name;
        mainClassType mainClass;
        weaponType weapon;
        guildType guild;

        //Native Skills
        tier miningSkill;
        tier fiberSkill;
        tier lumberSkill;
        tier skinSkill;
        tier stoneSkill;
        tier weavingSkill;
        tier cuttingSkill;
        tier planingSkill;
        tier smeltingSkill;
        tier tanningSkill;

        //Crafting Skills
        tier craftHolyStaffSkill;
        tier craftNatureStaffSkill;
        tier craftFrostStaffSkill;
        tier craftFireStaffSkill;
        tier craftCursedStaffSkill;
        tier craftArcaneStaffSkill;
        tier craftClothHelmSkill;
        tier craftClothArmourSkill;
        tier craftClothBootsSkill;
        tier craftLeatherHelmSkill;
        tier craftLeatherArmourSkill;
        tier craftLeatherBootsSkill;
        tier craftPlateHelmSkill;
        tier craftPlateArmourSkill;
        tier craftPlateBootsSkill;
        tier craftTomeSkill;
        tier craftCapeSkill;
        tier craftBagSkill;
        tier craftDemolitionHammerSkill;
        tier craftToolSickleSkill;
        tier craftToolAxeSkill;
        tier craftToolPickSkill;
        tier craftToolKnifeSkill;
        tier craftToolHammerSkill;
        tier alchemistSkill;
        tier chefSkill;
        tier craftTorchSkill;
        tier craftQuarterstaffSkill;
        tier craftDaggerSkill;
        tier craftSpearSkill;
        tier craftBowSkill;
        tier craftShieldSkill;
        tier craftCrossbowSkill;
        tier craftHammerSkill;
        tier craftMaceSkill;
        tier craftBattleaxeSkill;
        tier craftSwordSkill;

        /// <summary>
        /// Free-text fields are stored as given. The short constructor leaves all but role and
        /// timezone null, and MembersToFile writes a null as empty text, which reloads as an empty
        /// string rather than null.
        /// </summary>
        string role;
        string build;
        string headEquipment;
        string chestEquipment;
        string bootsEquipment;
        string country;
        string timezone;

        #endregion Properties

        #region Constructors

        //member entry
        public Member(string avatarName, string argRole, string argTimezone)
        {
            // Only three fields are set here; class, weapon, guild and every tier stay 0, which is
            // no named enum value, until SetBaseTiers or the setters assign them.
            name = avatarName;
            role = argRole;
            timezone = argTimezone;
        }

        //Full constructor
        public Member(string avatarName, mainClassType avatarMainClass, weaponType avatarWeapon, guildType avatarGuild, tier mining,
                        tier fiber, tier lumber, tier skin, tier stone, tier weave, tier cut, tier plan, tier smelt, tier tan,
                        tier craftHolyStaff, tier craftNatureStaff, tier craftFrostStaff, tier craftFireStaff, tier craftCursedStaff, tier craftArcaneStaff,
                        tier craftClothHelm, tier craftClothArmour, tier craftClothBoots, tier craftLeatherHelm, tier craftLeatherArmour, tier craftLeatherBoots,
                        tier craftPlateHelm, tier craftPlateArmour, tier craftPlateBoots, tier craftTome, tier craftCape, tier craftBag,
                        tier craftDemolitionHammer, tier craftToolSickle, tier craftToolAxe, tier craftToolPick, tier craftToolKnife, tier craftToolHammer,
                        tier alchemist, tier chef, tier craftTorch, tier craftQuarterstaff, tier craftDagger, tier craftSpear, tier craftBow,
                        tier craftShield, tier craftCrossbow, tier craftHammer, tier craftMace, tier craftBattleaxe, tier craftSword,
                        string setRole, string setBuild, string setHeadEquipment, string setChestEquipment, string setBootsEquipment,
                        string setCountry, string setTimezone)
        {
            // Parameters come in the order FileToMembers supplies them. The native tiers here run
            // mining, fiber, lumber, skin, stone, weave, cut, plan, smelt, tan, while the CSV
            // stores smelting at column 9 ahead of weaving, so FileToMembers passes temp[10],
            // temp[13], temp[11], temp[9], temp[12] for the last five. Reordering these parameters
            // requires the same change to those indices.
            name = avatarName;
            mainClass = avatarMainClass;
            weapon = avatarWeapon;
            guild = avatarGuild;
            miningSkill = mining;
            fiberSkill = fiber;
            lumberSkill = lumber;
            skinSkill = skin;
            stoneSkill = stone;
            weavingSkill = weave;
            cuttingSkill = cut;
            planingSkill = plan;
            smeltingSkill = smelt;
            tanningSkill = tan;
            // The staff fields are assigned in a different order from the parameter list, but each
            // parameter goes to its own field, so the order of these assignments has no effect.
            craftHolyStaffSkill = craftHolyStaff;
            craftNatureStaffSkill = craftNatureStaff;
            craftFireStaffSkill = craftFireStaff;
            craftCursedStaffSkill = craftCursedStaff;
            craftFrostStaffSkill = craftFrostStaff;
            craftArcaneStaffSkill = craftArcaneStaff;
            craftClothHelmSkill = craftClothHelm;
            craftClothArmourSkill = craftClothArmour;
            craftClothBootsSkill = craftClothBoots;
            craftLeatherHelmSkill = craftLeatherHelm;
            craftLeatherArmourSkill = craftLeatherArmour;
            craftLeatherBootsSkill = craftLeatherBoots;
            craftPlateHelmSkill = craftPlateHelm;
            craftPlateArmourSkill = craftPlateArmour;
            craftPlateBootsSkill = craftPlateBoots;
            craftTomeSkill = craftTome;
            craftCapeSkill = craftCape;
            craftBagSkill = craftBag;
            craftDemolitionHammerSkill = craftDemolitionHammer;
            craftToolSickleSkill = craftToolSickle;
            craftToolAxeSkill = craftToolAxe;
            craftToolPickSkill = craftToolPick;
            craftToolKnifeSkill = craftToolKnife;
            craftToolHammerSkill = craftToolHammer;
            alchemistSkill = alchemist;
            chefSkill = chef;
            craftTorchSkill = craftTorch;
            craftQuarterstaffSkill = craftQuarterstaff;
            craftDaggerSkill = craftDagger;
            craftSpearSkill = craftSpear;
            craftBowSkill = craftBow;
            craftShieldSkill = craftShield;
            craftCrossbowSkill = craftCrossbow;
            craftHammerSkill = craftHammer;
            craftMaceSkill = craftMace;
            craftBattleaxeSkill = craftBattleaxe;
            craftSwordSkill = craftSword;

            // The seven strings are kept exactly as passed, with no trimming or null check; in the
            // CSV they are columns 51 to 57 in this same order.
            role = setRole;
            build = setBuild;
            headEquipment = setHeadEquipment;
            chestEquipment = setChestEquipment;
            bootsEquipment = setBootsEquipment;
            country = setCountry;
            timezone = setTimezone;
        }

        #endregion Constructors

        #region Accessors

        /// <summary>
        /// Each property reads or writes its field directly, with no validation or side effect.
        /// </summary>
        public string AvatarName
        {
            get { return name; }
            set { name = value; }
        }
        public mainClassType MainClass
        {
            get { return mainClass; }
            set { mainClass = value; }
        }
        public weaponType Weapon
        {
            get { return weapon; }
            set { weapon = value; }
        }
        public guildType Guild
        {
            get { return guild; }
            set { guild = value; }
        }

        // Native Skills
        public tier Mining
        {
            get { return miningSkill; }
            set { miningSkill = value; }
        }
        public tier Fiber
        {
            get { return fiberSkill; }
            set { fiberSkill = value; }
        }
        public tier Lumber
        {
            get { return lumberSkill; }
            set { lumberSkill = value; }
        }
        public tier Skinning
        {
            get { return skinSkill; }
            set { skinSkill = value; }
        }
        public tier Quarrying
        {
            get { return stoneSkill; }
            set { stoneSkill = value; }
        }
        /// <summary>
        /// Native properties are declared in CSV column order, with Smelting at column 9 right
        /// after Quarrying, not in the full constructor's parameter order, where smelt comes ninth
        /// of ten.
        /// </summary>
        public tier Smelting
        {
            get { return smeltingSkill; }
            set { smeltingSkill = value; }
        }
        public tier Weaving
        {
            get { return weavingSkill; }
            set { weavingSkill = value; }
        }
        public tier Planing
        {
            get { return planingSkill; }
            set { planingSkill = value; }
        }
        public tier Tanning
        {
            get { return tanningSkill; }
            set { tanningSkill = value; }
        }
        public tier Cutting
        {
            get { return cuttingSkill; }
            set { cuttingSkill = value; }
        }

        // Crafting Skills
        public tier CraftHolyStaff
        {
            // Crafting properties follow CSV column order, from CraftHolyStaff at column 14 to
            // CraftSword at column 50, and here the column order matches the full constructor's
            // parameter order.
            get { return craftHolyStaffSkill; }
            set { craftHolyStaffSkill = value; }
        }
        public tier CraftNatureStaff
        {
            get { return craftNatureStaffSkill; }
            set { craftNatureStaffSkill = value; }
        }
        public tier CraftFrostStaff
        {
            get { return craftFrostStaffSkill; }
            set { craftFrostStaffSkill = value; }
        }
        public tier CraftFireStaff
        {
            get { return craftFireStaffSkill; }
            set { craftFireStaffSkill = value; }
        }
        public tier CraftCursedStaff
        {
            get { return craftCursedStaffSkill; }
            set { craftCursedStaffSkill = value; }
        }
        public tier CraftArcaneStaff
        {
            get { return craftArcaneStaffSkill; }
            set { craftArcaneStaffSkill = value; }
        }
        public tier CraftClothHelm
        {
            get { return craftClothHelmSkill; }
            set { craftClothHelmSkill = value; }
        }
        public tier CraftClothArmour
        {
            get { return craftClothArmourSkill; }
            set { craftClothArmourSkill = value; }
        }
        public tier CraftClothBoots
        {
            get { return craftClothBootsSkill; }
            set { craftClothBootsSkill = value; }
        }
        public tier CraftLeatherHelm
        {
            get { return craftLeatherHelmSkill; }
            set { craftLeatherHelmSkill = value; }
        }
        public tier CraftLeatherArmour
        {
            get { return craftLeatherArmourSkill; }
            set { craftLeatherArmourSkill = value; }
        }
        public tier CraftLeatherBoots
        {
            get { return craftLeatherBootsSkill; }
            set { craftLeatherBootsSkill = value; }
        }
        public tier CraftPlateHelm
        {
            get { return craftPlateHelmSkill; }
            set { craftPlateHelmSkill = value; }
        }
        public tier CraftPlateArmour
        {
            get { return craftPlateArmourSkill; }
            set { craftPlateArmourSkill = value; }
        }
        public tier CraftPlateBoots
        {
            get { return craftPlateBootsSkill; }
            set { craftPlateBootsSkill = value; }
        }
        public tier CraftTome
        {
            get { return craftTomeSkill; }
            set { craftTomeSkill = value; }
        }
        public tier CraftCape
        {
            get { return craftCapeSkill; }
            set { craftCapeSkill = value; }
        }
        public tier CraftBag
        {
            get { return craftBagSkill; }
            set { craftBagSkill = value; }
        }
        public tier CraftDemolitionHammer
        {
            get { return craftDemolitionHammerSkill; }
            set { craftDemolitionHammerSkill = value; }
        }
        public tier CraftToolSickle
        {
            get { return craftToolSickleSkill; }
            set { craftToolSickleSkill = value; }
        }
        public tier CraftToolAxe
        {
            get { return craftToolAxeSkill; }
            set { craftToolAxeSkill = value; }
        }
        public tier CraftToolPick
        {
            get { return craftToolPickSkill; }
            set { craftToolPickSkill = value; }
        }
        public tier CraftToolKnife
        {
            get { return craftToolKnifeSkill; }
            set { craftToolKnifeSkill = value; }
        }
        public tier CraftToolHammer
        {
            get { return craftToolHammerSkill; }
            set { craftToolHammerSkill = value; }
        }
        /// <summary>
        /// Alchemist and Chef lack the Craft prefix but are read and written like the other
        /// crafting tiers, at columns 38 and 39.
        /// </summary>
        public tier Alchemist
        {
            get { return alchemistSkill; }
            set { alchemistSkill = value; }
        }
        public tier Chef
        {
            get { return chefSkill; }
            set { chefSkill = value; }
        }
        public tier CraftTorch
        {
            get { return craftTorchSkill; }
            set { craftTorchSkill = value; }
        }
        public tier CraftQuarterstaff
        {
            get { return craftQuarterstaffSkill; }
            set { craftQuarterstaffSkill = value; }
        }
        public tier CraftDagger
        {
            get { return craftDaggerSkill; }
            set { craftDaggerSkill = value; }
        }
        public tier CraftSpear
        {
            get { return craftSpearSkill; }
            set { craftSpearSkill = value; }
        }
        public tier CraftBow
        {
            get { return craftBowSkill; }
            set { craftBowSkill = value; }
        }
        public tier CraftShield
        {
            get { return craftShieldSkill; }
            set { craftShieldSkill = value; }
        }
        public tier CraftCrossbow
        {
            get { return craftCrossbowSkill; }
            set { craftCrossbowSkill = value; }
        }
        public tier CraftHammer
        {
            get { return craftHammerSkill; }
            set { craftHammerSkill = value; }
        }
        public tier CraftMace
        {
            get { return craftMaceSkill; }
            set { craftMaceSkill = value; }
        }
        public tier CraftBattleaxe
        {
            get { return craftBattleaxeSkill; }
            set { craftBattleaxeSkill = value; }
        }
        public tier CraftSword
        {
            get { return craftSwordSkill; }
            set { craftSwordSkill = value; }
        }

        //Non Enum
        public string Role
        {
            // Role is the value that the Roles command prints and filters on.
            get { return role; }
            set { role = value; }
        }
        public string Build
        {
            get { return build; }
            set { build = value; }
        }
        public string HeadEquipment
        {
            get { return headEquipment; }
            set { headEquipment = value; }
        }
        public string ChestEquipment
        {
            get { return chestEquipment; }
            set { chestEquipment = value; }
        }
        public string BootsEquipment
        {
            get { return bootsEquipment; }
            set { bootsEquipment = value; }
        }
        public string Country
        {
            get { return country; }
            set { country = value; }
        }
        public string Timezone
        {
            get { return timezone; }
            set { timezone = value; }
        }

        #endregion Accessors

        #region Class Methods

        /// <summary>
        /// Returns true when some member already has exactly this avatar name. The == comparison is
        /// ordinal, so case and spacing count. An empty list gives false, and the first match
        /// returns at once, so duplicate names don't change the result.
        /// </summary>
        public static bool ValidateMemberName(string name)
        {
            foreach (var thisMember in MemberListClass.MemberList)
            {
                if (thisMember.AvatarName == name)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Assigns tier.Beginner to the public properties of type tier, through reflection. This
        /// means new tier properties are covered without any change here. Properties of other types
        /// are not touched.
        /// </summary>
        public static void SetBaseTiers(Member argUser)
        {
            //resets skillTiers to Beginner
            PropertyInfo[] memberProperties = typeof(Member).GetProperties();

            //create list of properties matching tier enum, skipping the first 4
            foreach (PropertyInfo property in memberProperties.Skip(4))
            {
                // Example: on a member from the short constructor, Mining and CraftSword go from 0
                // to Beginner (1), while MainClass stays 0 because its type is mainClassType, not
                // tier.
                if (property.PropertyType == typeof(tier))
                    property.SetValue(argUser, tier.Beginner);
            }
        }
        /// <summary>
        /// Scans the whole list without stopping, so when names are duplicated it returns the last
        /// match, whereas MemberListClass.ReturnMember returns the first; null means no member
        /// matched.
        /// </summary>
        public static Member FindMember(string argument)
        {
            Member tempMember = null;

            foreach (var thisMember in MemberListClass.MemberList)
            {
                if (thisMember.AvatarName == argument)
                {
                    tempMember = thisMember;
                }
            }
            return tempMember;
        }
        /// <summary>
        /// Handles the roles command. The argument count from Commands.BreakArgument picks the
        /// reply: none lists every member, one lists the members whose Role equals that argument,
        /// and more sends the syntax error.
        /// </summary>
        public async static Task Roles(SocketMessage message, string msg)
        {
            var requestArgument = Commands.BreakArgument(msg);

            //List all members and roles
            if (requestArgument.Count == 0)
            {
                // Names are left-aligned in 15 characters, and Responses.Message puts the text in
                // a code block so the columns line up. Example: "Bob" becomes Bob plus 12 spaces,
                // then the role. A name of 15 or more characters gets no padding and runs straight
                // into its role. An empty list sends only the header.
                string response = "NAME".PadRight(15) + "ROLE" + "\n";
                foreach (var thisMember in MemberListClass.MemberList)
                {
                    response += thisMember.AvatarName.PadRight(15) + thisMember.Role + "\n";
                }

                await Responses.Message(message, response, null);
            }

            //list all members with a given Role
            else if (requestArgument.Count == 1)
            {
                string response = "NAME".PadRight(15) + "ROLE" + "\n";
                foreach (var thisMember in MemberListClass.MemberList)
                {
                    // Exact, case-sensitive match, so "tank" does not select a member whose role
                    // is "Tank"; if nobody matches, the reply is only the header line.
                    if (thisMember.Role == requestArgument[0])
                    {
                        response += thisMember.AvatarName.PadRight(15) + thisMember.Role + "\n";
                    }
                }

                await Responses.Message(message, response, null);
            }

            else
                await Responses.Error(message, Responses.errorSyntax);

        }
        #endregion ClassMethods
    }
}
