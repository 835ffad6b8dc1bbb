/*
 * Drives the title screen and in-game HUD: the score, top-score and gold labels, the row of menu
 * buttons, a sliding board image, a full-screen fade overlay, a "new record" banner and a framed
 * screenshot used for sharing. OnAttach loads textures, creates the icons and buttons, lays them
 * out and subscribes to game events, and OnDettach removes those subscriptions. Each frame
 * UpdateGUI advances CurState, biAdjustX, alpha and the banner rectangle and handles Escape, and
 * DrawGUI paints from those same fields. Popups are created on first request and reused after
 * that. Sharing runs as a coroutine that composes the image through ScreenShotIntoFrame and waits
 * on isScreenShotWorking.
 */
using UnityEngine;
using System.Collections;
using Talmeria.Up;
using SNS;
using Event = Talmeria.Up.Event;

namespace Talmeria.Pizza
{
    public class MainGUI : Singleton<MainGUI>, UIChild
    {
        /// <summary>
        /// Integer layer passed to UIRoot.AddChild; the badges and the reward popup use MAIN_BUTTON
        /// + 1 so they sit on their own layer next to the buttons.
        /// </summary>
        public enum DrawOrder
        {
            MAIN_BUTTON = -100,
            INTRO = 0,
            POPUP_OPTION = 100,
            POPUP_QUIT = 200,
            LOADING = 1000,
        }
        /// <summary>
        /// The event handlers set GAME_START and GAME_OVER; UpdateGUI then moves GAME_START to
        /// GAME_PLAYING and GAME_OVER to TOP once the board slide ends.
        /// </summary>
        public enum State
        {
            TOP,
            GAME_START,
            GAME_PLAYING,
            GAME_OVER,
            OPTION,
            CHARACTER,
        }


        /// <summary>
        /// Multiplier on the banner size on top of UIRoot scale; 1 keeps the banner at plain UI
        /// scale.
        /// </summary>
        private const float newRecordWeight = 1f;


        /// <summary>
        /// bi is the board drawn at 0.7 of UI scale in DrawGUI; bg is stretched over the whole
        /// screen and tinted with alpha.
        /// </summary>
        protected Texture2D bi, //  big bulletin board background
            bg;
        /// <summary>
        /// When false, DrawGUI returns before drawing anything.
        /// </summary>
        protected bool bShow = true;

        /// <summary>
        /// Direction of the overlay fade: true raises alpha toward 1, false lowers it toward 0.
        /// </summary>
        protected bool isFadeIn;
        protected Rect rcTextGold, rcTextPizza, rcTextTopPizza;
        /// <summary>
        /// Overlay opacity, kept within 0..1 by UpdateGUI.
        /// </summary>
        protected float alpha;
        /// <summary>
        /// Horizontal pixel offset added to the board while it slides; it starts at 0, grows past
        /// Screen.width in GAME_START and shrinks back to 0 or below in GAME_OVER.
        /// </summary>
        protected float biAdjustX;

        /// <summary>
        /// UIRoot scale captured at attach time; the layout code below reads UIRoot.Instance.Scale
        /// directly each time.
        /// </summary>
        protected float sc;
        /// <summary>
        /// Screen.height in landscape and Screen.width otherwise, so icon sizes follow the same
        /// screen edge in both orientations; it is recomputed in OnChangeScreenRatio.
        /// </summary>
        protected float absHeight;
        public State CurState { get; set; }

        #region UIChild Member
        public UITexture iconGold; // coin icon
        public UITexture iconPizza; // pizza icon

        /// <summary>
        /// iconNew marks the recruit button when new characters exist; iconHot is created hidden
        /// and shares iconNew's position.
        /// </summary>
        public UITexture iconNew, iconHot;

        /// <summary>
        /// Language-specific cutscene images; SetupCutScene creates them once and swaps their image
        /// when the language changes.
        /// </summary>
        public UICutSceneTexture csCatchHim, csRunAway, csThanks;

        // buttons on game 
        protected UIButton btPlay, btOption, btRank, btAchiev, btRecruit, btShare, btMoreGames;
        #endregion

        #region POPUP Member
        /// <summary>
        /// Each popup stays null until its Show method first runs; some are built with new, others
        /// are added as components to GameMain's GameObject.
        /// </summary>
        public QuitGUI popupQuit;
        public OptionGUI popupOption;
        public CharacterGUI popupCharacter;
        public RandomBoxGUI popupRandomBox;
        public RewardGUI popupReward;
        public GetCharacterPopup popupGetCharacter;
        public ExpCharacterPopup popupExpCharacter;
        public BuyCharacterPopup popupBuyCharacter;
        public EveryplayGUI everyplayGUI;
        #endregion

        #region NewRecord 신기록 GUI
        /// <summary>
        /// Banner state: isShowNewRecord is the slide-in phase and isHideNewRecord the slide-out
        /// phase, and newRecordTime is when the current phase began.
        /// </summary>
        protected Texture2D newRecord;
        protected AudioClip auNewRecord;
        protected bool isShowNewRecord;
        protected bool isHideNewRecord;
        protected float newRecordTime;
        protected float newRecordSlideX;
        /// <summary>
        /// Next Time.time at which UpdateGUI runs its once-per-second checks.
        /// </summary>
        protected float checkTime;
        protected Rect rcNewRecord;
        #endregion

        #region ScreenShot    
        /// <summary>
        /// frame is kept for the on-screen preview; frame2 is reloaded, scaled and painted into for
        /// each share, then set to null by ClearFrameImage.
        /// </summary>
        protected Texture2D frame, // frame into GUI
            frame2; // frame into Texture
        /// <summary>
        /// Ten digit textures indexed by digit value, scaled once to the frame size on first use
        /// and cached after that.
        /// </summary>
        protected Texture2D[] csNumFont;
        protected bool isShowScreenShot;  // is show screenshot
        /// <summary>
        /// Set true while ScreenShotIntoFrame composes frame2; ShareImage waits until it is false.
        /// </summary>
        protected bool isScreenShotWorking; // is screenshot grebbing now?
        protected Texture2D scaleTextureOut;
        #endregion

