/*
 * Builds and runs an options screen. It holds back and tutorial buttons, a restore-purchases
 * button, three on/off setting pairs (sound, shadows, vSync) and a grid of language buttons under
 * a caption label, all added to the shared UIRoot at layer 101. OnAttach must run first, because
 * every other method uses the elements it creates; OnDettach removes them and the event observers
 * again. FadeIn and FadeOut choose which elements are visible. UpdateGUI then moves a shared alpha
 * value each frame, and DrawGUI uses it to tint a full-screen background. Clicks, screen-ratio
 * changes and language changes reach the screen only through the Event singleton's callbacks. Each
 * setting change is written back with GameMain.SaveToFile.
 */
using UnityEngine;
using System;
using Talmeria;
using Talmeria.Up;

namespace Talmeria.Pizza {
    /// <summary>
    /// Apart from the UI elements, the only state between calls is opScale, alpha, isFadeIn and
    /// isShow.
    /// </summary>
    public class OptionGUI : UIChild
    {
        public enum State
        {
            INTRO,
            CI,
            BI,
            OVERLAP
        }

        protected UIButton btBack;
        protected UIButton btTutorial;
        /// <summary>
        /// btMuteOn is the button shown while sound is muted, and clicking it unmutes. btMuteOff is
        /// shown while sound plays. The two share one rect, and at most one of them is shown at a
        /// time.
        /// </summary>
        protected UIButton btMuteOn;
        protected UIButton btMuteOff;
        protected UIButton btRestore;
        /// <summary>
        /// btShadowOn loads the shadow_off images and is shown while GameMain.IsShadowOff is true;
        /// clicking it turns shadows on. btShadowOff is the reverse and uses the shadow_on images.
        /// </summary>
        protected UIButton btShadowOn;
        protected UIButton btShadowOff;
        /// <summary>
        /// btBatteryFree is shown only while QualitySettings.vSyncCount is exactly 2, and clicking
        /// it sets vSyncCount to 0. btBatterySave is shown for any other value, and clicking it
        /// sets vSyncCount to 2.
        /// </summary>
        protected UIButton btBatteryFree;
        protected UIButton btBatterySave;

        // language
        protected UIButton btEnglish;
        protected UIButton btKorean;
        protected UIButton btIndonesian;
        protected UIButton btGerman;
        protected UIButton btRussian;
        protected UIButton btJapan;
        protected UIButton btPortugal;
        protected UIButton btSpain;
        protected UIButton btTurkish;
        protected UIButton btFrench;
        protected UIButton btChinese;
        protected UILabel lbLanguage;

        /// <summary>
        /// Full-screen background drawn by DrawGUI with the current alpha as its colour alpha.
        /// </summary>
        protected Texture2D bg;

        /// <summary>
        /// Style for the version string; OnAttach sets its size and lower-right anchor.
        /// </summary>
        protected GUIStyle verStyle = new GUIStyle();

        /// <summary>
        /// Background opacity. It rises to at most 0.9 while fading in and falls to 0 while fading
        /// out. It starts at 1, so IsOverlapDone is false until a fade-out has run.
        /// </summary>
        protected float alpha = 1;
        /// <summary>
        /// True from FadeIn until FadeOut. FadeOut returns at once while this is false, so a second
        /// FadeOut in a row does nothing.
        /// </summary>
        protected bool isFadeIn;
        /// <summary>
        /// Scale used by the layout. SetButtonScale overwrites it with 0.8 in landscape or 0.9 in
        /// portrait.
        /// </summary>
        protected float opScale = 0.8f;
        /// <summary>
        /// Mirrors the last SetShow argument; DrawGUI draws nothing while it is false.
        /// </summary>
        protected bool isShow = true;

        public State CurState
        {
            get;
            set;
        }

        /// <summary>
        /// True once alpha has dropped to 0.001 or less. FadeIn sets alpha to 0, so this also reads
        /// true right after FadeIn until the next UpdateGUI raises alpha.
        /// </summary>
        public bool IsOverlapDone
        {
            get
            {
                if ( alpha <= 0.001f ) return true;
                return false;
            }
        }

        /// <summary>
        /// Played by OnButtonClicked for every click it receives.
        /// </summary>
        protected AudioClip clipButton;

