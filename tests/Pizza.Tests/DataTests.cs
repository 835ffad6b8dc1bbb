/*
 * Checks the save files, tables, language switching, font styles and the guarded integer.
 * Play.ToMenu returns the folder the game keeps its files in, and passing that folder back
 * restarts there, so a test can save, alter a file or a setting, and start again to see what is
 * read back. Character.sav is read through UtilFile.ReadStringFromSaveFile, which undoes its
 * encryption, while Option.sav is parsed as plain JSON. Process-wide settings such as device id,
 * culture and package version are restored in finally blocks so that later tests see them
 * unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Talmeria.Pizza;
using Talmeria.Up;
using UnityEngine;
using Xunit;

namespace Pizza.Tests
{
    public class DataTests
    {
        [Fact]
        public void FirstStartWritesBothSavesAndTheNextStartReadsThemBack()
        {
            string folder = Play.ToMenu();

            // Characters whose GET_ROUTE is FREE are the ones a first start must own, with the
            // first of them selected.
            var free = TableCharacter.Instance.m_DicData.Values.Where(d => d.GET_ROUTE == "FREE").Select(d => d.KEY).ToList();
            Assert.NotEmpty(free);
            // The raw file is encrypted, so "gold" must not appear in it, although the decrypted
            // JSON holds gold 100.
            Assert.DoesNotContain("gold", File.ReadAllText(Path.Combine(folder, "files", "Character.sav")));
            FileCharacter.Data saved = ReadCharacterSave();
            Assert.Equal(100, saved.gold);
            Assert.Equal(free, saved.listCharacters);
            Assert.Equal(free[0], saved.currentCharacter);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, saved.deviceID);
            JObject option = ReadOptionSave(folder);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)option["deviceID"]);
            Assert.Equal("ENGLISH", (string)option["language"]);
            Assert.True(Play.Shows("100"));

            // Gold written as 157 and saved is read back on the restart and shown on the menu.
            Singleton<GameMain>.Instance.Gold = 157;
            Singleton<GameMain>.Instance.SaveToFile();
            Play.ToMenu(folder);
            Assert.Equal(157, Singleton<GameMain>.Instance.Gold);
            Assert.True(Play.Shows("157"));
        }

        [Fact]
        public void ASaveFromAnotherDeviceOrWithABadHashOrCutShortStartsAfresh()
        {
            string device = SystemInfo.deviceUniqueIdentifier;
            string folder = Play.ToMenu();
            Singleton<GameMain>.Instance.Gold = 157;
            Singleton<GameMain>.Instance.SaveToFile();
            try
            {
                // Under another device id the existing save is rejected: gold falls back to 100
                // and both files are rewritten with the new id.
                SystemInfo.deviceUniqueIdentifier = "another-device";
                Play.ToMenu(folder);
                Assert.Equal(100, Singleton<GameMain>.Instance.Gold);
                Assert.Equal("another-device", ReadCharacterSave().deviceID);
                Assert.Equal("another-device", (string)ReadOptionSave(folder)["deviceID"]);
            }
            finally
            {
                SystemInfo.deviceUniqueIdentifier = device;
            }

            Play.ToMenu(folder);
            Singleton<GameMain>.Instance.Gold = 157;
            Singleton<GameMain>.Instance.SaveToFile();
            string path = Path.Combine(folder, "files", "Character.sav");
            string text = File.ReadAllText(path);
            // Flipping the first character between '0' and '1' breaks the stored check, so the
            // read returns the given default "none".
            File.WriteAllText(path, (text[0] == '0' ? "1" : "0") + text.Substring(1));
            Assert.Equal("none", UtilFile.ReadStringFromSaveFile("Character.sav", "none"));
            string option = Path.Combine(folder, "files", "Option.sav");
            // Cutting Option.sav to 30 characters leaves it unreadable, and the next start
            // rewrites both saves with defaults and the current id.
            File.WriteAllText(option, File.ReadAllText(option).Substring(0, 30));
            Play.ToMenu(folder);
            Assert.Equal(100, Singleton<GameMain>.Instance.Gold);
            Assert.Equal(100, ReadCharacterSave().gold);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)ReadOptionSave(folder)["deviceID"]);
        }

        [Fact]
        public void AThreePartVersionOrACommaDecimalLocaleKeepsBothSavesAndReadsTableFloats()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            string version = AndroidJavaObject.PackageVersionName;
            try
            {
                // "1.2.3" must come out as version 1.2, and "1.0" must still be 1.0 under fr-FR,
                // where the decimal separator is a comma.
                foreach (var (name, locale, ver) in new[] { ("1.2.3", "en-US", 1.2f), ("1.0", "fr-FR", 1.0f) })
                {
                    string folder = Play.ToMenu();
                    Singleton<GameMain>.Instance.Gold = 157;
                    Sound.Instance.Mute = true;
                    Singleton<GameMain>.Instance.SaveToFile();
                    AndroidJavaObject.PackageVersionName = name;
                    // Clearing the cached name makes the next start read the newly set
                    // PackageVersionName.
                    VersionCache.Clear();
                    CultureInfo.CurrentCulture = new CultureInfo(locale);
                    Play.ToMenu(folder);
                    Assert.Equal(157, Singleton<GameMain>.Instance.Gold);
                    Assert.True(FileOption.Instance.isMute);
                    Singleton<GameMain>.Instance.SaveToFile();
                    Assert.Equal(ver, ReadCharacterSave().ver);
                    Assert.Equal(ver, (float)ReadOptionSave(folder)["ver"]);
                }
                // Still under fr-FR from the last pass, the cell "1.5" must parse as 1.5; two rows
                // and two columns fit the five cells after the tab split.
                TableLoader.Instance.LoadTable(TableBytes(2, 2, "\t\tSPEED\t\t1.5"));
                Assert.Equal(1.5f, TableLoader.Instance.GetFloat("SPEED", 0));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                AndroidJavaObject.PackageVersionName = version;
                VersionCache.Clear();
            }
        }

        /// <summary>Drops the version name AndroidVersionCheck keeps for the process.</summary>
        private class VersionCache : AndroidVersionCheck
        {
            public static void Clear() => verName = null;
        }

        [Fact]
        public void ChoosingALanguageInOptionsChangesTextsAndNamesAndIsSaved()
        {
            string folder = Play.ToMenu();
            Assert.Equal("LANGUAGE", StringTable.Get(StringKey.OPTION_LANGUAGE));
            // option_01 opens the options screen, and ger_01 picks German there.
            Play.Tap(Play.Find("option_01"));
            Play.Wait(1f);
            Play.Tap(Play.Find("ger_01"));

            Assert.Equal(FontManager.Language.GERMAN, FontManager.Instance.CurrentLanguage);
            string german = StringTable.Get(StringKey.OPTION_LANGUAGE);
            Assert.NotEqual("LANGUAGE", german);
            Assert.True(Play.Shows(german));
            Assert.Equal("GERMAN", (string)ReadOptionSave(folder)["language"]);
            // The names were reloaded from the GERMAN_NAME column the shared loader now holds.
            TableLoader loader = TableLoader.Instance;
            for (int i = 0; i < loader.GetLength(); i++)
            {
                // Keys are uppercased before lookup, so each row's GERMAN_NAME must match the name
                // stored under KEY.
                Assert.Equal(loader.GetString("GERMAN_NAME", i), TableCharacter.Instance.GetName(loader.GetString("KEY", i).ToUpper()));
            }
            Assert.All(CharManager.Instance.GetCharInfo(), c => Assert.NotEqual(string.Empty, c.charName));

            // After a restart in the same folder, the German choice and its texts come back from
            // Option.sav.
            Play.ToMenu(folder);
            Assert.Equal(FontManager.Language.GERMAN, FontManager.Instance.CurrentLanguage);
            Assert.Equal(german, StringTable.Get(StringKey.OPTION_LANGUAGE));
        }

        [Fact]
        public void TablesHoldANameARouteAndTalkLinesForEveryCharacterInEveryLanguage()
        {
            Play.Start();
            // MAX is left out of the enum names because it has no table row.
            string[] keys = Enum.GetNames(typeof(CharManager.CharType)).Where(k => k != "MAX").ToArray();
            foreach (FontManager.Language language in Enum.GetValues(typeof(FontManager.Language)))
            {
                TableCharacter.Instance.Load(language.ToString());
                TableTalk.Instance.Load(language.ToString());
                // The four PACKAGE keys also need a name and a valid route, while talk lines are
                // required only for characters and HOBO.
                foreach (string key in keys.Concat(new[] { "PACKAGE01", "PACKAGE02", "PACKAGE03", "PACKAGE04" }))
                {
                    Assert.NotEqual(string.Empty, TableCharacter.Instance.GetName(key));
                    Assert.True(Enum.IsDefined(typeof(CharManager.CharGetInfo.GetRoute), TableCharacter.Instance.GetRoute(key)), key);
                }
                foreach (string key in keys.Concat(new[] { "HOBO" }))
                {
                    TableTalk.Data talk = TableTalk.Instance.GetData(key);
                    Assert.True(talk != null, key);
                    Assert.All(talk.BASIC.Concat(talk.KILL_PLAYER).Concat(talk.PIZZA_DELIVERY).Concat(talk.PIZZA_LOST)
                        .Concat(talk.DEATH_BY_NPC).Concat(talk.DEATH_BY_OBJECT), line => Assert.NotEqual(string.Empty, line));
                }
            }
            var routes = TableCharacter.Instance.m_DicData.Values.Select(d => d.GET_ROUTE).ToList();
            Assert.Contains("FREE", routes);
            Assert.Contains("COMMON", routes);
            Assert.Contains("RARE", routes);
        }

        [Fact]
        public void StringTableHasEveryKeyInElevenLanguagesAndUnknownForAMissingOne()
        {
            Play.Start();
            // English texts are captured before any switch so that every other language's
            // HOW_TO_PLAY can be compared against them.
            var english = Enum.GetValues(typeof(StringKey)).Cast<StringKey>().ToDictionary(k => k, StringTable.Get);
            foreach (FontManager.Language language in Enum.GetValues(typeof(FontManager.Language)))
            {
                FontManager.Instance.CurrentLanguage = language;
                foreach (StringKey key in english.Keys)
                {
                    Assert.NotEqual("UNKNOWN", StringTable.Get(key));
                }
                Assert.True(language == FontManager.Language.ENGLISH || StringTable.Get(StringKey.HOW_TO_PLAY) != english[StringKey.HOW_TO_PLAY], language.ToString());
                // Casting 999 gives a key outside the enum, which is asserted to return "UNKNOWN"
                // in every language.
                Assert.Equal("UNKNOWN", StringTable.Get((StringKey)999));
            }
        }

        [Fact]
        public void ALanguageChangeSwapsTheFontSizesStylesByScaleAndNotifiesOnce()
        {
            // The styles are checked at a 720 by 1280 screen, where NORMAL_TEXT in Korean is
            // asserted to be size 40.
            Play.Start(null, 720, 1280);
            int notified = 0;
            Talmeria.Up.Event.Instance.RegisterObserver(GameMain.EventList.LANGUAGE_CHANGED, () => notified++, false);

            FontManager.Instance.CurrentLanguage = FontManager.Language.KOREAN;
            // Setting the same language twice raises only one LANGUAGE_CHANGED notification.
            FontManager.Instance.CurrentLanguage = FontManager.Language.KOREAN;
            GUIStyle style = FontManager.Instance.GetStyle(FontManager.Styles.NORMAL_TEXT);
            Assert.Equal(1, notified);
            Assert.Equal("KoreanATR", style.font.name);
            Assert.Equal(40, style.fontSize);
            GUIStyle name = FontManager.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT);
            int size = name.fontSize;
            // ReScale is asserted to leave CHAR_NAME_TEXT's size unchanged.
            FontManager.Instance.ReScale();
            Assert.Equal(size, name.fontSize);

            FontManager.Instance.CurrentLanguage = FontManager.Language.FRENCH;
            Assert.Equal(2, notified);
            // The style fetched earlier is the same object, now carrying the French font.
            Assert.Equal("Barthowheel Regular", style.font.name);
        }

        [Fact]
        public void TableLoaderSkipsTheLeadingCellsAndReadsRowsByColumnName()
        {
            Play.Start();
            TableLoader loader = TableLoader.Instance;
            // The asserts fit this reading: one leading cell is skipped, and the remaining nine
            // form three rows of three with a blank first column. These are the header ("", KEY,
            // NAME), then ("", a, Line\nTwo) and ("", b, x); the header is not counted, so the
            // length is 2.
            loader.LoadTable(TableBytes(3, 3, "\t\tKEY\tNAME\t\ta\tLine\\nTwo\t\tb\tx"));

            Assert.Equal(2, loader.GetLength());
            Assert.Equal("a", loader.GetString("KEY", 0));
            Assert.Equal("Line\nTwo", loader.GetString("NAME", 0));
            Assert.Equal("x", loader.GetString("NAME", 1));
            // A column name absent from the header reads as the empty string.
            Assert.Equal(string.Empty, loader.GetString("ENGLISH_NAME", 1));
        }

        [Fact]
        public void CIntRefusesATamperedValue()
        {
            // Clears the log so that Last below sees only this test's lines.
            StandIn.TakeLog();
            CInt gold = new CInt();
            Assert.Equal(0, gold.Value);
            gold.Value = 1234;
            Assert.Equal(1234, gold.Value);

            // FieldInfo.SetValue on an unboxed struct would change only a copy, so the value is
            // boxed, altered and unboxed back.
            object boxed = gold;
            FieldInfo stored = typeof(CInt).GetField("m_value", BindingFlags.NonPublic | BindingFlags.Instance);
            // XOR with 1 flips the low bit of the stored field, after which Value reads -1 and the
            // "Memory Hacking" line is logged.
            stored.SetValue(boxed, (int)stored.GetValue(boxed) ^ 1);
            gold = (CInt)boxed;
            Assert.Equal(-1, gold.Value);
            Assert.Contains("== Memory Hacking ==", StandIn.TakeLog().Last());
        }

        private static FileCharacter.Data ReadCharacterSave()
        {
            return JsonConvert.DeserializeObject<FileCharacter.Data>(UtilFile.ReadStringFromSaveFile("Character.sav"));
        }

        private static JObject ReadOptionSave(string folder)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(folder, "files", "Option.sav")));
        }

        /// <summary>A table in the data files' layout, its cells encrypted through the game's own save writer.</summary>
        private static byte[] TableBytes(int rows, int columns, string cells)
        {
            // Routing the cells through the save writer gives them the same encryption the table
            // reader expects.
            UtilFile.WriteStringToSaveFile("table.tmp", cells, true);
            string encrypted = File.ReadAllText(UtilFile.PathForSaveFile("table.tmp"));
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                // BinaryWriter stores rows and columns as 4-byte integers and the text with a
                // length prefix.
                writer.Write(rows);
                writer.Write(columns);
                writer.Write(encrypted);
            }
            // MemoryStream.ToArray still works after the writer has closed the stream.
            return stream.ToArray();
        }
    }
}