        /// <summary>
        /// True once the overlay has faded out; after FadeOrangeIn sets alpha to 1, UpdateGUI
        /// lowers it by 2 per second, so this turns true about 0.5 s later.
        /// </summary>
        public bool IsOverlapDone
        {
            get
            {
                if (this.alpha <= 0.001f)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Order matters: the icons, cutscenes and buttons must exist before SetRect and
        /// SetButtonPosition read their sizes and rectangles, and the observers are registered last
        /// so no event arrives before the layout is done.
        /// </summary>
        public void OnAttach()
        {
            sc = UIRoot.Instance.Scale;

            // Example: a 1920x1080 landscape screen gives absHeight 1080, and icons become 0.09 *
            // 1080 = 97.2 px square.
            absHeight = GameMain.Instance.IsLandscape() ? Screen.height : Screen.width;

            bi = Resource.Instance.Load<Texture2D>("UI/BI02");
            bg = Resource.Instance.Load<Texture2D>("UI/bg_color");
            newRecord = Resource.Instance.Load<Texture2D>("UI/newrecord");
            auNewRecord = Resource.Instance.Load<AudioClip>("SFX/newrecord");

            // Gold and pizza icons share the MAIN_BUTTON layer with the buttons; SetRect places
            // them.
            iconGold = new UITexture();
            iconGold.Create("UI/gold");
            UIRoot.Instance.AddChild(iconGold, (int)DrawOrder.MAIN_BUTTON);

            iconPizza = new UITexture();
            iconPizza.Create("UI/pizza_icon");
            UIRoot.Instance.AddChild(iconPizza, (int)DrawOrder.MAIN_BUTTON);

            // Both badges start hidden; SetShow and PopPlayButton show iconNew only when
            // FileCharacter.listNewChar is non-empty.
            iconNew = new UITexture();
            iconNew.Create("UI/new");
            UIRoot.Instance.AddChild(iconNew, (int)DrawOrder.MAIN_BUTTON + 1);
            iconNew.SetShow(false);
            iconHot = new UITexture();
            iconHot.Create("UI/hot");
            UIRoot.Instance.AddChild(iconHot, (int)DrawOrder.MAIN_BUTTON + 1);
            iconHot.SetShow(false);

            // Must run before SetButtonPosition, which calls SetScale on the three cutscene
            // textures.
            SetupCutScene();

            // Each button is created from two image paths; clicks are not handled per button but
            // arrive through the BUTTON_CLICKED event, where OnButtonClicked matches the sender
            // against these fields.
            btPlay = new UIButton();
            btPlay.Create("UI/play_01", "UI/play_02");
            UIRoot.Instance.AddChild(btPlay, (int)DrawOrder.MAIN_BUTTON);

            btOption = new UIButton();
            btOption.Create("UI/option_01", "UI/option_02");
            UIRoot.Instance.AddChild(btOption, (int)DrawOrder.MAIN_BUTTON);

            btRank = new UIButton();
            btRank.Create("UI/rank_01", "UI/rank_02");
            UIRoot.Instance.AddChild(btRank, (int)DrawOrder.MAIN_BUTTON);

            btAchiev = new UIButton();
            btAchiev.Create("UI/achievements_01", "UI/achievements_02");
            UIRoot.Instance.AddChild(btAchiev, (int)DrawOrder.MAIN_BUTTON);

            btRecruit = new UIButton();
            btRecruit.Create("UI/recruit_01", "UI/recruit_02");
            UIRoot.Instance.AddChild(btRecruit, (int)DrawOrder.MAIN_BUTTON);

            btShare = new UIButton();
            btShare.Create("UI/share_01", "UI/share_02");
            UIRoot.Instance.AddChild(btShare, (int)DrawOrder.MAIN_BUTTON);

            btMoreGames = new UIButton();
            btMoreGames.Create("UI/moregame_01", "UI/moregame_02");
            UIRoot.Instance.AddChild(btMoreGames, (int)DrawOrder.MAIN_BUTTON);

            SetRect();
            SetButtonPosition();

            // Every observer added here is removed in OnDettach with the same handler, so the two
            // lists must stay in step.
            Event.Instance.RegisterObserver(GameMain.EventList.GAME_START, OnGameStart);
            Event.Instance.RegisterObserver(GameMain.EventList.GAME_OVER, OnGameOver);
            Event.Instance.RegisterObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
            Event.Instance.RegisterObserver(GameMain.EventList.CHARACTER_DIE, OnCharacterDie);
            Event.Instance.RegisterObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
            Event.Instance.RegisterObserver(GameMain.EventList.LANGUAGE_CHANGED, OnLanguageChanged);
        }

        public void OnDettach()
        {
            // Skips removal when Event.CheckInstance reports no Event instance.
            if (!Event.CheckInstance())
                return;
            Event.Instance.RemoveObserver(GameMain.EventList.GAME_START, OnGameStart);
            Event.Instance.RemoveObserver(GameMain.EventList.GAME_OVER, OnGameOver);
            Event.Instance.RemoveObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
            Event.Instance.RemoveObserver(GameMain.EventList.CHARACTER_DIE, OnCharacterDie);
            Event.Instance.RemoveObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
            Event.Instance.RemoveObserver(GameMain.EventList.LANGUAGE_CHANGED, OnLanguageChanged);
        }

        /// <summary>
        /// Image paths are a fixed prefix plus FontManager.GetTail(), so each language has its own
        /// art; the first call creates and hides each texture, and later calls from
        /// OnLanguageChanged only swap the image, keeping its layer and visibility.
        /// </summary>
        private void SetupCutScene()
        {
            string tail = FontManager.GetTail();
            if (csCatchHim == null)
            {
                csCatchHim = new UICutSceneTexture();
                csCatchHim.Create("UI/cutscene-catch-" + tail);
                UIRoot.Instance.AddChild(csCatchHim, (int)DrawOrder.MAIN_BUTTON);
                csCatchHim.SetShow(false);
            }
            else
            {
                csCatchHim.SetImage("UI/cutscene-catch-" + tail);
            }

            if (csRunAway == null)
            {
                csRunAway = new UICutSceneTexture();
                csRunAway.Create("UI/cutscene-run-" + tail);
                UIRoot.Instance.AddChild(csRunAway, (int)DrawOrder.MAIN_BUTTON);
                csRunAway.SetShow(false);
            }
            else
            {
                csRunAway.SetImage("UI/cutscene-run-" + tail);
            }

            if (csThanks == null)
            {
                csThanks = new UICutSceneTexture();
                csThanks.Create("UI/cutscene-thankyou-" + tail);
                UIRoot.Instance.AddChild(csThanks, (int)DrawOrder.MAIN_BUTTON);
                csThanks.SetShow(false);
            }
            else
            {
                csThanks.SetImage("UI/cutscene-thankyou-" + tail);
            }
        }

        protected void SetRect()
        {
            // All sizes are fractions of absHeight; with absHeight 1080 the pizza icon sits at
            // (21.6, 21.6) and is 97.2 px square.
            iconPizza.SetRect(new Rect(absHeight * 0.02f, absHeight * 0.02f,
                absHeight * 0.09f, absHeight * 0.09f)); // pizza

            iconGold.SetRect(new Rect(Screen.width - absHeight * 0.12f, absHeight * 0.02f,
                absHeight * 0.09f, absHeight * 0.09f)); // gold

            // Score text starts just right of the pizza icon (21.6 + 97.2 + 10.8 = 129.6 in the
            // example), and the top-score text sits directly under the icon at y = 118.8.
            rcTextPizza = new Rect(iconPizza.GetRect().x + iconPizza.GetRect().width + absHeight * 0.01f,
                iconPizza.GetRect().y, absHeight * 0.5f, absHeight * 0.5f);
            rcTextTopPizza = new Rect(iconPizza.GetRect().x,
                iconPizza.GetRect().y + iconPizza.GetRect().height,
                rcTextPizza.width * 1.2f, rcTextPizza.height);

            // Gold text runs from mid-screen to just short of the gold icon; on a 1920-wide screen
            // it starts at 960 and is 960 - 145.8 = 814.2 wide, ending at 1774.2, while the icon
            // starts at 1920 - 129.6 = 1790.4.
            rcTextGold = new Rect(Screen.width * 0.5f, iconGold.GetRect().y, Screen.width * 0.5f - iconGold.GetRect().width * 1.5f, absHeight * 0.5f);
        }

        protected void SetButtonPosition()
        {
            // About button position.
            // This method refers to Texture's width and height so no need to referr screen ratio.            
            if (GameMain.Instance.IsLandscape())
            {
                // Landscape puts all seven buttons in one centered row; example: seven 120-px
                // buttons give padding 20, a total of 6 * 20 + 840 = 960 and sx = (1920 - 960) / 2
                // = 480.
                int btCount = 7;
                // Calculates width padding between buttons
                int buttonPadding = btOption.Width / 6;
                // Calculates total button width
                int sumBtnWidth = buttonPadding * (btCount - 1) + btRank.Width + btShare.Width + btRecruit.Width +
                    btPlay.Width + btOption.Width + btAchiev.Width + btMoreGames.Width;
                int sx = (Screen.width - sumBtnWidth) / 2;
                // Each button's top is sy minus its own height, so all bottoms line up a quarter
                // of the option button's height above the screen bottom.
                int sy = Screen.height - (int)(btOption.Height * 0.25f);

                int x = sx, y;
                // Left to right: recruit, share, option, more games, play, rank, achievements;
                // each hide position keeps the same x and sits below the bottom edge for
                // SlideHide.
                for (int i = 0; i < btCount; i++)
                {
                    UIButton curButton = null;
                    switch (i)
                    {
                        case 0:
                            curButton = btRecruit; break;
                        case 1:
                            curButton = btShare; break;
                        case 2:
                            curButton = btOption; break;
                        case 3:
                            curButton = btMoreGames; break;
                        case 4:
                            curButton = btPlay; break;
                        case 5:
                            curButton = btRank; break;
                        case 6:
                            curButton = btAchiev; break;
                    }
                    y = sy - curButton.Height;
                    curButton.SetPosition(x, y);
                    curButton.SetHidePosition(x, Screen.height + buttonPadding);
                    x += curButton.Width + buttonPadding;
                }
            }
            else
            {
                // Portrait first lays out five buttons in a row, then reshuffles some into a
                // second row below.
                int btCount = 5;
                // Calculates width padding between buttons
                int buttonPadding = btOption.Width / 6;
                // Calculates total button width
                int sumBtnWidth = buttonPadding * (btCount - 1) + btRank.Width + btShare.Width + btRecruit.Width +
                    btPlay.Width + btOption.Width;
                int sx = (Screen.width - sumBtnWidth) / 2;
                int sy = Screen.height - (int)(btOption.Height * 0.25f);

                int x = sx, y;
                for (int i = 0; i < btCount; i++)
                {
                    UIButton curButton = null;
                    switch (i)
                    {
                        case 0:
                            curButton = btRecruit; break;
                        case 1:
                            curButton = btShare; break;
                        case 2:
                            curButton = btOption; break;
                        case 3:
                            curButton = btPlay; break;
                        case 4:
                            curButton = btRank; break;
                        
                    }
                    y = sy - curButton.Height;
                    curButton.SetPosition(x, y);
                    curButton.SetHidePosition(x, Screen.height);
                    x += curButton.Width + buttonPadding;
                }

                // Order matters: achievements goes one row up, 1.1 rank heights above rank; more
                // games takes option's first-row slot before option moves; recruit, share and
                // option then read achievements' y, so it must be set first. The lower row ends up
                // as more games, play and rank, and the upper row as recruit, share, option and
                // achievements.
                btAchiev.SetPosition(btRank.GetRect().x, btRank.GetRect().y - btRank.Height * 1.1f);
                btMoreGames.SetPosition(btOption.GetRect().x, btOption.GetRect().y);
                btRecruit.SetPosition(btRecruit.GetRect().x, btAchiev.GetRect().y);
                btShare.SetPosition(btShare.GetRect().x, btAchiev.GetRect().y);
                btOption.SetPosition(btOption.GetRect().x, btAchiev.GetRect().y);

                // Only the buttons whose x differs from the loop's hide position need a new one;
                // recruit, share and option keep their x, so their earlier hide positions still
                // match.
                btAchiev.SetHidePosition((int)(btRank.GetRect().x), Screen.height);
                btMoreGames.SetHidePosition((int)(btMoreGames.GetRect().x), Screen.height + buttonPadding);
                btRank.SetHidePosition((int)(btRank.GetRect().x), Screen.height + buttonPadding);
            }

            float maxLength = Mathf.Max(Screen.width, Screen.height);
            float screenRatio = maxLength / 1400f;
            float w = 1024 * screenRatio;
            float h = 170 * screenRatio;

            // Cutscenes and badges are drawn at half their texture size.
            csCatchHim.SetScale(0.5f);
            csRunAway.SetScale(0.5f);
            csThanks.SetScale(0.5f);

            iconNew.SetScale(0.5f);
            // Both badges sit over recruit's left edge, raised by half of iconNew's height so they
            // overlap the button's top.
            iconNew.SetPosition(btRecruit.GetRect().x, btRecruit.GetRect().y - iconNew.Height * 0.5f);
            iconHot.SetScale(0.5f);
            iconHot.SetPosition(btRecruit.GetRect().x, btRecruit.GetRect().y - iconNew.Height * 0.5f);

            // Share is enabled only while a last screenshot exists; ShowTopButtons repeats this
            // check after each game over.
            if(Talmeria.Up.Camera.Instance.GrabScreen.GetLastScreenShot())
            {
                btShare.SetEnabled(true);
            }
            else
            {
                btShare.SetEnabled(false);
            }
        }

        /// <summary>
        /// Slides all seven buttons away; iconNew is hidden at once instead of sliding.
        /// </summary>
        public void HideTopButtons()
        {
            btRecruit.SlideHide();
            btOption.SlideHide();
            btPlay.SlideHide();
            btShare.SlideHide();
            btRank.SlideHide();
            btAchiev.SlideHide();
            btMoreGames.SlideHide();
            iconNew.SetShow(false);
        }

        /// <summary>
        /// Slides all seven buttons back in and rechecks whether share has a screenshot to use.
        /// </summary>
        protected void ShowTopButtons()
        {
            btRecruit.SlideShow();
            btOption.SlideShow();
            btPlay.SlideShow();
            btShare.SlideShow();
            btRank.SlideShow();
            btAchiev.SlideShow();
            btMoreGames.SlideShow();
            iconNew.SetShow(false);

            if(Talmeria.Up.Camera.Instance.GrabScreen.GetLastScreenShot())
            {
                btShare.SetEnabled(true);
            }
            else
            {
                btShare.SetEnabled(false);
            }
        }

        /// <summary>
        /// The current timeScale is saved on the popup before time is frozen, and only when the
        /// popup is not already showing, so a repeated Escape does not overwrite the saved value
        /// with 0; the PauseMgr lock is set on every call.
        /// </summary>
        public void ShowQuitPopup()
        {
            if (popupQuit == null)
            {
                popupQuit = new QuitGUI();
                UIRoot.Instance.AddChild(popupQuit, (int)DrawOrder.POPUP_QUIT);
            }
            if (!popupQuit.IsShow())
            {                
                popupQuit.reforeTimeScale = Time.timeScale;
                Time.timeScale = 0;                
                popupQuit.FadeIn();
            }
            PauseMgr.Instance.isLock = true;
        }

        /// <summary>
        /// Created once on the POPUP_OPTION layer; a call while it is showing does nothing.
        /// </summary>
        public void ShowOptionPopup()
        {
            if (popupOption == null)
            {
                popupOption = new OptionGUI();
                UIRoot.Instance.AddChild(popupOption, (int)DrawOrder.POPUP_OPTION);
            }
            if (!popupOption.IsShow())
            {
                popupOption.FadeIn();
            }
        }

        public void ShowCharacterPopup()
        {
            if (popupCharacter == null)
            {
                popupCharacter = new CharacterGUI();
                UIRoot.Instance.AddChild(popupCharacter, (int)DrawOrder.POPUP_OPTION);
            }
            if (!popupCharacter.IsShow())
            {
                popupCharacter.FadeIn();
            }
        }

        /// <summary>
        /// This popup is a component added to GameMain's GameObject rather than built with new; a
        /// call while it is showing is ignored, along with its arguments.
        /// </summary>
        public void ShowGetCharacter(CharManager.CharType t, float showTime)
        {
            if (popupGetCharacter == null)
            {
                popupGetCharacter = GameMain.Instance.gameObject.AddComponent<GetCharacterPopup>();
                UIRoot.Instance.AddChild(popupGetCharacter, (int)DrawOrder.POPUP_OPTION);
            }
            if (!popupGetCharacter.IsShow())
            {
                popupGetCharacter.FadeIn(t, showTime);
            }
        }

        public void ShowExpCharacter(CharManager.CharType t1, CharManager.CharType t2, CharManager.CharType t3)
        {
            if (popupExpCharacter == null)
            {
                popupExpCharacter = GameMain.Instance.gameObject.AddComponent<ExpCharacterPopup>();
                UIRoot.Instance.AddChild(popupExpCharacter, (int)DrawOrder.POPUP_OPTION);
            }
            if (!popupExpCharacter.IsShow())
            {
                popupExpCharacter.ShowCharacter(t1, t2, t3);
            }
        }

        public void ShowBuyCharacter(CharManager.CharType t1, bool isLastChance)
        {
            if (popupBuyCharacter == null)
            {
                popupBuyCharacter = GameMain.Instance.gameObject.AddComponent<BuyCharacterPopup>();
                UIRoot.Instance.AddChild(popupBuyCharacter, (int)DrawOrder.POPUP_OPTION);
            }
            if (!popupBuyCharacter.IsShow())
            {
                popupBuyCharacter.ShowCharacter(t1, isLastChance);
            }
        }

        /// <summary>
        /// With no argument the random box opens in NORMAL mode.
        /// </summary>
        public void ShowRandomBoxPopup(RandomBoxGUI.RandomBoxMode mode = RandomBoxGUI.RandomBoxMode.NORMAL)
        {
            if (popupRandomBox == null)
            {
                popupRandomBox = GameMain.Instance.gameObject.AddComponent<RandomBoxGUI>();
                UIRoot.Instance.AddChild(popupRandomBox, (int)DrawOrder.POPUP_OPTION);
            }
            if (!popupRandomBox.IsShow())
            {
                popupRandomBox.FadeIn(mode);
            }
        }

        /// <summary>
        /// The popup object is created even when nothing is shown; it is shown only once
        /// beginnerProgress is above 0, with the third flag true when gold is at least 100.
        /// </summary>
        public void ShowRewardPopup()
        {
            if (popupReward == null)
            {
                popupReward = new RewardGUI();
                UIRoot.Instance.AddChild(popupReward, (int)DrawOrder.MAIN_BUTTON + 1);
            }
            if (!popupReward.IsShow() && FileOption.Instance.beginnerProgress > 0)
            {
                popupReward.ShowReward(GameMain.Instance.AvailContinue(), GameMain.Instance.AvailEarn(), GameMain.Instance.Gold >= 100);
            }
        }

        /* UIChild member */
        public void SetShow(bool b)
        {
            // Toggles the whole HUD layer; iconNew is shown only when b is true and at least one
            // new character is listed.
            bShow = b;

            iconGold.SetShow(b);
            iconPizza.SetShow(b);

            if (FileCharacter.Instance.listNewChar.Count > 0 && b)
            {
                iconNew.SetShow(true);
            }
            else
            {
                iconNew.SetShow(false);
            }

            btRecruit.SetShow(b);
            btOption.SetShow(b);
            btPlay.SetShow(b);
            btShare.SetShow(b);
            btRank.SetShow(b);
            btAchiev.SetShow(b);
            btMoreGames.SetShow(b);
        }

        /// <summary>
        /// Left empty; sizes in this layer come from absHeight and UIRoot.Instance.Scale instead.
        /// </summary>
        public void SetScale(float sc)
        {

        }

        /// <summary>
        /// Fades the two icons out over 0.4 s while the overlay starts transparent and rises at 1.5
        /// per second, reaching full opacity in about 0.67 s.
        /// </summary>
        public void FadeOrangeOut()
        {
            iconPizza.FadeOut(0.4f);
            iconGold.FadeOut(0.4f);
            this.isFadeIn = true;
            this.alpha = 0f;
        }

        /// <summary>
        /// Fades the two icons in over 0.4 s while the overlay starts opaque and falls at 2 per
        /// second, gone in about 0.5 s.
        /// </summary>
        public void FadeOrangeIn()
        {
            iconPizza.FadeIn(0.4f);
            iconGold.FadeIn(0.4f);
            this.alpha = 1f;
            this.isFadeIn = false;
        }

        public bool IsShow()
        {
            return bShow;
        }

        /// <summary>
        /// Called each frame; it returns keyHold, which is also true when this method used Escape
        /// to open the quit popup.
        /// </summary>
        public bool UpdateGUI(bool keyHold)
        {
            switch (CurState)
            {               
                case State.GAME_START:
                    // Speed is the longer screen side per second times a factor of biAdjustX *
                    // 0.015 clamped to 0.1..3; on a 1920x1080 screen it starts at 192 px/s and
                    // reaches 5760 px/s once biAdjustX is 200 or more.
                    biAdjustX +=
                        Mathf.Max(Screen.width, Screen.height) *
                        Time.deltaTime * Mathf.Clamp(biAdjustX * 0.015f, 0.1f, 3f); 
                    // Once the board is fully past the right edge, sliding stops; DrawGUI draws no
                    // board in GAME_PLAYING.
                    if (biAdjustX >= Screen.width)
                    {
                        CurState = State.GAME_PLAYING;
                        iconNew.SetShow(false);
                    }
                    break;
                case State.GAME_OVER:
                    // On the way back the same factor slows the board near 0; below about 6.7 px
                    // the factor stays at its 0.1 floor.
                    biAdjustX -=
                        Mathf.Max(Screen.width, Screen.height) *
                        Time.deltaTime * Mathf.Clamp(biAdjustX * 0.015f, 0.1f, 3f);
                    // biAdjustX can end slightly below 0; TOP draws the board without the offset,
                    // so this does not show.
                    if (biAdjustX <= 0)
                    {
                        CurState = State.TOP;
                    }
                    break;
            }

            // Rises at 1.5 per second and falls at 2 per second, both clamped to 0..1.
            if (isFadeIn && alpha < 1f)
            {
                alpha += Time.deltaTime * 1.5f;
                if (alpha > 1f)
                    alpha = 1f;
            }
            else if (!isFadeIn)
            {
                alpha -= Time.deltaTime * 2f;
                if (alpha < 0f)
                    alpha = 0f;
            }

            // New Record
            if (isHideNewRecord)
            {
                // Slide-out: the centered x plus 6 screen widths per second since newRecordTime;
                // the distance to the right edge is at most one screen width, so the banner leaves
                // within about 1/6 s.
                rcNewRecord = new Rect(
                    Screen.width * 0.5f - newRecord.width * 0.5f * UIRoot.Instance.Scale * newRecordWeight +
                    (Time.time - newRecordTime) * Screen.width * 6f,
                    Screen.height * 0.5f - newRecord.height * 0.5f * UIRoot.Instance.Scale * newRecordWeight,
                    newRecord.width * UIRoot.Instance.Scale * newRecordWeight,
                    newRecord.height * UIRoot.Instance.Scale * newRecordWeight);
                if (rcNewRecord.x > Screen.width)
                {
                    isHideNewRecord = false;
                }
            }
            else if (isShowNewRecord)
            {
                // Slide-in: moves from off-screen left at 6 screen widths per second and stops at
                // the centered x; a 600-px banner on 1920 goes from -600 to 660 in about 0.11 s.
                newRecordSlideX = Mathf.Min(
                    newRecordSlideX + Screen.width * Time.deltaTime * 6f, // 신기록 출력하면서 밀어넣는 거 속도
                    Screen.width * 0.5f - newRecord.width * 0.5f * UIRoot.Instance.Scale * newRecordWeight);
                rcNewRecord = new Rect(
                    newRecordSlideX,
                    Screen.height * 0.5f - newRecord.height * 0.5f * UIRoot.Instance.Scale * newRecordWeight,
                    newRecord.width * UIRoot.Instance.Scale * newRecordWeight,
                    newRecord.height * UIRoot.Instance.Scale * newRecordWeight);
                // 0.4 s after ShowNewRecord the banner switches to slide-out, and the timer
                // restarts so the slide-out offset counts from now.
                if (newRecordTime + 0.4f < Time.time)
                {
                    isHideNewRecord = true;
                    isShowNewRecord = false;
                    newRecordTime = Time.time;
                }
            }

            // Runs at most once per second: fades iconNew while the play button is hidden, and
            // enables more games only when more apps are available.
            if (checkTime < Time.time)
            {
                checkTime = Time.time + 1f;
                if (!btPlay.IsShow() && iconNew.IsShow())
                {
                    iconNew.FadeOut(0.3f);
                }

                if (ChartBoostManager.Instance.HasMoreApps())
                {
                    btMoreGames.SetEnabled(true);
                }
                else
                {
                    btMoreGames.SetEnabled(false);
                }
            }

            if (!keyHold)
            {
                // During gameplay Escape toggles between pause and resume, depending on whether
                // the resume panel is active; otherwise it opens the quit popup and reports the
                // key as used.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (GameMain.Instance.IsGamePlay)
                    {
                        if (PauseMgr.Instance.panelResume.activeSelf)
                        {
                            PauseMgr.Instance.Resume();
                        }
                        else
                        {
                            PauseMgr.Instance.Pause(true);
                        }
                    }
                    else
                    {
                        ShowQuitPopup();
                        keyHold = true;
                    }
                }
            }
            
            return keyHold;
        }

        /// <summary>
        /// Unity calls this when the application pauses or resumes; only a pause during gameplay is
        /// acted on, and resuming leaves the pause state to the player.
        /// </summary>
        void OnApplicationPause(bool paused)
        {       
            if(paused && GameMain.Instance.IsGamePlay)
            {
                PauseMgr.Instance.Pause(true);
            }
        }

        /// <summary>
        /// Restarts the banner timer, places the banner one banner width off the left edge and
        /// plays the sound once at full volume.
        /// </summary>
        public void ShowNewRecord()
        {
            newRecordTime = Time.time;
            isShowNewRecord = true;
            newRecordSlideX = -(newRecord.width * UIRoot.Instance.Scale * newRecordWeight);
            Sound.Instance.PlayOnce(auNewRecord, 1f);
        }

        #region Event callback
        /// <summary>
        /// A game start begins the board slide-out and hides the menu buttons.
        /// </summary>
        public void OnGameStart()
        {
            CurState = State.GAME_START;
            HideTopButtons();
        }

        /// <summary>
        /// A game over begins the board slide-back and brings the menu buttons back.
        /// </summary>
        public void OnGameOver()
        {
            CurState = State.GAME_OVER;
            ShowTopButtons();
        }

        /// <summary>
        /// The play button pops only on the TOP screen while in its NORMAL state, and share pops
        /// along with it only when a screenshot exists; iconNew visibility is recomputed in every
        /// state.
        /// </summary>
        public void PopPlayButton()
        {
            if (CurState == State.TOP &&
                btPlay.CurState == UIButton.State.NORMAL)
            {
                btPlay.PoppingOnce(1.05f);

                if(Talmeria.Up.Camera.Instance.GrabScreen.GetLastScreenShot() != null)
                {
                    btShare.PoppingOnce(1.6f, 0);
                }
            }

            if (FileCharacter.Instance.listNewChar.Count > 0 && IsShow())
            {
                iconNew.SetShow(true);
            }
            else
            {
                iconNew.SetShow(false);
            }
        }

        public void OnCharacterDie()
        {
        }

        /// <summary>
        /// absHeight must be refreshed first, since SetRect reads it and SetButtonPosition reads
        /// the new icon and screen sizes.
        /// </summary>
        public void OnChangeScreenRatio()
        {
            absHeight = GameMain.Instance.IsLandscape() ? Screen.height : Screen.width;
            SetRect();
            SetButtonPosition();
        }

        public void OnLanguageChanged(System.Object[] p)
        {
            // The first payload element is cast to the previous language; the cutscene images are
            // then reloaded for the current tail.
            FontManager.Language prevLan = (FontManager.Language)(int)p[0];

            SetupCutScene();
        }

        public void OnButtonClicked(System.Object[] param)
        {
            // param[0] must be a UIButton; it is matched by reference, so buttons that do not
            // belong to this class fall through every branch.
            UIButton target = (UIButton)param[0];
            if (target == btOption)
            {
                // Unity's bool conversion is false for a component that was never added or has
                // been destroyed.
                if(popupExpCharacter)
                {
                    popupExpCharacter.SetShow(false);
                }

                ShowOptionPopup();
            }
            else if (target == btPlay)
            {
                OnPlayButton();
            }
            else if (target == btShare)
            {
                // Share starts the coroutine only when a screenshot exists, matching the button's
                // enabled state.
                if(Talmeria.Up.Camera.Instance.GrabScreen.GetLastScreenShot() != null)
                {                     
                    StartCoroutine(ShareImage());
                }
            }
            else if (target == btRank)
            {
                GooglePlayManager.Instance.SendScore(GameMain.Instance.TopScore);
            }
            else if (target == btAchiev)
            {
                Achievement.Instance.ShowAchievBoardAfterSendAchivement();
            }
            else if (target == btRecruit)
            {
                // Opening character selection first hides the explanation and reward popups so
                // they do not sit over it.
                if(popupExpCharacter)
                {
                    popupExpCharacter.SetShow(false);
                }

                if(popupReward != null)
                {
                    popupReward.HideReward();
                }

                ShowCharacterPopup();
            }
            else if (target == btMoreGames)
            {
                ChartBoostManager.Instance.ShowMoreApps();
            }
        }
        #endregion

        public void OnPlayButton()
        {
            // Closes any character popups before the buttons slide away and a new game starts.
            if(popupExpCharacter)
            {
                popupExpCharacter.SetShow(false);
            }

            if(popupBuyCharacter)
            {
                popupBuyCharacter.SetShow(false);
            }

            HideTopButtons();
            GameMain.Instance.PlayNewGame();
            AnalyticsManager.Instance.SendPlayOn();
        }

        #region ScreenShot
        IEnumerator ShareImage()
        {
            // Loading begins before any heavy work, and each yield return 0 lets a frame pass
            // between steps.
            Event.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, this);

            yield return 0;

            AnalyticsManager.Instance.SendImageShare();

            // SendMessage runs ScreenShotIntoFrame at once on this GameObject, so the wait loop
            // below normally exits at once; it still waits while the flag is set.
            SendMessage("ScreenShotIntoFrame");

            yield return 0;

            while (isScreenShotWorking)
            {
                yield return 0;
            }
            string shareText;

            // The share text includes the top score, formatted by Util.Num2Comma3, and a store
            // link.
            shareText = "#pizzastreet. My best score is " + Talmeria.Up.Util.Num2Comma3(GameMain.Instance.TopScore) + ".\n";
            shareText += "https://play.google.com/store/apps/details?id=com.example.cheesystreet";

            // Writing the picture and sharing it each have their own try block, so a failed write
            // is logged and sharing is still tried, and ClearFrameImage and LOADING_END are always
            // reached.
            try
            {
                ShareIntent.WritePicture("cheesy_shot.jpg", frame2.EncodeToJPG());
            }
            catch (System.Exception e1)
            {
                UnityEngine.Debug.LogError(e1);
            }
            yield return 0;
            try
            {
                string tmp_pic_path = ShareIntent.GetPicturePath("cheesy_shot.jpg");
                SNS.ShareIntent.Share("Pizza", "Pizza Street!", shareText, tmp_pic_path);
            }
            catch (System.Exception e1)
            {
                UnityEngine.Debug.LogError(e1);
            }
            // Dropping frame2 makes the next share reload a clean frame instead of painting over
            // the last one.
            ClearFrameImage();

            Event.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);
        }

