/*
 * Holds the current display language and a fixed set of GUIStyle objects. Their font, alignment,
 * size and color depend on that language and on the UI scale. Awake picks a language from the
 * system setting without loading anything. The first assignment to CurrentLanguage loads the
 * styles and the talk table, then tells observers of the change. GetStyle hands out the shared
 * style objects. ReScale recomputes only their font sizes, and GetTail maps the language to a
 * short code.
 */
using Talmeria;
using Talmeria.Up;
using UnityEngine;

namespace Talmeria.Pizza
{
    public class FontManager : Singleton<FontManager>
    {
        public enum Language
        {
            ENGLISH,
            INDONESIA,
            GERMAN,
            KOREAN,
            JAPANESE,
            SPANISH,
            RUSSIAN,
            PORTUGUESE,
            FRENCH,
            TURKISH,
            CHINESE
        }

        public enum Styles
        {
            NORMAL_TEXT,
            BUTTON_TEXT,
            ON_BUTTON_TEXT,
            CHAR_NAME_TEXT,
            NPC_TALK,
            SCORE,
            TOP_SCORE,
            GOLD,
            REWARD,
            TITLE,
            REC,
            EXP_CHAR_NAME,
            BUY_POPUP_PRICE
        }

        /// <summary>
        /// Read through CurrentLanguage. LoadStyles depends on it already holding the new value,
        /// which is why the setter assigns it first.
        /// </summary>
        protected FontManager.Language curLang;

        /// <summary>
        /// False until LoadStyles first finishes. The CurrentLanguage setter uses it to force the
        /// first load.
        /// </summary>
        protected bool isLoaded;

        /// <summary>
        /// Every style object is created once and then changed in place. A reference obtained from
        /// GetStyle therefore reflects later language and scale changes.
        /// </summary>
        protected GUIStyle stNormalText = new GUIStyle();

        protected GUIStyle stButtonText = new GUIStyle();

        protected GUIStyle stOnButtonText = new GUIStyle();

        protected GUIStyle stCharNameText = new GUIStyle();

        protected GUIStyle stNpcTalk = new GUIStyle();

        protected GUIStyle stGold = new GUIStyle();

        protected GUIStyle stScore = new GUIStyle();

        protected GUIStyle stTopScore = new GUIStyle();

        protected GUIStyle stReward = new GUIStyle();

        protected GUIStyle stTitle = new GUIStyle();

        protected GUIStyle stRec = new GUIStyle();

        protected GUIStyle stExpCharName = new GUIStyle();

        protected GUIStyle stBuyPopupPrice = new GUIStyle();

        public FontManager.Language CurrentLanguage
        {
            get
            {
                return this.curLang;
            }
            set
            {
                // Only a real change takes this branch: it reloads styles and the talk table and
                // notifies observers.
                if (curLang != value)
                {
                    curLang = value;
                    LoadStyles();
                    // The talk table is keyed by the enum member's name, such as "KOREAN", not by
                    // the short code from GetTail.
                    Singleton<TableTalk>.Instance.Load(curLang.ToString());
                    // Observers receive the new language as the only element of the argument
                    // array.
                    Singleton<Talmeria.Up.Event>.Instance.NotifyObservers(GameMain.EventList.LANGUAGE_CHANGED, new object[]
					{
						curLang
					});
                }
                // Awake sets curLang without loading, so the first assignment ever must load even
                // when the value equals the system language. After that, assigning the same value
                // does nothing. A first assignment with a new value loads only once, because
                // LoadStyles above has already set isLoaded.
                if (isLoaded)
                {
                    return;
                }
                LoadStyles();
                Singleton<TableTalk>.Instance.Load(curLang.ToString());
                Singleton<Talmeria.Up.Event>.Instance.NotifyObservers(GameMain.EventList.LANGUAGE_CHANGED, new object[]
				{
					curLang
				});
            }
        }

        /// <summary>
        /// Returns a two-letter code for the current language. JAPANESE gives "JP" and CHINESE
        /// gives "ZH". All eleven members are covered, so the empty result appears only for a value
        /// outside the enum.
        /// </summary>
        public static string GetTail()
        {
            string result = string.Empty;
            switch (Singleton<FontManager>.Instance.CurrentLanguage)
            {
                case FontManager.Language.ENGLISH:
                    result = "EN";
                    break;
                case FontManager.Language.INDONESIA:
                    result = "ID";
                    break;
                case FontManager.Language.GERMAN:
                    result = "DE";
                    break;
                case FontManager.Language.KOREAN:
                    result = "KO";
                    break;
                case FontManager.Language.JAPANESE:
                    result = "JP";
                    break;
                case FontManager.Language.SPANISH:
                    result = "ES";
                    break;
                case FontManager.Language.PORTUGUESE:
                    result = "PT";
                    break;
                case FontManager.Language.RUSSIAN:
                    result = "RU";
                    break;
                case FontManager.Language.FRENCH:
                    result = "FR";
                    break;
                case FontManager.Language.TURKISH:
                    result = "TR";
                    break;
                case FontManager.Language.CHINESE:
                    result = "ZH";
                    break;
            }
            return result;
        }