        /// <summary>
        /// Creates every element and gives it to UIRoot on layer 101. It then sets the labels, lays
        /// out the elements and hides everything until FadeIn. Observers are registered last, so no
        /// callback can arrive before the elements exist.
        /// </summary>
        public void OnAttach()
        {
            clipButton = Singleton<Resource>.Instance.Load <AudioClip> ( "SFX/chick" );;

            btBack = new UIButton();
            btBack.Create( "UI/back_01", "UI/back_02" );
            Singleton<UIRoot>.Instance.AddChild( btBack, 101 );

            btTutorial = new UIButton();
            btTutorial.Create( "UI/howplay_01", "UI/howplay_02" );
            Singleton<UIRoot>.Instance.AddChild( btTutorial, 101 );

            btMuteOn = new UIButton();
            btMuteOn.Create( "UI/mute_on_01", "UI/mute_on_02" );
            Singleton<UIRoot>.Instance.AddChild( btMuteOn, 101 );

            btMuteOff = new UIButton();
            btMuteOff.Create( "UI/mute_off_01", "UI/mute_off_02" );
            Singleton<UIRoot>.Instance.AddChild( btMuteOff, 101 );

            btRestore = new UIButton();
            btRestore.Create( "UI/restore_01", "UI/restore_02" );
            // The setting buttons get opScale here, but SetButtonPosition below rescales every
            // button through SetButtonScale anyway.
            btRestore.SetScale( opScale );
            Singleton<UIRoot>.Instance.AddChild( btRestore, 101 );

            btShadowOn = new UIButton();
            btShadowOn.Create( "UI/shadow_off_01", "UI/shadow_off_02" );
            btShadowOn.SetScale( opScale );
            Singleton<UIRoot>.Instance.AddChild( btShadowOn, 101 );

            btShadowOff = new UIButton();
            btShadowOff.Create( "UI/shadow_on_01", "UI/shadow_on_02" );
            btShadowOff.SetScale( opScale );
            Singleton<UIRoot>.Instance.AddChild( btShadowOff, 101 );

            btBatteryFree = new UIButton();
            btBatteryFree.Create( "UI/bettery_on_01", "UI/bettery_on_02" );
            btBatteryFree.SetScale( opScale );
            Singleton<UIRoot>.Instance.AddChild( btBatteryFree, 101 );

            btBatterySave = new UIButton();
            btBatterySave.Create( "UI/bettery_off_01", "UI/bettery_off_02" );
            btBatterySave.SetScale( opScale );
            Singleton<UIRoot>.Instance.AddChild( btBatterySave, 101 );

            btIndonesian = new UIButton();
            btIndonesian.Create( "UI/indonesia_01", "UI/indonesia_02" );
            Singleton<UIRoot>.Instance.AddChild( btIndonesian, 101 );

            btEnglish = new UIButton();
            btEnglish.Create( "UI/eng_01", "UI/eng_02" );
            Singleton<UIRoot>.Instance.AddChild( btEnglish, 101 );

            btKorean = new UIButton();
            btKorean.Create( "UI/Kor_01", "UI/Kor_02" );
            Singleton<UIRoot>.Instance.AddChild( btKorean, 101 );

            btGerman = new UIButton();
            btGerman.Create( "UI/ger_01", "UI/ger_02" );
            Singleton<UIRoot>.Instance.AddChild( btGerman, 101 );

            btJapan = new UIButton();
            btJapan.Create( "UI/jpn_01", "UI/jpn_02" );
            Singleton<UIRoot>.Instance.AddChild( btJapan, 101 );

            btSpain = new UIButton();
            btSpain.Create( "UI/spn_01", "UI/spn_02" );
            Singleton<UIRoot>.Instance.AddChild( btSpain, 101 );

            btPortugal = new UIButton();
            btPortugal.Create( "UI/por_01", "UI/por_02" );
            Singleton<UIRoot>.Instance.AddChild( btPortugal, 101 );

            btRussian = new UIButton();
            btRussian.Create( "UI/rus_01", "UI/rus_02" );
            Singleton<UIRoot>.Instance.AddChild( btRussian, 101 );

            btFrench = new UIButton();
            btFrench.Create( "UI/fr_01", "UI/fr_02" );
            Singleton<UIRoot>.Instance.AddChild( btFrench, 101 );

            btTurkish = new UIButton();
            btTurkish.Create( "UI/tr_01", "UI/tr_02" );
            Singleton<UIRoot>.Instance.AddChild( btTurkish, 101 );

            btChinese = new UIButton();
            btChinese.Create( "UI/zh_01", "UI/zh_02" );
            Singleton<UIRoot>.Instance.AddChild( btChinese, 101 );

            // The caption is filled from the StringTable for the language current at attach time.
            // SetButtonLabel refreshes it later.
            lbLanguage = new UILabel();
            lbLanguage.Create ( Singleton<StringTable>.Instance.GetValue ( StringKey.OPTION_LANGUAGE ), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.NORMAL_TEXT) );
            Singleton<UIRoot>.Instance.AddChild( lbLanguage, 101 );