        /// <summary>
        /// Builds the share image: it loads the frame, works out the same rectangle DrawGUI uses
        /// for the preview, scales the frame to it, pastes the screenshot as a square and paints
        /// the score digits; with Scale 1 in landscape the factor is 0.6, so an 800x1000 frame
        /// becomes 480x600.
        /// </summary>
        protected void ScreenShotIntoFrame()
        {
            isScreenShotWorking = true;

            if (frame2 == null)
            {
                frame2 = Resource.Instance.Load<Texture2D>("UI/screen");
            }

            // Make resized frame
            float resize = UIRoot.Instance.Scale * 
                (GameMain.Instance.IsLandscape() ? 0.6f : 0.7f);

            Rect rcFrame = new Rect(
                Screen.width * 0.5f - frame2.width * resize * 0.5f,
                Screen.height * (GameMain.Instance.IsLandscape() ? 0.43f : 0.5f) - frame2.height * resize * 0.5f,
                frame2.width * resize,
                frame2.height * resize);

            // num font preprocess
            if (csNumFont == null)
            {
                // Digits are 0.07 and 0.14 of the frame width; with a 480-wide frame that is 33x67
                // px, and the size from this first call is kept for later calls.
                csNumFont = new Texture2D[10];
                for (int i = 0; i < csNumFont.Length; i++)
                {
                    csNumFont[i] = Resource.Instance.Load<Texture2D>("UI/font_" + i);
                    csNumFont[i] = Util.ScaleTexture(csNumFont[i], (int)(rcFrame.width * 0.07f), (int)(rcFrame.width * 0.14f), false);
                } 
            }

            // Resize frame rizing
            frame2 = Util.ScaleTexture(frame2, (int)rcFrame.width, (int)rcFrame.height, true);

            // The screenshot is scaled to a square 0.9 of the frame width.
            Texture2D g = Talmeria.Up.Camera.Instance.GrabScreen.GetLastScreenShot();

            g = Util.ScaleTexture(g, (int)(rcFrame.width * 0.9f), (int)(rcFrame.width * 0.9f), true);

            Color[] tmpColor = g.GetPixels();
            // Texture y counts from the bottom, so y = height - width + 0.05 * width leaves a top
            // margin of 0.05 * width; for 480x600 the 432-px square lands at (24, 144) with its
            // top at 576.
            frame2.SetPixels((int)(rcFrame.width * 0.05f),
                (int)(rcFrame.height - rcFrame.width + rcFrame.width * 0.05f),
                g.width, g.height, tmpColor);

            // Each character minus '0' indexes csNumFont, so the string must hold only digits 0 to
            // 9; digits advance by 0.8 of their width so they overlap slightly, for example x =
            // 26, 52, 78 for a 480-wide frame.
            string str = GameMain.Instance.ScoreToString;
            for (int i = 0; i < str.Length; i++)
            {
                int digit = str[i] - '0';
                DrawTextureToTextureAlpha(frame2, csNumFont[digit],
                    (int)(rcFrame.width * 0.055f) + (int)(i * csNumFont[digit].width * 0.8f),
                    (int)(rcFrame.height * 0.135f), 1.0f);
            }            

            // Commits the pixel edits made by SetPixels and DrawTextureToTextureAlpha.
            frame2.Apply();

            isScreenShotWorking = false;
        }