        protected override void Awake()
        {
            base.Awake();
            // Lets a duplicate instance leave without touching the language of the instance
            // already kept by the singleton.
            if (FontManager.instance_ != this)
            {
                return;
            }
            // No styles are loaded here. They stay empty until the first CurrentLanguage
            // assignment.
            curLang = GetFromSystemLanguage();
        }

        /// <summary>
        /// Maps only seven system languages. French, Turkish, Chinese and every other language fall
        /// through to ENGLISH, so FRENCH, TURKISH and CHINESE are reached only by assigning
        /// CurrentLanguage.
        /// </summary>
        public FontManager.Language GetFromSystemLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Indonesian:
                    {
                        return FontManager.Language.INDONESIA;
                    }
                case SystemLanguage.Korean:
                    {
                        return FontManager.Language.KOREAN;
                    }
                case SystemLanguage.German:
                    {
                        return FontManager.Language.GERMAN;
                    }
                case SystemLanguage.Japanese:
                    {
                        return FontManager.Language.JAPANESE;
                    }
                case SystemLanguage.Spanish:
                    {
                        return FontManager.Language.SPANISH;
                    }
                case SystemLanguage.Russian:
                    {
                        return FontManager.Language.RUSSIAN;
                    }
                case SystemLanguage.Portuguese:
                    {
                        return FontManager.Language.PORTUGUESE;
                    }
            }
            return FontManager.Language.ENGLISH;
        }

        protected void LoadStyles()
        {
            // Korean gets its own font, and every other language shares the other font. Both come
            // from the resource loader by path.
            Font font = null;
            switch (CurrentLanguage)
            {
                case FontManager.Language.KOREAN:
                    {
                        font = Singleton<Resource>.Instance.Load<Font>("Font/KoreanATR");
                        break;
                    }
                default:
                    {
                        font = Singleton<Resource>.Instance.Load<Font>("Font/Barthowheel Regular");
                        break;
                    }
            }
            stNormalText.font = font;
            stNormalText.alignment = TextAnchor.UpperLeft;
            // Each size is a base pixel size times UIRoot's Scale, truncated by the int cast. For
            // example, 30 × 1.5 gives 45, and 30 × 0.75 gives 22.5, which becomes 22.
            stNormalText.fontSize = (int)(30f * Singleton<UIRoot>.Instance.Scale);
            // Colors are built from 0–255 channel values. This orange is reused by several of the
            // styles below.
            stNormalText.normal.textColor = Util.ToColor(226, 139, 10, 255);
            stButtonText.font = font;
            stButtonText.alignment = TextAnchor.UpperCenter;
            stButtonText.fontSize = (int)(30f * Singleton<UIRoot>.Instance.Scale);
            stButtonText.normal.textColor = Util.ToColor(226, 139, 10, 255);
            stOnButtonText.font = font;
            stOnButtonText.alignment = TextAnchor.MiddleCenter;
            stOnButtonText.fontSize = (int)(36f * Singleton<UIRoot>.Instance.Scale);
            stOnButtonText.normal.textColor = Color.white;
            stCharNameText.font = font;
            stCharNameText.alignment = TextAnchor.MiddleCenter;
            stCharNameText.fontSize = (int)(48f * Singleton<UIRoot>.Instance.Scale);
            stCharNameText.normal.textColor = Util.ToColor(226, 139, 10, 255);
            // No text color is assigned to stNpcTalk here, unlike the other styles.
            stNpcTalk.font = font;
            stNpcTalk.alignment = TextAnchor.UpperCenter;
            stNpcTalk.fontSize = (int)(40f * Singleton<UIRoot>.Instance.Scale);
            stGold.font = font;
            stGold.alignment = TextAnchor.UpperRight;
            stGold.fontSize = (int)(44f * Singleton<UIRoot>.Instance.Scale);
            stGold.normal.textColor = Color.white;
            stScore.font = font;
            stScore.alignment = TextAnchor.UpperLeft;
            stScore.fontSize = (int)(44f * Singleton<UIRoot>.Instance.Scale);
            stScore.normal.textColor = Color.white;
            stTopScore.font = font;
            stTopScore.alignment = TextAnchor.UpperLeft;
            stTopScore.fontSize = (int)(32f * Singleton<UIRoot>.Instance.Scale);
            stTopScore.normal.textColor = Color.white;
            stReward.font = font;
            stReward.alignment = TextAnchor.MiddleCenter;
            stReward.fontSize = (int)(40f * Singleton<UIRoot>.Instance.Scale);
            stReward.normal.textColor = Color.white;
            stTitle.font = font;
            stTitle.alignment = TextAnchor.UpperCenter;
            stTitle.fontSize = (int)(48f * Singleton<UIRoot>.Instance.Scale);
            stTitle.normal.textColor = Util.ToColor(226, 139, 10, 255);
            stRec.font = font;
            stRec.alignment = TextAnchor.UpperCenter;
            stRec.fontSize = (int)(24f * Singleton<UIRoot>.Instance.Scale);
            stRec.normal.textColor = Util.ToColor(255, 0, 0, 255);
            stExpCharName.font = font;
            stExpCharName.alignment = TextAnchor.MiddleCenter;
            stExpCharName.fontSize = (int)(24 * Singleton<UIRoot>.Instance.Scale);
            stExpCharName.normal.textColor = Util.ToColor(226, 139, 10, 255);
            stBuyPopupPrice.font = font;
            stBuyPopupPrice.alignment = TextAnchor.MiddleCenter;
            stBuyPopupPrice.fontSize = (int)(24 * Singleton<UIRoot>.Instance.Scale);
            stBuyPopupPrice.normal.textColor = Util.ToColor(255, 255, 255, 255);


            // Set last, so the CurrentLanguage setter treats loading as done only after every
            // style has been filled.
            isLoaded = true;
        }

        /// <summary>
        /// Recomputes only the font sizes, and the fonts and colors stay as they are. The base
        /// numbers repeat those in LoadStyles, so change both places together or a rescale will
        /// give different sizes than a language change.
        /// </summary>
        public void ReScale()
        {
            stNormalText.fontSize = (int)(30f * Singleton<UIRoot>.Instance.Scale);
            stButtonText.fontSize = (int)(30f * Singleton<UIRoot>.Instance.Scale);
            stOnButtonText.fontSize = (int)(36f * Singleton<UIRoot>.Instance.Scale);
            stCharNameText.fontSize = (int)(48f * Singleton<UIRoot>.Instance.Scale);
            stNpcTalk.fontSize = (int)(40f * Singleton<UIRoot>.Instance.Scale);
            stGold.fontSize = (int)(44f * Singleton<UIRoot>.Instance.Scale);
            stScore.fontSize = (int)(44f * Singleton<UIRoot>.Instance.Scale);
            stTopScore.fontSize = (int)(32f * Singleton<UIRoot>.Instance.Scale);
            stReward.fontSize = (int)(40f * Singleton<UIRoot>.Instance.Scale);
            stTitle.fontSize = (int)(48f * Singleton<UIRoot>.Instance.Scale);
            stRec.fontSize = (int)(24f * Singleton<UIRoot>.Instance.Scale);
            stExpCharName.fontSize = (int)(24f * Singleton<UIRoot>.Instance.Scale);
            stBuyPopupPrice.fontSize = (int)(24f * Singleton<UIRoot>.Instance.Scale);
        }

        /// <summary>
        /// Returns the shared style object itself, so changes a caller makes to it reach every
        /// other user. Returns null for a value outside the enum.
        /// </summary>
        public GUIStyle GetStyle(FontManager.Styles st)
        {
            GUIStyle result = null;
            switch (st)
            {
                case FontManager.Styles.NORMAL_TEXT:
                    {
                        result = stNormalText;
                        break;
                    }
                case FontManager.Styles.BUTTON_TEXT:
                    {
                        result = stButtonText;
                        break;
                    }
                case FontManager.Styles.ON_BUTTON_TEXT:
                    {
                        result = stOnButtonText;
                        break;
                    }
                case FontManager.Styles.CHAR_NAME_TEXT:
                    {
                        result = stCharNameText;
                        break;
                    }
                case FontManager.Styles.NPC_TALK:
                    {
                        result = stNpcTalk;
                        break;
                    }
                case FontManager.Styles.SCORE:
                    {
                        result = stScore;
                        break;
                    }
                case FontManager.Styles.TOP_SCORE:
                    {
                        result = stTopScore;
                        break;
                    }
                case FontManager.Styles.GOLD:
                    {
                        result = stGold;
                        break;
                    }
                case FontManager.Styles.REWARD:
                    {
                        result = stReward;
                        break;
                    }
                case FontManager.Styles.TITLE:
                    {
                        result = stTitle;
                        break;
                    }
                case FontManager.Styles.REC:
                    {
                        result = stRec;
                        break;
                    }
                case FontManager.Styles.EXP_CHAR_NAME:
                    {
                        result = stExpCharName;
                        break;
                    }
                case FontManager.Styles.BUY_POPUP_PRICE:
                    {
                        result = stBuyPopupPrice;
                        break;
                    }
            }
            return result;
        }
    }
}