            // The version text scales with the UI. For example, a UIRoot Scale of 2 gives a 9 × 2
            // = 18 point font, truncated to an int.
            verStyle.fontSize = ( int )( Singleton<UIRoot>.Instance.Scale * 9.0f );
            verStyle.alignment = TextAnchor.LowerRight;

            bg = Singleton<Resource>.Instance.Load <Texture2D> ( "UI/bg_color" );

            // Labels are set before layout. SetShow(false) keeps the screen hidden after attach
            // until FadeIn is called.
            SetButtonLabel();
            SetButtonPosition();
            SetShow( false );

            Singleton<Event>.Instance.RegisterObserver ( GameMain.EventList.BUTTON_CLICKED, new Event.EventCallback( OnButtonClicked ), false );
            Singleton<Event>.Instance.RegisterObserver ( GameMain.EventList.CHANGE_SCREEN_RATIO, new Action( OnChangeScreenRatio ), false );
            Singleton<Event>.Instance.RegisterObserver ( GameMain.EventList.LANGUAGE_CHANGED, new Event.EventCallback( OnLanguageChanged ), false );
        }

        /// <summary>
        /// Removes all 21 elements from UIRoot. If the Event singleton no longer exists, the method
        /// returns after that and skips observer removal. Each removal builds a new delegate; a
        /// delegate for the same method on the same instance compares equal to the one passed at
        /// registration.
        /// </summary>
        public void OnDettach()
        {
			Singleton<UIRoot>.Instance.DeleteChild( btBack );
			Singleton<UIRoot>.Instance.DeleteChild( btTutorial );
			Singleton<UIRoot>.Instance.DeleteChild( btMuteOn );
			Singleton<UIRoot>.Instance.DeleteChild( btMuteOff );
			Singleton<UIRoot>.Instance.DeleteChild( btRestore );
			Singleton<UIRoot>.Instance.DeleteChild( btShadowOn );
			Singleton<UIRoot>.Instance.DeleteChild( btShadowOff );
			Singleton<UIRoot>.Instance.DeleteChild( btBatteryFree );
			Singleton<UIRoot>.Instance.DeleteChild( btBatterySave );
			Singleton<UIRoot>.Instance.DeleteChild( btIndonesian );
			Singleton<UIRoot>.Instance.DeleteChild( btEnglish );
			Singleton<UIRoot>.Instance.DeleteChild( btKorean );
			Singleton<UIRoot>.Instance.DeleteChild( btGerman );
			Singleton<UIRoot>.Instance.DeleteChild( btJapan );
			Singleton<UIRoot>.Instance.DeleteChild( btPortugal );
			Singleton<UIRoot>.Instance.DeleteChild( btSpain );
			Singleton<UIRoot>.Instance.DeleteChild( btRussian );
			Singleton<UIRoot>.Instance.DeleteChild( btFrench );
			Singleton<UIRoot>.Instance.DeleteChild( btTurkish );
			Singleton<UIRoot>.Instance.DeleteChild( btChinese );
            Singleton<UIRoot>.Instance.DeleteChild(lbLanguage);

            if ( !Singleton<Event>.CheckInstance() )
                return;

            Singleton<Event>.Instance.RemoveObserver( GameMain.EventList.BUTTON_CLICKED, new Event.EventCallback( OnButtonClicked ) );
            Singleton<Event>.Instance.RemoveObserver( GameMain.EventList.CHANGE_SCREEN_RATIO, new Action( OnChangeScreenRatio ) );
            Singleton<Event>.Instance.RemoveObserver ( GameMain.EventList.LANGUAGE_CHANGED, new Event.EventCallback( OnLanguageChanged ) );
        }

        /// <summary>
        /// Runs from OnAttach and again from OnChangeScreenRatio, so the layout follows the current
        /// orientation.
        /// </summary>
        protected void SetButtonPosition()
        {
            if ( Singleton<GameMain>.Instance.IsLandscape() )
            {
                SetButtonPositionWide();
            }
            else
            {
                SetButtonPositionPortrait();
            }
        }