        /// <summary>
        /// Blends src onto target at (posX, posY), with alpha scaling src's own alpha; an effective
        /// alpha of 1 or more copies the source pixel, alpha between 0 and 1 mixes RGB and keeps
        /// the target's alpha, and 0 or less leaves target as it was.
        /// </summary>
        protected void DrawTextureToTextureAlpha(Texture2D target, Texture2D src, int posX, int posY, float alpha)
        {
            // PNG Merge
            for (int x = 0; x < src.width; x++)
            {
                for (int y = 0; y < src.height; y++)
                {                    
                    Color c = target.GetPixel(posX + x, posY + y);
                    Color c2 = src.GetPixel(x, y);
                    float a = c2.a * alpha;

                    if (a >= 1)
                    {
                        c = c2;
                    }
                    else if (a > 0)
                    {
                        // Example: target red 1, source red 0 at alpha 0.25 gives 1 * 0.75 + 0 *
                        // 0.25 = 0.75.
                        c.r = c.r * (1 - a) + c2.r * a;
                        c.g = c.g * (1 - a) + c2.g * a;
                        c.b = c.b * (1 - a) + c2.b * a;
                    }
                    

                    target.SetPixel(posX + x, posY + y, c);
                }
            }
        }

        public void ClearFrameImage()
        {
            frame2 = null;
        }

