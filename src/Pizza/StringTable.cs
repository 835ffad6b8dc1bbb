/*
 * Maps a text key to a display string in the language currently selected on the FontManager
 * singleton. GetValue reads FontManager's CurrentLanguage, picks one of eleven per-language blocks
 * in an outer switch, and returns the literal for the key from that block's inner switch. The
 * static Get is a shortcut that routes through the shared StringTable instance. No state is kept
 * here, so every call re-reads the language and a change of CurrentLanguage shows up on the next
 * lookup. A language or key with no matching case yields the literal "UNKNOWN" rather than null.
 */
using UnityEngine;

namespace Talmeria.Pizza
{
    /// <summary>
    /// Holds no fields: the whole table lives in the switch statements of GetValue, so adding or
    /// changing text means editing code rather than loading data. Access goes through the Singleton
    /// base type, which Get below uses to reach the shared instance.
    /// </summary>
    public class StringTable : Talmeria.Up.Singleton<StringTable>
    {
        /// <summary>
        /// Does nothing and sets up no state. GetValue depends only on its key argument and on the
        /// FontManager's current language, so any instance returns the same strings as the shared
        /// one.
        /// </summary>
        public StringTable()
        {
        }

        /// <summary>
        /// Works in two stages. The outer switch chooses a language block from FontManager's
        /// CurrentLanguage, then the inner switch of that block returns the literal for the key.
        /// For example, with the language set to GERMAN and key YES, the GERMAN case is taken and
        /// "Ja" is returned. The result is never null, because every path ends in a string literal
        /// or the final "UNKNOWN".
        /// </summary>
        public string GetValue(StringKey key)
        {
            // The language is read from the FontManager singleton on every call and never stored
            // here. Text choice and font choice therefore follow the same setting, and strings a
            // caller already holds are not refreshed by this class when the language changes.
            switch (Talmeria.Up.Singleton<FontManager>.Instance.CurrentLanguage)
            {
                // Each language block lists the same set of keys in the same order as this one. A
                // key added to StringKey needs a case in every block, or that language alone falls
                // through to "UNKNOWN".
                case FontManager.Language.ENGLISH:
                    // This inner switch has no default. A key without a case here skips to the
                    // break below, and from there to the "UNKNOWN" return at the end of the
                    // method.
                    switch (key)
                    {
                        // Settings-screen labels. They are upper case in this block, while some
                        // other blocks use mixed or lower case for the same keys.
                        case StringKey.OPTION_LANGUAGE: return "LANGUAGE";
                        case StringKey.OPTION_MUTE: return "MUTE";
                        // The embedded \n is part of the returned text and splits the label over
                        // two lines wherever it is drawn. The same is done for the battery label
                        // below.
                        case StringKey.OPTION_RESTORE_PURCHASES: return "RESTORE\nPURCHASES";
                        case StringKey.OPTION_SHADOW: return "SHADOWS";
                        case StringKey.OPTION_BATTERY: return "CONSERVE\nBATTERY";

                        // Labels for the reward buttons. The REWARD_EARN text here is a single
                        // word, and the Korean block adds the thing earned to it.
                        case StringKey.REWARD_CONTINUE: return "PLAY ON";
                        case StringKey.REWARD_EARN: return "EARN";
                        case StringKey.REWARD_GACHA: return "WIN A PRIZE";
                        case StringKey.REWARD_MARK: return "RATE US";
                        case StringKey.REWARD_TIME_GIFT: return "FREE GIFT";
                        // The trailing space is part of the value, so anything a caller places
                        // straight after this text stays separated from it.
                        case StringKey.REWARD_TIME_ALARM: return "FREE GIFT IN ";
                        // This value is the same literal in every language block. Only a key's
                        // case in each block decides the output.
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "HOW TO PLAY";
                        case StringKey.TOUCH_TO_PLAY: return "TOUCH TO PLAY...";
                        // A two-sentence message joined by \n, so it is shown as two lines. The
                        // other blocks keep the same two-line split.
                        case StringKey.ALREADY_PURCHASED: return "This has already been purchased.\nYour items have been restored.";

                        // Generic dialog words for notices and the quit prompt. They are grouped
                        // together so the exit confirmation and its buttons come from one place.
                        case StringKey.NOTICE: return "Notification";
                        case StringKey.EXIT: return "Exit";
                        case StringKey.ARE_YOU_SURE: return "Are you sure you want to quit?";
                        case StringKey.YES: return "Yes";
                        case StringKey.NO: return "No";
                        case StringKey.OK: return "Ok";

                        // The two warnings about the enemy characters. This one is split into two
                        // lines with \n, while the thief warning is a single line in this block.
                        case StringKey.NPC_HOLDUP: return "Beware the thugs!\nThey will attack you!";
                        case StringKey.NPC_THIEF: return "Thieves will steal your pizzas if you touch them!";

                        // Prices are fixed text here, not values computed or fetched by this
                        // class. The three literals are identical in every language block, so
                        // changing a displayed price means editing all eleven blocks.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        // Labels for gift and character offers. LAST_CHANCE is worded differently
                        // in length across the blocks, from a short phrase to a full sentence.
                        case StringKey.DAILY_GIFT: return "Daily Gift";
                        case StringKey.GET_CHARACTERS: return "Get Characters";
                        case StringKey.FIRST_GIFT: return "First Gift";
                        case StringKey.LAST_CHANCE: return "Last chance to try";
                        // The returned literal is the same in all eleven blocks, so this label
                        // never changes with the language.
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "Increased speed";
                        // Short descriptions of the character abilities, one per AB_ key. The set
                        // of AB_ keys and their order match in every block.
                        case StringKey.AB_GANG_SPEED_DOWN: return "Thugs move slower";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "Thieves move slower";
                        case StringKey.AB_GET_MORE_PIZZA: return "Get more pizzas";
                        case StringKey.AB_DEFENCE_PIZZA: return "Thieves steal fewer pizzas";
                        case StringKey.AB_GET_MORE_GEMS: return "Get more gems";
                        case StringKey.AB_CAR_SPEED_DOWN: return "Cars move slower";

                        // The amount is written into the text itself; nothing here reads or
                        // formats a number, so a different amount needs new literals in each
                        // block.
                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // C# does not allow one switch section to fall through into the next, so this
                    // break is required. It also carries an unmatched key out of the outer switch
                    // to the "UNKNOWN" return.
                    break;
                // Indonesian block. It keeps the English key order line by line, so entries can be
                // compared row by row with the block above.
                case FontManager.Language.INDONESIA:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "BAHASA";
                        case StringKey.OPTION_MUTE: return "BISU";
                        // The \n splits this label into two lines, matching the two-line layout
                        // used for the same key in the English block.
                        case StringKey.OPTION_RESTORE_PURCHASES: return "MENGEMBALIKAN\nPEMBELIAN";
                        case StringKey.OPTION_SHADOW: return "BAYANGAN";
                        case StringKey.OPTION_BATTERY: return "MENGHEMAT\nBATERAI";

                        case StringKey.REWARD_CONTINUE: return "LANJUT MAIN";
                        case StringKey.REWARD_EARN: return "DAPATKAN";
                        case StringKey.REWARD_GACHA: return "MENANGKAN HADIAH";
                        case StringKey.REWARD_MARK: return "BERI KAMI NILAI";
                        case StringKey.REWARD_TIME_GIFT: return "BONUS GRATIS";
                        // Ends with a space like the English version, so anything placed straight
                        // after it stays separated.
                        case StringKey.REWARD_TIME_ALARM: return "BONUS GRATIS DALAM ";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "CARA BERMAIN";
                        case StringKey.TOUCH_TO_PLAY: return "SENTUH UNTUK BERMAIN...";
                        case StringKey.ALREADY_PURCHASED: return "Ini sudah dibeli.\nItem Anda telah dipulihkan.";

                        case StringKey.NOTICE: return "Pemberitahuan";
                        case StringKey.EXIT: return "Keluar";
                        case StringKey.ARE_YOU_SURE: return "Anda yakin ingin keluar?";
                        case StringKey.YES: return "Ya";
                        case StringKey.NO: return "Tidak";
                        case StringKey.OK: return "Oke";

                        // The \n in this warning puts the second sentence on its own line, the
                        // same split as in the English block.
                        case StringKey.NPC_HOLDUP: return "Waspadalah terhadap para preman!\nMereka akan menyerangmu!";
                        case StringKey.NPC_THIEF: return "Para pencuri akan mencuri pizzamu kalau kamu menyentuh mereka!";

                        // The price literals are copied unchanged from the English block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "Bonus Harian";
                        case StringKey.GET_CHARACTERS: return "Dapatkan Karakter";
                        case StringKey.FIRST_GIFT: return "Hadiah Pertama";
                        case StringKey.LAST_CHANCE: return "Kesempatan terakhir untuk mencoba";
                        // Same literal as in every other block, whatever the language.
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "Peningkatan kecepatan";
                        // Ability descriptions in Indonesian. The gang and thief entries use
                        // different words for the two enemy types, as the English block does.
                        case StringKey.AB_GANG_SPEED_DOWN: return "Perampok bergerak lebih lamban";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "Pencuri bergerak lebih lamban";
                        case StringKey.AB_GET_MORE_PIZZA: return "Dapatkan lebih banyak pizza";
                        case StringKey.AB_DEFENCE_PIZZA: return "Pencuri mencuri lebih sedikit pizza";
                        case StringKey.AB_GET_MORE_GEMS: return "Dapatkan lebih banyak permata";
                        case StringKey.AB_CAR_SPEED_DOWN: return "Mobil bergerak lebih lamban";

                        // The amount and the word after it are returned exactly as in the English
                        // block.
                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;
                // German block. It follows the same key order as the blocks above, and its labels
                // mix upper, lower and title case.
                case FontManager.Language.GERMAN:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "Sprache";
                        case StringKey.OPTION_MUTE: return "stumm";
                        // The \n splits this label over two lines; the battery label below is
                        // split the same way.
                        case StringKey.OPTION_RESTORE_PURCHASES: return "Restoration\nKauf";
                        case StringKey.OPTION_SHADOW: return "Schatten";
                        case StringKey.OPTION_BATTERY: return "Betriebsdauer\nder Batterien";

                        case StringKey.REWARD_CONTINUE: return "WEITERSPIELEN";
                        case StringKey.REWARD_EARN: return "VERDIENEN";
                        case StringKey.REWARD_GACHA: return "GEWINNE EINEN PREIS";
                        case StringKey.REWARD_MARK: return "BEWERTE UNS";
                        case StringKey.REWARD_TIME_GIFT: return "GESCHENK";
                        case StringKey.REWARD_TIME_ALARM: return "GESCHENK IN ";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "SPIELANLEITUNG";
                        case StringKey.TOUCH_TO_PLAY: return "BERÜHRE, UM ZU SPIELEN...";
                        // The \n separates the two sentences of the purchase message onto two
                        // lines.
                        case StringKey.ALREADY_PURCHASED: return "Dies wurde bereits gekauft.\nIhre Artikel wurden wiederhergestellt.";

                        case StringKey.NOTICE: return "Benachrichtigung";
                        case StringKey.EXIT: return "Schließen";
                        // Unlike the single-line English prompt, this text carries a \n, so it
                        // spans two lines where it is drawn.
                        case StringKey.ARE_YOU_SURE: return "Sind Sie sicher, dass Sie die\nAnwendung schließen möchten?";
                        case StringKey.YES: return "Ja";
                        case StringKey.NO: return "Nein";
                        case StringKey.OK: return "Ok";

                        case StringKey.NPC_HOLDUP: return "Nimm dich vor den Gangstern in Acht!\nSie werden dich angreifen!";
                        case StringKey.NPC_THIEF: return "Diebe werden deine Pizzas stehlen, wenn du sie berührst!";

                        // Price literals identical to those of every other block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "Tägliches Geschenk";
                        case StringKey.GET_CHARACTERS: return "Figuren besorgen";
                        case StringKey.FIRST_GIFT: return "Erstes Geschenk";
                        // This entry is shorter than its English counterpart; the key, not the
                        // length, decides which text is returned.
                        case StringKey.LAST_CHANCE: return "Letzter Versuch";
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "Erhöhte Geschwindigkeit";
                        // German ability texts; the gang and thief keys keep their distinct enemy
                        // words.
                        case StringKey.AB_GANG_SPEED_DOWN: return "Verbrecher bewegen sich langsamer";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "Diebe bewegen sich langsamer";
                        case StringKey.AB_GET_MORE_PIZZA: return "Hol dir mehr Pizzen";
                        case StringKey.AB_DEFENCE_PIZZA: return "Diebe stehlen weniger Pizzen";
                        case StringKey.AB_GET_MORE_GEMS: return "Hol dir mehr Edelsteine";
                        case StringKey.AB_CAR_SPEED_DOWN: return "Autos bewegen sich langsamer";

                        // The amount and the word after it match the English block.
                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;
                // Korean block. The settings labels here carry no \n, so each is returned as a
                // single line.
                case FontManager.Language.KOREAN:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "언어";
                        case StringKey.OPTION_MUTE: return "음소거";
                        case StringKey.OPTION_RESTORE_PURCHASES: return "구입복원";
                        case StringKey.OPTION_SHADOW: return "그림자";
                        case StringKey.OPTION_BATTERY: return "배터리절약";

                        case StringKey.REWARD_CONTINUE: return "이어 하기";
                        // This entry adds the thing earned to the label rather than using a single
                        // verb as the English block does.
                        case StringKey.REWARD_EARN: return "보석 얻기";
                        case StringKey.REWARD_GACHA: return "캐릭터 뽑기";
                        case StringKey.REWARD_MARK: return "평점 남기기";
                        case StringKey.REWARD_TIME_GIFT: return "무료선물";
                        // The trailing space is kept, as in the other blocks, so anything placed
                        // after it stays separated.
                        case StringKey.REWARD_TIME_ALARM: return "무료선물 남은시간 ";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "조작법";
                        case StringKey.TOUCH_TO_PLAY: return "터치하여 시작...";
                        // Two lines joined by \n, matching the layout of the other blocks for this
                        // key.
                        case StringKey.ALREADY_PURCHASED: return "이미 구매한 상품입니다.\n자동으로 구매 복원을 진행합니다.";

                        case StringKey.NOTICE: return "알림";
                        case StringKey.EXIT: return "종료";
                        case StringKey.ARE_YOU_SURE: return "정말 종료하시겠습니까?";
                        case StringKey.YES: return "예";
                        case StringKey.NO: return "아니오";
                        case StringKey.OK: return "확인";
                        // The NPC warnings follow the dialog words directly, in the same order as
                        // the other blocks.
                        case StringKey.NPC_HOLDUP: return "강도를 조심하세요!\n그들은 당신을 공격합니다.";
                        case StringKey.NPC_THIEF: return "거지들은 당신에게서 피자를 뺏어갑니다.";

                        // Price literals identical to every other block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "매일 선물";
                        case StringKey.GET_CHARACTERS: return "캐릭터 획득";
                        case StringKey.FIRST_GIFT: return "첫번째 선물";
                        case StringKey.LAST_CHANCE: return "마지막 기회 입니다.";
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "이동속도 증가";
                        // Korean ability texts; each is a short phrase rather than a full
                        // sentence.
                        case StringKey.AB_GANG_SPEED_DOWN: return "강도 속도 감소";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "거지 이동 속도 감소";
                        case StringKey.AB_GET_MORE_PIZZA: return "피자를 많이 얻음";
                        case StringKey.AB_DEFENCE_PIZZA: return "피자를 조금 빼앗김";
                        case StringKey.AB_GET_MORE_GEMS: return "보석을 많이 얻음";
                        case StringKey.AB_CAR_SPEED_DOWN: return "자동차 속도 감소";

                        // The one block where the word after the amount is translated; every other
                        // block returns the same "+300 Gems" text.
                        case StringKey.PACKAGE_GOLD_ADD: return "+300 보석";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;
                // Japanese block, same key set and order as the blocks above.
                case FontManager.Language.JAPANESE:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "言語";
                        case StringKey.OPTION_MUTE: return "ミュート";
                        case StringKey.OPTION_RESTORE_PURCHASES: return "購入を復元";
                        case StringKey.OPTION_SHADOW: return "影";
                        case StringKey.OPTION_BATTERY: return "バッテリーを節約";

                        case StringKey.REWARD_CONTINUE: return "で遊ぶ";
                        case StringKey.REWARD_EARN: return "稼ぐ";
                        case StringKey.REWARD_GACHA: return "賞を取る";
                        case StringKey.REWARD_MARK: return "私たちを評価する";
                        case StringKey.REWARD_TIME_GIFT: return "無料のギフト";
                        // Ends with a space like the other blocks' versions of this key, so
                        // anything placed after it stays separated.
                        case StringKey.REWARD_TIME_ALARM: return "で無料のギフト ";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "遊び方";
                        case StringKey.TOUCH_TO_PLAY: return "遊ぶ為にタッチする";
                        // The \n splits the purchase message into two lines, as in the other
                        // blocks.
                        case StringKey.ALREADY_PURCHASED: return "これは既に購入されました。\nあなたのアイテムは復元されました。";

                        case StringKey.NOTICE: return "お知らせ";
                        case StringKey.EXIT: return "出る";
                        case StringKey.ARE_YOU_SURE: return "本当に止めますか? ";
                        case StringKey.YES: return "はい";
                        case StringKey.NO: return "いいえ";
                        case StringKey.OK: return "OK";
                        // The \n puts the second sentence on its own line.
                        case StringKey.NPC_HOLDUP: return "殺し屋に注意しましょう!\nあなたを攻撃します! .";
                        case StringKey.NPC_THIEF: return "もし触ると、泥棒があなたのピザを盗みます。";

                        // Price literals identical to every other block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "今日のギフト";
                        case StringKey.GET_CHARACTERS: return "キャラクターをゲット";
                        case StringKey.FIRST_GIFT: return "初めてのギフト";
                        case StringKey.LAST_CHANCE: return "お試しのラストチャンスです";
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "速度が上がりました";
                        // Japanese ability texts; gang and thief keys keep distinct words.
                        case StringKey.AB_GANG_SPEED_DOWN: return "強盗団がゆっくり動きます";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "泥棒がゆっくり動きます";
                        case StringKey.AB_GET_MORE_PIZZA: return "もっとピザを手に入れる";
                        case StringKey.AB_DEFENCE_PIZZA: return "泥棒が少しピザを盗みます";
                        case StringKey.AB_GET_MORE_GEMS: return "もっと宝石を手に入れる";
                        case StringKey.AB_CAR_SPEED_DOWN: return "車がゆっくり動きます";

                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;
                // Russian block, same key set and order as the English one. Its settings labels
                // are lower case, while the reward labels further down are upper case.
                case FontManager.Language.RUSSIAN:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "язык";
                        case StringKey.OPTION_MUTE: return "немой";
                        // The \n places the two words of this label on separate lines; the battery
                        // label is split the same way.
                        case StringKey.OPTION_RESTORE_PURCHASES: return "покупка\nВосстановление";
                        case StringKey.OPTION_SHADOW: return "тень";
                        case StringKey.OPTION_BATTERY: return "экономия\nбатареи";

                        case StringKey.REWARD_CONTINUE: return "Играть";
                        case StringKey.REWARD_EARN: return "Заработать";
                        case StringKey.REWARD_GACHA: return "ВЫИГРАТЬ ПРИЗ";
                        case StringKey.REWARD_MARK: return "ОЦЕНИТЕ НАС";
                        case StringKey.REWARD_TIME_GIFT: return "БЕСПЛАТНЫЙ ПОДАРОК";
                        // The trailing space keeps anything placed straight after this text
                        // separated from it.
                        case StringKey.REWARD_TIME_ALARM: return "БЕСПЛАТНЫЙ ПОДАРОК ЧЕРЕЗ ";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "КАК ИГРАТЬ";
                        case StringKey.TOUCH_TO_PLAY: return "НАЖМИТЕ, ЧТОБЫ НАЧАТЬ ИГРУ";
                        // Two sentences on two lines via \n.
                        case StringKey.ALREADY_PURCHASED: return "Вы уже купили этот предмет.\nВаш инвентарь был восстановлен.";

                        case StringKey.NOTICE: return "Уведомление";
                        case StringKey.EXIT: return "Выход";
                        case StringKey.ARE_YOU_SURE: return "Уверены, что хотите выйти?";
                        case StringKey.YES: return "Да";
                        case StringKey.NO: return "Нет";
                        case StringKey.OK: return "Ok";

                        // The \n puts the second sentence of the warning on its own line.
                        case StringKey.NPC_HOLDUP: return "Опасайтесь хулиганов!\nОни нападут на вас!";
                        case StringKey.NPC_THIEF: return "Воришки украдут у вас пиццу, если вы дотронетесь до них!";

                        // Price literals identical to every other block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "Подарок дня";
                        case StringKey.GET_CHARACTERS: return "Получить персонажи";
                        case StringKey.FIRST_GIFT: return "Первый подарок";
                        case StringKey.LAST_CHANCE: return "Последний шанс попытаться";
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "Увеличенная скорость";
                        // Russian ability texts; gang and thief entries use different nouns.
                        case StringKey.AB_GANG_SPEED_DOWN: return "Бандиты движутся медленнее";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "Воры движутся медленнее";
                        case StringKey.AB_GET_MORE_PIZZA: return "Взять больше пиццы";
                        case StringKey.AB_DEFENCE_PIZZA: return "Воры украли меньше пиццы";
                        case StringKey.AB_GET_MORE_GEMS: return "Взять больше сокровищ";
                        case StringKey.AB_CAR_SPEED_DOWN: return "Машины движутся медленнее";

                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;
                // Spanish block, same key set and order as the blocks above.
                case FontManager.Language.SPANISH:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "idioma";
                        case StringKey.OPTION_MUTE: return "mudo";
                        // The \n splits this label over two lines, as with the battery label
                        // below.
                        case StringKey.OPTION_RESTORE_PURCHASES: return "compra\nRestauración";
                        case StringKey.OPTION_SHADOW: return "sombra";
                        case StringKey.OPTION_BATTERY: return "Guardar\nla batería";

                        case StringKey.REWARD_CONTINUE: return "A jugar";
                        case StringKey.REWARD_EARN: return "Ganar";
                        case StringKey.REWARD_GACHA: return "CONSIGUE UN PREMIO";
                        case StringKey.REWARD_MARK: return "VALÓRANOS";
                        case StringKey.REWARD_TIME_GIFT: return "REGALO GRATIS";
                        // Ends with a space, so anything placed straight after it stays separated.
                        case StringKey.REWARD_TIME_ALARM: return "REGALO GRATIS EN ";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "CÓMO JUGAR";
                        case StringKey.TOUCH_TO_PLAY: return "TOCA PARA JUGAR";
                        case StringKey.ALREADY_PURCHASED: return "Se ha adquirido.\nTus objetos se ha restaurado.";

                        case StringKey.NOTICE: return "Notificación";
                        case StringKey.EXIT: return "Salir";
                        case StringKey.ARE_YOU_SURE: return "¿Estás seguro de que quieres salir?";
                        case StringKey.YES: return "Sí";
                        case StringKey.NO: return "No";
                        case StringKey.OK: return "Vale";
                        // The warning is split across two lines by \n.
                        case StringKey.NPC_HOLDUP: return "¡Ojo con los matones,\nque reparten de lo lindo!";
                        case StringKey.NPC_THIEF: return "¡Si tocas a algún chorizo, te quedarás sin pizza!";

                        // Price literals identical to every other block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "Regalo diario";
                        case StringKey.GET_CHARACTERS: return "Obtener caracteres";
                        case StringKey.FIRST_GIFT: return "Primer regalo";
                        case StringKey.LAST_CHANCE: return "Última oportunidad para probar";
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "Velocidad aumentada";
                        // Spanish ability texts; the gang and thief keys use different nouns.
                        case StringKey.AB_GANG_SPEED_DOWN: return "Los matones se mueven más despacio";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "Los ladrones se mueven más despacio";
                        case StringKey.AB_GET_MORE_PIZZA: return "Consigue más pizzas";
                        case StringKey.AB_DEFENCE_PIZZA: return "Los ladrones roban menos pizzas";
                        case StringKey.AB_GET_MORE_GEMS: return "Consigue más gemas";
                        case StringKey.AB_CAR_SPEED_DOWN: return "Los coches se mueven más despacio";

                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;
                // Portuguese block, same key set and order as the English one.
                case FontManager.Language.PORTUGUESE:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "língua";
                        case StringKey.OPTION_MUTE: return "mudo";
                        // Two-line label via \n; the battery label is split the same way.
                        case StringKey.OPTION_RESTORE_PURCHASES: return "compra\nrestauração";
                        case StringKey.OPTION_SHADOW: return "sombra";
                        case StringKey.OPTION_BATTERY: return "poupança\nde bateria";

                        case StringKey.REWARD_CONTINUE: return "Continuar a Jogar";
                        case StringKey.REWARD_EARN: return "Ganhe";
                        case StringKey.REWARD_GACHA: return "GANHE UM PRÉMIO";
                        case StringKey.REWARD_MARK: return "CLASSIFIQUE-NOS";
                        case StringKey.REWARD_TIME_GIFT: return "OFERTA GRÁTIS";
                        // The trailing space keeps anything placed after this text separated.
                        case StringKey.REWARD_TIME_ALARM: return "OFERTA GRÁTIS EM ";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "COMO JOGAR";
                        case StringKey.TOUCH_TO_PLAY: return "TOQUE PARA JOGAR";
                        case StringKey.ALREADY_PURCHASED: return "Isto já foi comprado.\nOs seus itens foram restaurados.";

                        case StringKey.NOTICE: return "Notificação";
                        case StringKey.EXIT: return "Sair";
                        case StringKey.ARE_YOU_SURE: return "Tem a certeza de que quer desistir?";
                        case StringKey.YES: return "Sim";
                        case StringKey.NO: return "Não";
                        case StringKey.OK: return "Ok";
                        // The \n places the second sentence on its own line.
                        case StringKey.NPC_HOLDUP: return "Cuidado com os bandidos!\nEles irão atacá-lo!";
                        case StringKey.NPC_THIEF: return "Ladrões irão roubar as suas pizzas, se lhes tocar!";

                        // Price literals identical to every other block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "Oferta Diária";
                        case StringKey.GET_CHARACTERS: return "Obter Personagens";
                        case StringKey.FIRST_GIFT: return "Primeira Oferta";
                        case StringKey.LAST_CHANCE: return "Última possibilidade de experimentar";
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "Maior velocidade";
                        // Portuguese ability texts; these are among the longest entries in the
                        // table, which matters wherever the text must fit a fixed area.
                        case StringKey.AB_GANG_SPEED_DOWN: return "Os bandidos movimentam-se mais lentamente";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "Os ladrões movimentam-se mais lentamente";
                        case StringKey.AB_GET_MORE_PIZZA: return "Obter mais pizzas";
                        case StringKey.AB_DEFENCE_PIZZA: return "Os ladrões roubam menos pizzas";
                        case StringKey.AB_GET_MORE_GEMS: return "Obter mais pedras preciosas";
                        case StringKey.AB_CAR_SPEED_DOWN: return "Os carros movimentam-se mais lentamente";

                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;
                // French block. Like the English one, its settings labels are upper case, and it
                // keeps the same key set and order.
                case FontManager.Language.FRENCH:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "LANGUE";
                        case StringKey.OPTION_MUTE: return "MUTE";
                        // Two-line label via \n; the battery label below is split the same way.
                        case StringKey.OPTION_RESTORE_PURCHASES: return "RESTAURER\nLES ACHATS";
                        case StringKey.OPTION_SHADOW: return "OMBRES";
                        case StringKey.OPTION_BATTERY: return "PRÉSERVER\nLA BATTERIE";

                        case StringKey.REWARD_CONTINUE: return "Continuer";
                        case StringKey.REWARD_EARN: return "Gagner";
                        case StringKey.REWARD_GACHA: return "GAGNER UN PRIX";
                        case StringKey.REWARD_MARK: return "NOUS ÉVALUER";
                        case StringKey.REWARD_TIME_GIFT: return "CADEAU GRATUIT";
                        // Ends with a space, so anything placed straight after it stays separated.
                        case StringKey.REWARD_TIME_ALARM: return "CADEAU GRATUIT DANS ";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "COMMENT JOUER";
                        case StringKey.TOUCH_TO_PLAY: return "APPUYER POUR JOUER...";
                        case StringKey.ALREADY_PURCHASED: return "Cet article a déjà été acheté.\nVos articles ont été restaurés.";

                        case StringKey.NOTICE: return "Notification";
                        case StringKey.EXIT: return "Quitter";
                        case StringKey.ARE_YOU_SURE: return "Êtes-vous sûr de vouloir quitter?";
                        case StringKey.YES: return "Oui";
                        case StringKey.NO: return "Non";
                        case StringKey.OK: return "OK";
                        // The \n splits the warning into two lines.
                        case StringKey.NPC_HOLDUP: return "Méfiez-vous des voyous!\n Ils vous agresseront!";
                        case StringKey.NPC_THIEF: return "Les voleurs rafleront vos pizzas si vous les touchez!";

                        // Price literals identical to every other block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "Cadeau du jour";
                        case StringKey.GET_CHARACTERS: return "Obtenir des personnages";
                        case StringKey.FIRST_GIFT: return "Premier cadeau";
                        case StringKey.LAST_CHANCE: return "Dernière chance pour essayer";
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "Augmentation de la vitesse";
                        // French ability texts; gang and thief keys keep distinct nouns.
                        case StringKey.AB_GANG_SPEED_DOWN: return "Les voyous bougent plus lentement";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "Les voleurs bougent plus lentement";
                        case StringKey.AB_GET_MORE_PIZZA: return "Obtenir plus de pizzas";
                        case StringKey.AB_DEFENCE_PIZZA: return "Les voleurs raflent moins de pizzas";
                        case StringKey.AB_GET_MORE_GEMS: return "Obtenir plus de gemmes";
                        case StringKey.AB_CAR_SPEED_DOWN: return "Les voitures bougent plus lentement";

                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;
                // Turkish block. Its upper-case labels are written out directly with the dotted
                // capital İ, so no case conversion is applied here.
                case FontManager.Language.TURKISH:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "DİL";
                        case StringKey.OPTION_MUTE: return "SESSİZ";
                        // Two-line label via \n; the battery label is split the same way.
                        case StringKey.OPTION_RESTORE_PURCHASES: return "ALIMLARI\nİADE ET";
                        case StringKey.OPTION_SHADOW: return "GÖLGELER";
                        case StringKey.OPTION_BATTERY: return "BATARYAYI\nKORU";

                        case StringKey.REWARD_CONTINUE: return "Oyna";
                        case StringKey.REWARD_EARN: return "Kazan";
                        case StringKey.REWARD_GACHA: return "BİR ÖDÜL KAZAN";
                        case StringKey.REWARD_MARK: return "BİZİ DEĞERLENDİRİN";
                        case StringKey.REWARD_TIME_GIFT: return "HEDİYE";
                        // The trailing space keeps anything placed after this text separated.
                        case StringKey.REWARD_TIME_ALARM: return "HEDİYELER ŞURADA ";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "NASIL OYNANIR";
                        case StringKey.TOUCH_TO_PLAY: return "OYNAMAK İÇİN DOKUN...";
                        case StringKey.ALREADY_PURCHASED: return "Bu zaten satın alındı.\nÖğeleriniz iade edildi. ";

                        case StringKey.NOTICE: return "Bildiri";
                        case StringKey.EXIT: return "Çıkış";
                        case StringKey.ARE_YOU_SURE: return "Çıkmak istediğinize emin misiniz?";
                        case StringKey.YES: return "Evet";
                        case StringKey.NO: return "Hayır";
                        case StringKey.OK: return "Tamam";

                        // The \n places the second sentence on its own line.
                        case StringKey.NPC_HOLDUP: return "Haydutlara dikkat et!\nSana saldıracaklar!";
                        case StringKey.NPC_THIEF: return "Hırsızlara dokunursan pizzalarını çalacaklar!";

                        // Price literals identical to every other block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "Günlük Hediye";
                        case StringKey.GET_CHARACTERS: return "Karakter Kazan";
                        case StringKey.FIRST_GIFT: return "İlk Hediye";
                        case StringKey.LAST_CHANCE: return "Denemek için son şans";
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "Arttırılmış hız";
                        // Turkish ability texts; gang and thief keys use different nouns.
                        case StringKey.AB_GANG_SPEED_DOWN: return "Haydutlar daha yavaş hareket eder";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "Hırsızlar daha yavaş hareket eder";
                        case StringKey.AB_GET_MORE_PIZZA: return "Daha fazla pizza kazan";
                        case StringKey.AB_DEFENCE_PIZZA: return "Hırsızlar daha az pizza çalar";
                        case StringKey.AB_GET_MORE_GEMS: return "Daha fazla cevher kazan";
                        case StringKey.AB_CAR_SPEED_DOWN: return "Arabalar daha yavaş hareket eder";

                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;
                // Chinese block, same key set and order as the others. Its punctuation uses
                // full-width characters such as the ideographic comma and question mark.
                case FontManager.Language.CHINESE:
                    switch (key)
                    {
                        case StringKey.OPTION_LANGUAGE: return "语言";
                        case StringKey.OPTION_MUTE: return "静音";
                        // This label, like the other settings labels in this block, is a single
                        // line without \n.
                        case StringKey.OPTION_RESTORE_PURCHASES: return "恢复所购物品";
                        case StringKey.OPTION_SHADOW: return "阴影";
                        case StringKey.OPTION_BATTERY: return "节省电池";

                        case StringKey.REWARD_CONTINUE: return "继续游戏";
                        case StringKey.REWARD_EARN: return "获得";
                        case StringKey.REWARD_GACHA: return "获奖";
                        case StringKey.REWARD_MARK: return "对我们进行评价";
                        case StringKey.REWARD_TIME_GIFT: return "赠品";
                        case StringKey.REWARD_TIME_ALARM: return "在 里面的赠品";
                        case StringKey.REWARD_LIKE_US: return "FACEBOOK";

                        case StringKey.HOW_TO_PLAY: return "怎样玩";
                        case StringKey.TOUCH_TO_PLAY: return "触摸开始游戏...";
                        // The \n splits the purchase message into two lines.
                        case StringKey.ALREADY_PURCHASED: return "已购买过该物品。\n你的物品已恢复";

                        case StringKey.NOTICE: return "通知";
                        case StringKey.EXIT: return "退出";
                        case StringKey.ARE_YOU_SURE: return "你确定想要退出？";
                        case StringKey.YES: return "是";
                        case StringKey.NO: return "否";
                        case StringKey.OK: return "好的";

                        // Two lines joined by \n.
                        case StringKey.NPC_HOLDUP: return "注意暴徒！\n他们会攻击你！";
                        case StringKey.NPC_THIEF: return "如果你碰到小偷，他们会偷走你的披萨！";

                        // Price literals identical to every other block.
                        case StringKey.CHAR_PRICE_COMMON: return "0,99€";
                        case StringKey.CHAR_PRICE_RARE: return "1.99€";
                        case StringKey.CHAR_PRICE_LEGEND: return "9.99€";

                        case StringKey.DAILY_GIFT: return "每日礼物";
                        case StringKey.GET_CHARACTERS: return "获得角色";
                        case StringKey.FIRST_GIFT: return "第一个礼物";
                        case StringKey.LAST_CHANCE: return "最后一次尝试的机会";
                        case StringKey.INGAME_REC: return "● REC";//Do not localized

                        // ability
                        case StringKey.AB_SPEED_UP: return "已加速";
                        // Chinese ability texts; the gang and thief keys use different nouns.
                        case StringKey.AB_GANG_SPEED_DOWN: return "暴徒移动得更慢";
                        case StringKey.AB_THIEF_SPEED_DOWN: return "小偷移动得更慢";
                        case StringKey.AB_GET_MORE_PIZZA: return "获得更多披萨";
                        case StringKey.AB_DEFENCE_PIZZA: return "小偷偷走较少的披萨";
                        case StringKey.AB_GET_MORE_GEMS: return "获得更多宝石";
                        case StringKey.AB_CAR_SPEED_DOWN: return "汽车移动得更慢";

                        case StringKey.PACKAGE_GOLD_ADD: return "+300 Gems";

                    }
                    // Required by C#'s no-fall-through rule; an unmatched key leaves here for the
                    // final "UNKNOWN" return.
                    break;

            }
            // Reached when the language matches none of the eleven cases, or when the chosen block
            // has no case for the key. Callers get this visible placeholder instead of null, so a
            // missing entry shows up as "UNKNOWN" on screen.
            return "UNKNOWN";
        }

        /// <summary>
        /// A static shortcut so callers need not fetch the instance themselves. It returns exactly
        /// what GetValue returns for the same key and current language.
        /// </summary>
        public static string Get(StringKey key)
        {
            // Goes through the shared instance of the Singleton base type, not through any
            // instance a caller may have built with the public constructor. The result is the same
            // either way, because GetValue keeps no per-instance state.
            return Talmeria.Up.Singleton<StringTable>.Instance.GetValue(key);
        }
    }
}