        /// <summary>
        /// Landscape layout at scale 0.8. Back sits top-left and tutorial top-right. Two language
        /// rows (8 buttons, then 3) start at the caption's x, and the four setting buttons form one
        /// centred row below the middle of the screen.
        /// </summary>
        protected void SetButtonPositionWide()
        {
            SetButtonScale(0.8f);

            btBack.SetPosition( 40 * Singleton<UIRoot>.Instance.Scale, 30 * Singleton<UIRoot>.Instance.Scale );
            btTutorial.SetPosition( Screen.width - 40 * Singleton<UIRoot>.Instance.Scale - btTutorial.Width, 30 * Singleton<UIRoot>.Instance.Scale );

            // The caption sits 2.8 English-button heights above the vertical centre, spans half
            // the screen width and is one button high.
            lbLanguage.SetRect ( new Rect ( 40 * Singleton<UIRoot>.Instance.Scale, Screen.height * 0.5f - btEnglish.Height * 2.8f, Screen.width * 0.5f, btEnglish.Height ) );

            int count = 8;
            // The gap between buttons is half the English button's width, using integer division,
            // so a width of 101 gives a gap of 50.
            int term = btEnglish.Width / 2;
            int sumWidth = term * ( count - 1 ) + btIndonesian.Width + btEnglish.Width + btEnglish.Width + btEnglish.Width;
            int x = ( int )( lbLanguage.GetRect().x );
            int y = ( int )( Screen.height * 0.5f - btEnglish.Height * 2.1f );
            int xx = x;

            // Each pass places one button at xx and advances xx by its width plus the gap. With
            // width 100 and gap 50 the buttons start at x, x+150, x+300 and so on.
            for ( int i = 0; i < count; i++ )
            {
                UIButton bt = null;
                // count must match the number of cases. An index with no case leaves bt null, and
                // SetPosition would then throw.
                switch ( i )
                {
                    case 0:
                        bt = btEnglish;
                        break;

                    case 1:
                        bt = btGerman;
                        break;

                    case 2:
                        bt = btIndonesian;
                        break;

                    case 3:
                        bt = btJapan;
                        break;

                    case 4:
                        bt = btKorean;
                        break;

                    case 5:
                        bt = btRussian;
                        break;

                    case 6:
                        bt = btSpain;
                        break;

                    case 7:
                        bt = btPortugal;
                        break;
                }

                bt.SetPosition( xx, y );
                xx = bt.Width + term + xx;
            }

            count = 3;
            term = btEnglish.Width / 2;
            sumWidth = term * ( count - 1 ) + btIndonesian.Width + btEnglish.Width + btEnglish.Width + btEnglish.Width;
            x = ( int )( lbLanguage.GetRect().x );
            // The second language row starts 0.9 button heights above the centre, 1.2 heights
            // below the first row.
            y = ( int )( Screen.height * 0.5f - btEnglish.Height * 0.9f );
            xx = x;

            for ( int i = 0; i < count; i++ )
            {
                UIButton bt = null;
                switch ( i )
                {
                    case 0:
                        bt = btFrench;
                        break;

                    case 1:
                        bt = btTurkish;
                        break;

                    case 2:
                        bt = btChinese;
                        break;
                }

                bt.SetPosition( xx, y );
                xx = bt.Width + term + xx;
            }

            // The setting row is centred. With four 80-wide buttons the gap is 40, so sumWidth =
            // 40 × 3 + 320 = 440, and a 1280-wide screen gives x = (1280 − 440) / 2 = 420, putting
            // the row's centre at 640.
            count = 4;
            term = btRestore.Width / 2;
            sumWidth = term * ( count - 1 ) + btRestore.Width + btMuteOn.Width + btShadowOn.Width + btBatteryFree.Width;
            x = ( int ) ( ( Screen.width - sumWidth ) * 0.5f );
            // The setting row begins a quarter button height below 55% of the screen height.
            y = ( int )( Screen.height * 0.55f + btRestore.Height * 0.25f );
            xx = x;

            for ( int i = 0; i < count; i++ )
            {
                UIButton bt = null;
                switch ( i )
                {
                    case 0:
                        bt = btRestore;
                        break;

                    case 1:
                        bt = btMuteOn;
                        break;

                    case 2:
                        bt = btShadowOn;
                        break;

                    case 3:
                        bt = btBatteryFree;
                        break;
                }

                bt.SetPosition( xx, y );
                xx = bt.Width + term + xx;
            }

            // The partner of each pair copies its rect, so both sit on the same spot and only
            // visibility differs. This has to follow the loop that placed the visible buttons.
            btMuteOff.SetRect( btMuteOn.GetRect() );
            btShadowOff.SetRect( btShadowOn.GetRect() );
            btBatterySave.SetRect( btBatteryFree.GetRect() );
        }