        /// <summary>
        /// Gates the framed screenshot preview in DrawGUI.
        /// </summary>
        public void SetShowScreenShot(bool b)
        {
            isShowScreenShot = b;
        }
        #endregion

        /// <summary>
        /// Immediate-mode calls paint in order, so the overlay covers the labels, and the banner,
        /// board and preview are drawn over the overlay.
        /// </summary>
        public void DrawGUI()
        {
            // Score, Top Score, Numbers of gold
            if (!bShow)
                return;
            
            GUI.Label(rcTextPizza, GameMain.Instance.ScoreToString, FontManager.Instance.GetStyle(FontManager.Styles.SCORE));            
            GUI.Label(rcTextTopPizza, GameMain.Instance.TopScoreToString, FontManager.Instance.GetStyle(FontManager.Styles.TOP_SCORE));
            GUI.Label(rcTextGold, GameMain.Instance.GoldToString, FontManager.Instance.GetStyle(FontManager.Styles.GOLD));

            // fade background
            Color c = GUI.color;
            // Only the alpha is changed for the overlay, and the previous GUI.color is restored so
            // later draws are not tinted.
            GUI.color = new Color(1f, 1f, 1f, this.alpha);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bg);
            GUI.color = c;

            if (isShowNewRecord || isHideNewRecord)
            {
                GUI.DrawTexture(rcNewRecord, newRecord);
            }

