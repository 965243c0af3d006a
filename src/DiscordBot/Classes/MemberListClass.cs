/*
 * Owns the in-memory member roster and moves it to and from a comma-separated file with one member
 * per line and 58 columns. FileToMembers parses each line into the full Member constructor and
 * appends the result to MemberList, while MembersToFile and OutputMembersList each rewrite the
 * whole file from the list in the same column order. All three build the same path from
 * Program.RunningPath. The reader's indices must stay in step with the writers' column order, or a
 * save followed by a load moves values between skills. MemberList is a public static List that
 * Member's lookups also read.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DiscordBot.Classes
{
    public class MemberListClass
    {
        //static members
        #region Static Variables
        public static List<Member> MemberList = new List<Member>();
        #endregion Static Variables

        #region Static Methods
        /// <summary>
        /// Returns the first member whose AvatarName equals memberName exactly, or null when none
        /// does or the list is empty.
        /// </summary>
        public static Member ReturnMember(string memberName)
        {
            foreach (Member thisMember in MemberList)
            {
                if (memberName == thisMember.AvatarName)
                {
                    return thisMember;
                }
            }
            return null;
        }
        public static void FileToMembers()
        {
            // The file sits two directories above Program.RunningPath. For a running path of
            // /app/bin/Debug the result is /app/Resources/memberList.csv, because GetFullPath
            // collapses the ../../ and ./ segments.
            string relpath = @"./Resources/memberList.csv";
            string filename = Path.GetFullPath(Path.Combine(Program.RunningPath, @"../../" + relpath));
            // A missing file makes the StreamReader constructor throw, and nothing here catches
            // it; the using block closes the file even when a line fails to parse.
            using (StreamReader reader = new StreamReader(filename))
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {

                    // Splitting on every comma means each line must yield at least 58 fields,
                    // indices 0 to 57, or indexing throws IndexOutOfRangeException; a blank line
                    // yields one field and fails at temp[1]. A comma inside any text value shifts
                    // every later column.
                    var temp = line.Split(',');

                    // Rows are appended without clearing MemberList, so a second call adds every
                    // member again, and if a line throws, members from earlier lines stay in the
                    // list. Enum.Parse accepts the names MembersToFile writes, such as Adept, and
                    // numeric text such as 0, and throws ArgumentException on anything else.
                    // Columns 9 to 13 hold smelting, weaving, planing, tanning, cutting, but the
                    // constructor wants weave, cut, plan, smelt, tan, so they are passed as
                    // temp[10], temp[13], temp[11], temp[9], temp[12].
                    MemberList.Add(new Member(

                        temp[0],
                        (mainClassType)Enum.Parse(typeof(mainClassType), temp[1]),
                        (weaponType)Enum.Parse(typeof(weaponType), temp[2]),
                        (guildType)Enum.Parse(typeof(guildType), temp[3]), 
                        (tier)Enum.Parse(typeof(tier), temp[4]),
                        (tier)Enum.Parse(typeof(tier), temp[5]),
                        (tier)Enum.Parse(typeof(tier), temp[6]),
                        (tier)Enum.Parse(typeof(tier), temp[7]),
                        (tier)Enum.Parse(typeof(tier), temp[8]),
                        (tier)Enum.Parse(typeof(tier), temp[10]),
                        (tier)Enum.Parse(typeof(tier), temp[13]),
                        (tier)Enum.Parse(typeof(tier), temp[11]),
                        (tier)Enum.Parse(typeof(tier), temp[9]),
                        (tier)Enum.Parse(typeof(tier), temp[12]),
                        (tier)Enum.Parse(typeof(tier), temp[14]),
                        (tier)Enum.Parse(typeof(tier), temp[15]),
                        (tier)Enum.Parse(typeof(tier), temp[16]),
                        (tier)Enum.Parse(typeof(tier), temp[17]),
                        (tier)Enum.Parse(typeof(tier), temp[18]),
                        (tier)Enum.Parse(typeof(tier), temp[19]),
                        (tier)Enum.Parse(typeof(tier), temp[20]),
                        (tier)Enum.Parse(typeof(tier), temp[21]),
                        (tier)Enum.Parse(typeof(tier), temp[22]),
                        (tier)Enum.Parse(typeof(tier), temp[23]),
                        (tier)Enum.Parse(typeof(tier), temp[24]),
                        (tier)Enum.Parse(typeof(tier), temp[25]),
                        (tier)Enum.Parse(typeof(tier), temp[26]),
                        (tier)Enum.Parse(typeof(tier), temp[27]),
                        (tier)Enum.Parse(typeof(tier), temp[28]),
                        (tier)Enum.Parse(typeof(tier), temp[29]),
                        (tier)Enum.Parse(typeof(tier), temp[30]),
                        (tier)Enum.Parse(typeof(tier), temp[31]),
                        (tier)Enum.Parse(typeof(tier), temp[32]),
                        (tier)Enum.Parse(typeof(tier), temp[33]),
                        (tier)Enum.Parse(typeof(tier), temp[34]),
                        (tier)Enum.Parse(typeof(tier), temp[35]),
                        (tier)Enum.Parse(typeof(tier), temp[36]),
                        (tier)Enum.Parse(typeof(tier), temp[37]),
                        (tier)Enum.Parse(typeof(tier), temp[38]),
                        (tier)Enum.Parse(typeof(tier), temp[39]),
                        (tier)Enum.Parse(typeof(tier), temp[40]),
                        (tier)Enum.Parse(typeof(tier), temp[41]),
                        (tier)Enum.Parse(typeof(tier), temp[42]),
                        (tier)Enum.Parse(typeof(tier), temp[43]),
                        (tier)Enum.Parse(typeof(tier), temp[44]),
                        (tier)Enum.Parse(typeof(tier), temp[45]),
                        (tier)Enum.Parse(typeof(tier), temp[46]),
                        (tier)Enum.Parse(typeof(tier), temp[47]),
                        (tier)Enum.Parse(typeof(tier), temp[48]),
                        (tier)Enum.Parse(typeof(tier), temp[49]),
                        (tier)Enum.Parse(typeof(tier), temp[50]),
                        temp[51],
                        temp[52],
                        temp[53],
                        temp[54],
                        temp[55],
                        temp[56],
                        temp[57]
                        )
                    );
                }
            }
        }

        /// <summary>
        /// Writes one line per member with fields joined by commas in column order 0 to 57. Enums
        /// go out through ToString, so a tier of Adept is written as Adept and an unset 0 as "0",
        /// both of which Enum.Parse reads back. A null string becomes nothing between two commas.
        /// </summary>
        public static void MembersToFile()
        {
            string relpath = @"./Resources/memberList.csv";
            string filename = Path.GetFullPath(Path.Combine(Program.RunningPath, @"../../"+relpath));

            // From here the previous contents are gone. Rows are then written one at a time, and
            // the using block flushes and closes the writer whether the loop finishes or throws.
            File.WriteAllText(filename, string.Empty);

            using (var tw = new StreamWriter(filename))
            {
                for (int i = 0; i < MemberList.Count; i++)
                {
                    tw.WriteLine(
                    MemberList[i].AvatarName + ","
                    + MemberList[i].MainClass + "," + MemberList[i].Weapon + "," + MemberList[i].Guild + ","
                    + MemberList[i].Mining + "," + MemberList[i].Fiber + "," + MemberList[i].Lumber + "," + MemberList[i].Skinning + ","
                    + MemberList[i].Quarrying + "," + MemberList[i].Smelting + "," + MemberList[i].Weaving + "," + MemberList[i].Planing
                    + "," + MemberList[i].Tanning + "," + MemberList[i].Cutting + "," + MemberList[i].CraftHolyStaff + "," + MemberList[i].CraftNatureStaff
                    + "," + MemberList[i].CraftFrostStaff + "," + MemberList[i].CraftFireStaff + "," + MemberList[i].CraftCursedStaff + "," +
                    MemberList[i].CraftArcaneStaff + "," + MemberList[i].CraftClothHelm + "," + MemberList[i].CraftClothArmour + "," + MemberList[i].CraftClothBoots
                    + "," + MemberList[i].CraftLeatherHelm + "," + MemberList[i].CraftLeatherArmour + "," + MemberList[i].CraftLeatherBoots + "," +
                    MemberList[i].CraftPlateHelm + "," + MemberList[i].CraftPlateArmour + "," + MemberList[i].CraftPlateBoots + "," + MemberList[i].CraftTome
                    + "," + MemberList[i].CraftCape + "," + MemberList[i].CraftBag + "," + MemberList[i].CraftDemolitionHammer + "," + MemberList[i].CraftToolSickle
                    + "," + MemberList[i].CraftToolAxe + "," + MemberList[i].CraftToolPick + "," + MemberList[i].CraftToolKnife + "," + MemberList[i].CraftToolHammer
                    + "," + MemberList[i].Alchemist + "," + MemberList[i].Chef + "," + MemberList[i].CraftTorch + "," + MemberList[i].CraftQuarterstaff
                    + "," + MemberList[i].CraftDagger + "," + MemberList[i].CraftSpear + "," + MemberList[i].CraftBow + "," + MemberList[i].CraftShield
                    + "," + MemberList[i].CraftCrossbow + "," + MemberList[i].CraftHammer + "," + MemberList[i].CraftMace + "," + MemberList[i].CraftBattleaxe
                    + "," + MemberList[i].CraftSword + "," + MemberList[i].Role + "," + MemberList[i].Build
                    + "," + MemberList[i].HeadEquipment + "," + MemberList[i].ChestEquipment + "," + MemberList[i].BootsEquipment
                    + "," + MemberList[i].Country + "," + MemberList[i].Timezone);
                }
            }
        }

        /// <summary>
        /// Produces the same text as MembersToFile, with the same columns and the same file, but
        /// builds the whole file as one string and writes it in a single call. Each row ends with
        /// Environment.NewLine, the same ending WriteLine uses by default.
        /// </summary>
        public static void OutputMembersList()
        {
            string relpath = @"./Resources/memberList.csv";
            string filename = Path.GetFullPath(Path.Combine(Program.RunningPath, @"../../" + relpath));

            // The file is opened only after this string is complete, so the old contents stay
            // intact while rows are built; an empty MemberList produces an empty file.
            string csv = "";
            for (int i = 0; i < MemberList.Count; i++)
            {
                csv +=
                MemberList[i].AvatarName + ","
                + MemberList[i].MainClass + "," + MemberList[i].Weapon + "," + MemberList[i].Guild + ","
                + MemberList[i].Mining + "," + MemberList[i].Fiber + "," + MemberList[i].Lumber + "," + MemberList[i].Skinning + ","
                + MemberList[i].Quarrying + "," + MemberList[i].Smelting + "," + MemberList[i].Weaving + "," + MemberList[i].Planing
                + "," + MemberList[i].Tanning + "," + MemberList[i].Cutting + "," + MemberList[i].CraftHolyStaff + "," + MemberList[i].CraftNatureStaff
                + "," + MemberList[i].CraftFrostStaff + "," + MemberList[i].CraftFireStaff + "," + MemberList[i].CraftCursedStaff + "," +
                MemberList[i].CraftArcaneStaff + "," + MemberList[i].CraftClothHelm + "," + MemberList[i].CraftClothArmour + "," + MemberList[i].CraftClothBoots
                + "," + MemberList[i].CraftLeatherHelm + "," + MemberList[i].CraftLeatherArmour + "," + MemberList[i].CraftLeatherBoots + "," +
                MemberList[i].CraftPlateHelm + "," + MemberList[i].CraftPlateArmour + "," + MemberList[i].CraftPlateBoots + "," + MemberList[i].CraftTome
                + "," + MemberList[i].CraftCape + "," + MemberList[i].CraftBag + "," + MemberList[i].CraftDemolitionHammer + "," + MemberList[i].CraftToolSickle
                + "," + MemberList[i].CraftToolAxe + "," + MemberList[i].CraftToolPick + "," + MemberList[i].CraftToolKnife + "," + MemberList[i].CraftToolHammer
                + "," + MemberList[i].Alchemist + "," + MemberList[i].Chef + "," + MemberList[i].CraftTorch + "," + MemberList[i].CraftQuarterstaff
                + "," + MemberList[i].CraftDagger + "," + MemberList[i].CraftSpear + "," + MemberList[i].CraftBow + "," + MemberList[i].CraftShield
                + "," + MemberList[i].CraftCrossbow + "," + MemberList[i].CraftHammer + "," + MemberList[i].CraftMace + "," + MemberList[i].CraftBattleaxe
                + "," + MemberList[i].CraftSword + "," + MemberList[i].Role + "," + MemberList[i].Build
                + "," + MemberList[i].HeadEquipment + "," + MemberList[i].ChestEquipment + "," + MemberList[i].BootsEquipment
                + "," + MemberList[i].Country + "," + MemberList[i].Timezone + Environment.NewLine;
            }

            // A StreamWriter opened with only a path replaces any existing contents instead of
            // appending.
            using (var tw = new StreamWriter(filename))
            {
                tw.Write(csv);
            }
        }
        #endregion Static Methods
    }
}