        /// <summary>
        /// Portrait layout at scale 0.9. Language buttons sit in rows of 5, 5 and 1 under the
        /// caption, and the setting buttons form a centred 2×2 grid.
        /// </summary>
        protected void SetButtonPositionPortrait()
        {
            SetButtonScale(0.9f);

            btBack.SetPosition( 40 * Singleton<UIRoot>.Instance.Scale, 30 * Singleton<UIRoot>.Instance.Scale );
            btTutorial.SetPosition( Screen.width - 40 * Singleton<UIRoot>.Instance.Scale - btTutorial.Width, 30 * Singleton<UIRoot>.Instance.Scale );

            // In portrait the caption sits 4 button heights above centre, with the language rows
            // at 3.3, 2.1 and 0.9 heights above centre.
            lbLanguage.SetRect ( new Rect( 40 * Singleton<UIRoot>.Instance.Scale, Screen.height * 0.5f - btEnglish.Height * 4, Screen.width * 0.5f, btEnglish.Height ) );

            int count = 5;
            int term = btEnglish.Width / 2;
            int sumWidth = term * ( count - 1 ) + btIndonesian.Width + btEnglish.Width;
            int x = ( int )( lbLanguage.GetRect().x );
            int y = ( int )( Screen.height * 0.5f - btEnglish.Height * 3.3f );
            int xx = x;

            for ( int i = 0; i < count; i++ )
            {
                UIButton bt = null;
                switch ( i )
                {
                    case 0:
                        bt = btEnglish;
                        break;

                    case 1:
                        bt = btGerman;
                        break;

                    case 2:
                        bt = btIndonesian;
                        break;

                    case 3:
                        bt = btJapan;
                        break;

                    case 4:
                        bt = btKorean;
                        break;
                }

                bt.SetPosition( xx, y );
                xx = bt.Width + term + xx;
            }

            count = 5;
            term = btEnglish.Width / 2;
            sumWidth = term * ( count - 1 ) + btIndonesian.Width + btEnglish.Width;
            x = ( int )( lbLanguage.GetRect().x );
            y = ( int )( Screen.height * 0.5f - btEnglish.Height * 2.1f );
            xx = x;

            for ( int i = 0; i < count; i++ )
            {
                UIButton bt = null;
                switch ( i )
                {
                    case 0:
                        bt = btRussian;
                        break;

                    case 1:
                        bt = btSpain;
                        break;

                    case 2:
                        bt = btPortugal;
                        break;

                    case 3:
                        bt = btFrench;
                        break;

                    case 4:
                        bt = btTurkish;
                        break;
                }

                bt.SetPosition( xx, y );
                xx = bt.Width + term + xx;
            }

            count = 1;
            term = btEnglish.Width / 2;
            sumWidth = term * ( count - 1 ) + btIndonesian.Width + btEnglish.Width;
            x = ( int )( lbLanguage.GetRect().x );
            y = ( int )( Screen.height * 0.5f - btEnglish.Height * 0.9f );
            xx = x;

            for ( int i = 0; i < count; i++ )
            {
                UIButton bt = null;
                switch ( i )
                {
                    case 0:
                        bt = btChinese;
                        break;
                }

                bt.SetPosition( xx, y );
                xx = bt.Width + term + xx;
            }

            // First grid row: restore and mute. x is centred from their two widths plus one gap.
            count = 2;
            term = btRestore.Width / 2;
            sumWidth = term * ( count - 1 ) + btRestore.Width + btMuteOn.Width;
            x = ( int ) ( ( Screen.width - sumWidth ) * 0.5f );
            y = ( int )( Screen.height * 0.5f + btRestore.Height * 0.25f );
            xx = x;

            for ( int i = 0; i < count; i++ )
            {
                UIButton bt = null;
                switch ( i )
                {
                    case 0:
                        bt = btRestore;
                        break;

                    case 1:
                        bt = btMuteOn;
                        break;
                }

                bt.SetPosition( xx, y );
                xx = bt.Width + term + xx;
            }

            // The second row keeps the first row's x and gap and is not recentred, so shadow and
            // battery start in the same columns as restore and mute. It sits 2 button heights
            // lower (2.25 against 0.25).
            sumWidth = term * ( count - 1 ) + btShadowOn.Width + btBatteryFree.Width;
            y = ( int )( Screen.height * 0.5f + btRestore.Height * 2.25f );
            xx = x;

            for ( int i = 0; i < count; i++ )
            {
                UIButton bt = null;
                switch ( i )
                {
                    case 0:
                        bt = btShadowOn;
                        break;

                    case 1:
                        bt = btBatteryFree;
                        break;
                }

                bt.SetPosition( xx, y );
                xx = bt.Width + term + xx;
            }

            btMuteOff.SetRect( btMuteOn.GetRect() );
            btShadowOff.SetRect( btShadowOn.GetRect() );
            btBatterySave.SetRect( btBatteryFree.GetRect() );
        }