            // The board is centered at 0.7 of UI scale, its vertical center at half the screen
            // height, moved up to 15% in landscape or 25% in portrait while the reward popup
            // shows; in GAME_START and GAME_OVER it is shifted right by biAdjustX, and
            // GAME_PLAYING draws no board.
            switch (CurState)
            {               
                case State.TOP:
                    if (popupReward != null && popupReward.IsShow())
                    {
                        if (GameMain.Instance.IsLandscape())
                        {
                            GUI.DrawTexture(new Rect(
                                Screen.width * 0.5f - bi.width * UIRoot.Instance.Scale * 0.5f * 0.7f,
                                Screen.height * 0.15f - bi.height * UIRoot.Instance.Scale * 0.5f * 0.7f,
                                bi.width * UIRoot.Instance.Scale * 0.7f,
                                bi.height * UIRoot.Instance.Scale * 0.7f), bi);
                        }
                        else
                        {
                            GUI.DrawTexture(new Rect(
                                Screen.width * 0.5f - bi.width * UIRoot.Instance.Scale * 0.5f * 0.7f,
                                Screen.height * 0.25f - bi.height * UIRoot.Instance.Scale * 0.5f * 0.7f,
                                bi.width * UIRoot.Instance.Scale * 0.7f,
                                bi.height * UIRoot.Instance.Scale * 0.7f), bi);
                        }
                    }
                    else
                    {
                        GUI.DrawTexture(new Rect(
                                Screen.width * 0.5f - bi.width * UIRoot.Instance.Scale * 0.5f * 0.7f,
                                Screen.height * 0.5f - bi.height * UIRoot.Instance.Scale * 0.5f * 0.7f,
                                bi.width * UIRoot.Instance.Scale * 0.7f,
                                bi.height * UIRoot.Instance.Scale * 0.7f), bi);
                    }
                    break;                
                case State.GAME_START:
                case State.GAME_OVER:
                    if (popupReward != null && popupReward.IsShow())
                    {
                        if (GameMain.Instance.IsLandscape())
                        {
                            GUI.DrawTexture(new Rect(
                                Screen.width * 0.5f - bi.width * UIRoot.Instance.Scale * 0.5f * 0.7f + biAdjustX,
                                Screen.height * 0.15f - bi.height * UIRoot.Instance.Scale * 0.5f * 0.7f,
                                bi.width * UIRoot.Instance.Scale * 0.7f,
                                bi.height * UIRoot.Instance.Scale * 0.7f), bi);
                        }
                        else
                        {
                            GUI.DrawTexture(new Rect(
                                    Screen.width * 0.5f - bi.width * UIRoot.Instance.Scale * 0.5f * 0.7f + biAdjustX,
                                    Screen.height * 0.25f - bi.height * UIRoot.Instance.Scale * 0.5f * 0.7f,
                                    bi.width * UIRoot.Instance.Scale * 0.7f,
                                    bi.height * UIRoot.Instance.Scale * 0.7f), bi);
                        }
                    }
                    else
                    {
                        GUI.DrawTexture(new Rect(
                                    Screen.width * 0.5f - bi.width * UIRoot.Instance.Scale * 0.5f * 0.7f + biAdjustX,
                                    Screen.height * 0.5f - bi.height * UIRoot.Instance.Scale * 0.5f * 0.7f,
                                    bi.width * UIRoot.Instance.Scale * 0.7f,
                                    bi.height * UIRoot.Instance.Scale * 0.7f), bi);
                    }
                    break;
            }