        /// <summary>
        /// The parameter hides the field, so this.opScale stores the new value. All 20 buttons are
        /// rescaled; the caption label is not. Each layout method calls this before it reads any
        /// Width or Height.
        /// </summary>
        protected void SetButtonScale ( float opScale )
        {
            this.opScale = opScale;

            btBack.SetScale(opScale);
            btTutorial.SetScale(opScale);
            btIndonesian.SetScale(opScale);
            btEnglish.SetScale(opScale);
            btKorean.SetScale(opScale);
            btGerman.SetScale(opScale);
            btJapan.SetScale(opScale);
            btSpain.SetScale(opScale);
            btRussian.SetScale(opScale);
            btPortugal.SetScale(opScale);
            btFrench.SetScale(opScale);
            btTurkish.SetScale(opScale);
            btChinese.SetScale(opScale);
            btRestore.SetScale(opScale);
            btMuteOn.SetScale(opScale);
            btMuteOff.SetScale(opScale);
            btShadowOn.SetScale(opScale);
            btShadowOff.SetScale(opScale);
            btBatteryFree.SetScale(opScale);
            btBatterySave.SetScale(opScale);
        }

        /// <summary>
        /// Refreshes only the caption and the setting-button captions from the StringTable. Both
        /// buttons of a pair get the same caption, so toggling never changes the text. Runs on
        /// attach, on FadeIn, after a language click and on LANGUAGE_CHANGED.
        /// </summary>
        protected void SetButtonLabel()
        {
            lbLanguage.SetLabel ( Singleton<StringTable>.Instance.GetValue ( StringKey.OPTION_LANGUAGE ), Singleton<FontManager>.Instance.GetStyle ( FontManager.Styles.NORMAL_TEXT ) );
            btRestore.SetLabel ( TextAnchor.LowerCenter, StringTable.Get( StringKey.OPTION_RESTORE_PURCHASES ), null );
            btMuteOn.SetLabel ( TextAnchor.LowerCenter, StringTable.Get( StringKey.OPTION_MUTE ), null );
            btMuteOff.SetLabel ( TextAnchor.LowerCenter, StringTable.Get( StringKey.OPTION_MUTE ), null );
            btShadowOn.SetLabel ( TextAnchor.LowerCenter, StringTable.Get( StringKey.OPTION_SHADOW ), null );
            btShadowOff.SetLabel ( TextAnchor.LowerCenter, StringTable.Get( StringKey.OPTION_SHADOW ), null );
            btBatteryFree.SetLabel ( TextAnchor.LowerCenter, StringTable.Get( StringKey.OPTION_BATTERY ), null );
            btBatterySave.SetLabel ( TextAnchor.LowerCenter, StringTable.Get( StringKey.OPTION_BATTERY ), null );
        }

        /// <summary>
        /// b applies to the common elements. For each pair only the button matching the current
        /// setting receives b and its partner is always hidden, so SetShow(true) shows exactly one
        /// of each pair.
        /// </summary>
        public void SetShow( bool b )
        {
            isShow = b;

            btIndonesian.SetShow(b);
            btEnglish.SetShow(b);
            btKorean.SetShow(b);
            btGerman.SetShow(b);
            btJapan.SetShow(b);
            btSpain.SetShow(b);
            btRussian.SetShow(b);
            btPortugal.SetShow(b);
            btFrench.SetShow(b);
            btTurkish.SetShow(b);
            btChinese.SetShow(b);
            btBack.SetShow(b);
            btTutorial.SetShow(b);
            btRestore.SetShow(b);

            if (Singleton<Sound>.Instance.Mute)
            {
                btMuteOn.SetShow(b);
                btMuteOff.SetShow(false);
            }
            else
            {
                btMuteOff.SetShow(b);
                btMuteOn.SetShow(false);
            }

            if (Singleton<GameMain>.Instance.IsShadowOff)
            {
                btShadowOn.SetShow(b);
                btShadowOff.SetShow(false);
            }
            else
            {
                btShadowOff.SetShow(b);
                btShadowOn.SetShow(false);
            }

            // A vSyncCount of exactly 2 selects btBatteryFree. Any other value, including 0 or 1,
            // selects btBatterySave.
            if (QualitySettings.vSyncCount != 2 )
            {
                btBatterySave.SetShow(b);
                btBatteryFree.SetShow(false);
            }
            else
            {
                btBatteryFree.SetShow(b);
                btBatterySave.SetShow(false);
            }

            lbLanguage.SetShow(b);
        }

        public void SetScale( float sc )
        {

        }

        /// <summary>
        /// Reports the last value passed to SetShow, which UpdateGUI also sets to false when a
        /// fade-out ends.
        /// </summary>
        public bool IsShow()
        {
            return isShow;
        }

        /// <summary>
        /// Sets alpha to 0 so the background fades up from clear. SetShow(true) runs first so that
        /// pair selection follows the current settings. Each visible element then starts a 0.35
        /// fade-in, and each hidden partner is hidden again.
        /// </summary>
        public void FadeIn()
        {
            isFadeIn = true;
            alpha = 0.0f;
            SetButtonLabel();
            SetShow(true);

            btIndonesian.FadeIn(0.35f);
            btEnglish.FadeIn(0.35f);
            btKorean.FadeIn(0.35f);
            btGerman.FadeIn(0.35f);
            btJapan.FadeIn(0.35f);
            btSpain.FadeIn(0.35f);
            btRussian.FadeIn(0.35f);
            btPortugal.FadeIn(0.35f);
            btFrench.FadeIn(0.35f);
            btTurkish.FadeIn(0.35f);
            btChinese.FadeIn(0.35f);
            btBack.FadeIn(0.35f);
            btTutorial.FadeIn(0.35f);
            btRestore.FadeIn(0.35f);

            if (Singleton<Sound>.Instance.Mute)
            {
                btMuteOn.FadeIn(0.35f);
                btMuteOff.SetShow(false);
            }
            else
            {
                btMuteOff.FadeIn(0.35f);
                btMuteOn.SetShow(false);
            }

            if (Singleton<GameMain>.Instance.IsShadowOff)
            {
                btShadowOn.FadeIn(0.35f);
                btShadowOff.SetShow(false);
            }
            else
            {
                btShadowOff.FadeIn(0.35f);
                btShadowOn.SetShow(false);
            }

            if (QualitySettings.vSyncCount != 2 )
            {
                btBatterySave.FadeIn(0.35f);
                btBatteryFree.SetShow(false);
            }
            else
            {
                btBatteryFree.FadeIn(0.35f);
                btBatterySave.SetShow(false);
            }

            lbLanguage.FadeIn(0.35f);
        }

        /// <summary>
        /// Resets alpha to 1, so the background fades from fully opaque even though a fade-in caps
        /// it at 0.9. Elements start a 0.35 fade-out, and UpdateGUI hides the whole screen once
        /// alpha drops below zero.
        /// </summary>
        public void FadeOut()
        {
            if ( !isFadeIn ) return;
            isFadeIn = false;
            alpha = 1.0f;

            btIndonesian.FadeOut(0.35f);
            btEnglish.FadeOut(0.35f);
            btKorean.FadeOut(0.35f);
            btGerman.FadeOut(0.35f);
            btJapan.FadeOut(0.35f);
            btSpain.FadeOut(0.35f);
            btRussian.FadeOut(0.35f);
            btPortugal.FadeOut(0.35f);
            btFrench.FadeOut(0.35f);
            btTurkish.FadeOut(0.35f);
            btChinese.FadeOut(0.35f);
            btBack.FadeOut(0.35f);
            btTutorial.FadeOut(0.35f);
            btRestore.FadeOut(0.35f);

            if (Singleton<Sound>.Instance.Mute)
            {
                btMuteOn.FadeOut(0.35f);
                btMuteOff.SetShow(false);
            }
            else
            {
                btMuteOff.FadeOut(0.35f);
                btMuteOn.SetShow(false);
            }

            if (Singleton<GameMain>.Instance.IsShadowOff)
            {
                btShadowOn.FadeOut(0.35f);
                btShadowOff.SetShow(false);
            }
            else
            {
                btShadowOff.FadeOut(0.35f);
                btShadowOn.SetShow(false);
            }

            if (QualitySettings.vSyncCount != 2 )
            {
                btBatterySave.FadeOut(0.35f);
                btBatteryFree.SetShow(false);
            }
            else
            {
                btBatteryFree.FadeOut(0.35f);
                btBatterySave.SetShow(false);
            }

            lbLanguage.FadeOut(0.35f);
        }