            // The preview shows only when enabled, the current character is dead and a screenshot
            // exists; it uses the same rectangle and 0.05/0.9 inset as ScreenShotIntoFrame so it
            // matches the shared image.
            if (isShowScreenShot && GameMain.Instance.CurrentCharBase.IsDeath() && Talmeria.Up.Camera.Instance.GrabScreen.GetLastScreenShot() != null)
            {
                if (frame == null)
                {
                    frame = Resource.Instance.Load<Texture2D>("UI/screen");
                }

                float resize = UIRoot.Instance.Scale *
                    (GameMain.Instance.IsLandscape() ? 0.6f : 0.7f);
                Rect rc = new Rect(
                    Screen.width * 0.5f - frame.width * resize * 0.5f,
                    Screen.height * (GameMain.Instance.IsLandscape() ? 0.43f : 0.5f) - frame.height * resize * 0.5f,
                    frame.width * resize,
                    frame.height * resize);

                Texture2D last = Talmeria.Up.Camera.Instance.GrabScreen.GetLastScreenShot();

                GUI.DrawTexture(rc, frame);

                GUI.DrawTexture(new Rect((int)(rc.x + rc.width * 0.05f),
                    (int)(rc.y + rc.width * 0.05f),
                    (int)(rc.width * 0.9f),
                    (int)(rc.width * 0.9f)),
                    last);
            }
        }
    }
}