        /// <summary>
        /// param[0] must be a UIButton or the cast throws. The click sound plays before any
        /// comparison, so it plays for whatever button the event carries, including ones outside
        /// this screen.
        /// </summary>
        public void OnButtonClicked( object[] param )
        {
            UIButton bt = (UIButton)param[0];

            Singleton<Sound>.Instance.PlayOnce ( clipButton, 1.0f );

            // Back only fades the screen out. Tutorial first asks GameMain to show the tutorial
            // and then fades out as well.
            if ( bt == btBack )
            {
                FadeOut();
            }
            else if ( bt == btTutorial )
            {
                Singleton<GameMain>.Instance.ShowTutorial();
                FadeOut();
            }
            else if ( bt == btRestore )
            {
                Singleton<IAPManager>.Instance.RestorePurchases();
            }
            else if ( bt == btMuteOn )
            {
                btMuteOn.SetShow(false);
                btMuteOff.SetShow(true);
                Singleton<Sound>.Instance.Mute = false;
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btMuteOff )
            {
                btMuteOn.SetShow(true);
                btMuteOff.SetShow(false);
                Singleton<Sound>.Instance.Mute = true;
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btShadowOn )
            {
                // Shadow toggles update both the IsShadowOff flag and the live shadows through
                // ChangeShadow; the bool passed is the opposite of IsShadowOff.
                btShadowOn.SetShow(false);
                btShadowOff.SetShow(true);
                Singleton<GameMain>.Instance.IsShadowOff = false;
                Singleton<GameMain>.Instance.ChangeShadow(true);
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btShadowOff )
            {
                btShadowOn.SetShow(true);
                btShadowOff.SetShow(false);
                Singleton<GameMain>.Instance.IsShadowOff = true;
                Singleton<GameMain>.Instance.ChangeShadow(false);
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btBatteryFree )
            {
                btBatteryFree.SetShow(false);
                btBatterySave.SetShow(true);
                // Setting vSyncCount to 0 here is what later makes SetShow pick btBatterySave,
                // because any value other than 2 selects it.
                QualitySettings.vSyncCount = 0;
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btBatterySave )
            {
                btBatteryFree.SetShow(true);
                btBatterySave.SetShow(false);
                QualitySettings.vSyncCount = 2;
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btEnglish )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.ENGLISH;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btIndonesian )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.INDONESIA;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btKorean )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.KOREAN;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btGerman )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.GERMAN;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btJapan )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.JAPANESE;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btPortugal )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.PORTUGUESE;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btRussian )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.RUSSIAN;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btSpain )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.SPANISH;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btFrench )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.FRENCH;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btTurkish )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.TURKISH;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
            else if ( bt == btChinese )
            {
                Singleton<FontManager>.Instance.CurrentLanguage = FontManager.Language.CHINESE;
                SetButtonLabel();
                Singleton<GameMain>.Instance.SaveToFile();
            }
        }

        /// <summary>
        /// Recomputes the whole layout, including the button scale, for the new screen shape.
        /// </summary>
        public void OnChangeScreenRatio()
        {
            SetButtonPosition();
        }

        /// <summary>
        /// The event parameters are ignored; only the captions are refreshed.
        /// </summary>
        public void OnLanguageChanged ( object[] p )
        {
            SetButtonLabel();
        }

        /// <summary>
        /// Called once per frame. Fading in raises alpha by 1.2 per second up to 0.9, which takes
        /// 0.75 s from 0. Fading out lowers it by the same rate, about 0.83 s from 1. Always
        /// returns true.
        /// </summary>
        public bool UpdateGUI( bool keyHold )
        {
            if ( isFadeIn )
            {
                alpha += Time.deltaTime * 1.2f;
                if ( alpha > 0.9f ) alpha = 0.9f;
            }
            else
            {
                alpha -= Time.deltaTime * 1.2f;
                // Once alpha crosses below zero it is clamped and everything is hidden. While not
                // fading in, each later frame drives alpha below zero again, so SetShow(false)
                // runs every frame.
                if ( alpha < 0.0f )
                {
                    alpha = 0.0f;
                    SetShow(false);
                }
            }

            // Escape closes the screen like the back button, but only when the caller passes
            // keyHold as false.
            if ( !keyHold )
            {
                if ( Input.GetKeyDown ( KeyCode.Escape ) == true )
                {
                    FadeOut();
                }
            }
            return true;
        }

        /// <summary>
        /// Must be called from Unity's OnGUI phase, as GUI drawing requires. GUI.color is restored
        /// after the background, so the version text and anything drawn later use the caller's
        /// colour rather than the fade alpha.
        /// </summary>
        public void DrawGUI()
        {
            if ( !isShow ) return;
            Color c = GUI.color;
            GUI.color = new Color ( 1.0f, 1.0f, 1.0f, alpha );
            GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), bg );
            GUI.color = c;
            GUI.Label( new Rect( 0, 0, Screen.width, Screen.height ) , AndroidVersionCheck.GetAppVersionName(), verStyle );
        }
    }
}
