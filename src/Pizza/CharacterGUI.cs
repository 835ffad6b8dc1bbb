/*
 * Runs a character selection screen over the main game UI. It builds its own camera and a row of
 * character models, lets the player drag or fling the camera along that row, and shows the name,
 * the ability and a Play or buy button for the character under the camera. OnAttach creates the
 * buttons and registers the event observers, and FadeIn opens the screen. Each frame UpdateGUI
 * moves alpha; once alpha is full, UpdateChar builds the scene if it is missing and handles input,
 * while DrawGUI draws labels and icons. FadeOut and Release destroy the camera and models and
 * restore the saved post-effect filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
    public class CharacterGUI : UIChild
    {
        /// <summary>
        /// Gold needed for the random box button to be enabled. SetShow and FadeIn both check it,
        /// so 99 gold leaves the button visible but disabled and 100 enables it.
        /// </summary>
        const int RANDOMBOX_GOLD = 100;
        /// <summary>
        /// Upper limit for the coasting speed set when a drag is released, in world units per
        /// second, because the camera moves by Time.deltaTime * slideSpeed. A speed at or below
        /// MIN_SLIDE_SPEED means the camera is not coasting, which lets it snap to the nearest
        /// slot.
        /// </summary>
        const float MAX_SLIDE_SPEED = 950.0f;
        const float MIN_SLIDE_SPEED = 0.0f;
        /// <summary>
        /// World-space spacing between models: model i sits at x = i * 40 and owns the slot from
        /// i*40 - 20 to i*40 + 20. CHAR_WIDE_HALF must stay half of this value for the slots to
        /// tile without gaps.
        /// </summary>
        const float CHAR_WIDE = 40;
        const float CHAR_WIDE_HALF = 20;
        
        //------------------------------------------------------
        // Variable
        //------------------------------------------------------
        protected UIButton btBack;
        protected UIButton btPlay;
        protected UIButton btBlank;
        protected UIButton btRandomBox;

        protected Texture2D bg;
        protected Texture2D newIcon;
        protected Texture2D hotIcon;
        
        protected AudioClip clipButton;     // 버튼 클릭
        
        /// <summary>
        /// True from FadeIn until FadeOut. UpdateGUI raises alpha while it is true and lowers alpha
        /// while it is false.
        /// </summary>
        protected bool isFadeIn = false;
        protected bool isShow = true;
        protected float alpha = 1.0f;
        /// <summary>
        /// Overwritten by SetButtonScale each time the layout is applied: 0.8 in landscape and 0.9
        /// in portrait.
        /// </summary>
        protected float opScale = 0.8f;     // 버튼 Scale

        protected Rect rcCharName;
        /// <summary>
        /// Shadow copy of rcCharName, shifted one pixel right and down. DrawGUI draws the name in
        /// black here before drawing it in white.
        /// </summary>
        protected Rect rcCharName2;
        protected Rect rcCharAbility;
        protected Rect rcPackageInfo;

        /// <summary>
        /// Null means the model scene is not built; UpdateChar rebuilds it on the next fully
        /// faded-in frame. Entries line up by index with myCharsNew and with model x positions.
        /// </summary>
        protected List<CharManager.CharGetInfo> myChars = null; // charInfo를 따로 저장
        protected List<bool> myCharsNew = new List<bool>();     // char new 상태 체크용
        /// <summary>
        /// Stays -1 until the camera first falls inside a model's slot, and DrawGUI draws no
        /// character text while it is negative.
        /// </summary>
        protected int curCharIdx = -1;
        /// <summary>
        /// Direction of the most recent drag. After release, coasting moves the camera this way:
        /// LEFT raises camera x toward higher indices, RIGHT lowers it.
        /// </summary>
        protected InputState.DRAG_DIRECTION lastSlideDir = InputState.DRAG_DIRECTION.UP;
        protected AudioClip ch;             // 캐릭터 넘길때 사운드
        protected UnityEngine.Camera charCam;
        /// <summary>
        /// Set from the fling distance on release, then reduced by 650 per second while no drag is
        /// active.
        /// </summary>
        protected float slideSpeed = 0.0f;
        /// <summary>
        /// Time.time of the last slide sound, used to keep at least 0.075 s between sounds.
        /// </summary>
        protected float soundTime = 0.0f;
        protected float peakDist = 0.0f;

        /// <summary>
        /// Filter that was active before MakeCharSelectScene switched to NORMAL; Release puts it
        /// back.
        /// </summary>
        PostEffect.EffectType oldEffectType;
        /// <summary>
        /// Earliest Time.time at which MakeCharSelectScene may call VerifyPurchased again. It
        /// starts at 0, so the first build always calls it.
        /// </summary>
        float verifyPurchasedCoolTime = 0.0f;

        //------------------------------------------------------
        // Constructor
        //------------------------------------------------------
        public CharacterGUI()
        {
        }

        //------------------------------------------------------
        // Public
        //------------------------------------------------------
        public bool IsOverlapDone
        {
            // Becomes true near the end of the fade-out in UpdateGUI, where alpha is clamped to 0.
            // The small threshold avoids an exact float compare.
            get { return this.alpha <= 0.001f; }
        }

        /// <summary>
        /// Must be paired with OnDettach, which removes the same four buttons and observers. Play
        /// and buy stay hidden until CheckButtonState picks one of them. The random box stays
        /// disabled until SetShow or FadeIn checks gold. myChars is still null here, so
        /// SetButtonLabel does nothing, and SetShow(false) leaves the screen closed.
        /// </summary>
        public void OnAttach()
        {
            clipButton = Singleton<Resource>.Instance.Load<AudioClip>("SFX/chick");
            newIcon = Singleton<Resource>.Instance.Load<Texture2D>("UI/new");
            hotIcon = Singleton<Resource>.Instance.Load<Texture2D>("UI/hot");

            btBack = new UIButton();
            btBack.Create("UI/back_01", "UI/back_02");
            UIRoot.Instance.AddChild(btBack, 101);

            btPlay = new UIButton();
            btPlay.Create("UI/free_ch_01", "UI/free_ch_02");
            UIRoot.Instance.AddChild(btPlay, 101);
            btPlay.SetShow(false);

            btBlank = new UIButton();
            btBlank.Create("UI/text_blank_01", "UI/text_blank_02");
            UIRoot.Instance.AddChild(btBlank, 101);
            btBlank.SetShow(false);

            btRandomBox = new UIButton();
            btRandomBox.Create("UI/random_ch_01", "UI/random_ch_02");
            UIRoot.Instance.AddChild(btRandomBox, 101);
            btRandomBox.SetEnabled(false);

            bg = Singleton<Resource>.Instance.Load<Texture2D>("UI/bg_color");

            // Rect Setting
            SetButtonLabel();
            SetButtonPosition();
            SetShow(false);
            
            Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.BUTTON_CLICKED, new Talmeria.Up.Event.EventCallback(OnButtonClicked), false);
            Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, new Action(OnChangeScreenRatio), false);
        }

        /// <summary>
        /// Undoes OnAttach: it removes the buttons from UIRoot and unregisters both observers.
        /// </summary>
        public void OnDettach()
        {
            UIRoot.Instance.DeleteChild(btBack);
            UIRoot.Instance.DeleteChild(btPlay);
            UIRoot.Instance.DeleteChild(btBlank);
            UIRoot.Instance.DeleteChild(btRandomBox);

            Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.BUTTON_CLICKED, new Talmeria.Up.Event.EventCallback(OnButtonClicked));
            Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, new Action(OnChangeScreenRatio));
        }

        /// <summary>
        /// Called at attach, on screen-ratio change events, and when the fade-in completes, so the
        /// layout follows orientation changes.
        /// </summary>
        protected void SetButtonPosition()
        {
            if(GameMain.Instance.IsLandscape()){
                SetButtonPositionWide();
            }else{
                SetButtonPositionPortrait();
            }
        }

        /// <summary>
        /// Puts the camera over the character CharManager reports as current; for example, index 3
        /// gives x = 120. The y of 5020 is 20 above the model row that UpdateMyChars places at y
        /// 5000. The null check matters because UpdateMyChars calls this before MakeCharSelectScene
        /// has created the camera.
        /// </summary>
        protected void SetCameraPos()
        {
            if(charCam)
            {
                if(GameMain.Instance.IsLandscape()){
                    charCam.transform.position = new Vector3(CharManager.Instance.GetCurCharIndex() * CHAR_WIDE, 5020.0f, -245.0f );
                }else{
                    charCam.transform.position = new Vector3(CharManager.Instance.GetCurCharIndex() * CHAR_WIDE, 5020.0f, -320.0f );
                }
            }
        }

        /// <summary>
        /// Landscape layout. Play and buy share one bottom-centre spot, and CheckButtonState never
        /// shows both at once. Text rects are fractions of screen height, with the name at 60%, the
        /// ability at 74% and the package note at 79%.
        /// </summary>
        protected void SetButtonPositionWide()
        {
            SetButtonScale(0.8f);

            btBack.SetPosition(40 * UIRoot.Instance.Scale, 30*UIRoot.Instance.Scale);
            btRandomBox.SetPosition(40 * UIRoot.Instance.Scale, Screen.height - btRandomBox.Height * 1.5f);
            btPlay.SetPosition(Screen.width * 0.5f - btPlay.Width * 0.5f, Screen.height - btPlay.Height * 1.5f);
            btBlank.SetPosition(Screen.width * 0.5f - btBlank.Width * 0.5f, Screen.height - btBlank.Height * 1.5f);

            rcCharName.Set(0.0f, Screen.height * 0.6f, Screen.width, Screen.height * 0.2f);
            rcCharName2.Set(rcCharName.x + 1.0f, rcCharName.y + 1.0f,
                                              rcCharName.width, rcCharName.height);
            
            rcCharAbility.Set(0, Screen.height * 0.74f, Screen.width, Screen.height * 0.2f);

            rcPackageInfo.Set(0, Screen.height * 0.79f, Screen.width, Screen.height * 0.2f);
        }

        /// <summary>
        /// Portrait layout at button scale 0.9. The random box is centred at the bottom, and Play
        /// and buy share a spot 2.6 buy-button heights above the bottom edge.
        /// </summary>
        protected void SetButtonPositionPortrait()
        {
            SetButtonScale(0.9f);

            btBack.SetPosition(40 * UIRoot.Instance.Scale, 30*UIRoot.Instance.Scale);
            btRandomBox.SetPosition(Screen.width * 0.5f - btRandomBox.Width * 0.5f, Screen.height - btRandomBox.Height * 1.2f);
            btPlay.SetPosition(Screen.width * 0.5f - btPlay.Width * 0.5f, Screen.height - btBlank.Height*2.6f);
            btBlank.SetPosition(Screen.width * 0.5f - btBlank.Width * 0.5f, Screen.height - btBlank.Height*2.6f);

            rcCharName.Set(0.0f, Screen.height * 0.565f, Screen.width, Screen.height * 0.2f);
            rcCharName2.Set(rcCharName.x + 1.0f, rcCharName.y + 1.0f,
                                              rcCharName.width, rcCharName.height);
            
            rcCharAbility.Set(0, Screen.height * 0.69f, Screen.width, Screen.height * 0.15f);

            rcPackageInfo.Set(0, Screen.height * 0.73f, Screen.width, Screen.height * 0.15f);
        }

        /// <summary>
        /// Stores the scale and applies it to all four buttons. The layout methods call it first so
        /// that Width and Height already reflect the new scale.
        /// </summary>
        protected void SetButtonScale(float opScale)
        {
            this.opScale = opScale;
            btBack.SetScale(opScale);
            btPlay.SetScale(opScale);
            btBlank.SetScale(opScale);
            btRandomBox.SetScale(opScale);
        }

        /// <summary>
        /// Labels the buy button with the current character's Price for COMMON, RARE and PACKAGE
        /// routes; other routes keep the previous label. Once myChars is non-null, curCharIdx must
        /// be a valid index.
        /// </summary>
        protected void SetButtonLabel()
        {
            if(myChars != null)
            {
                switch(myChars[curCharIdx].route)
                {
                    case CharManager.CharGetInfo.GetRoute.COMMON:
                        btBlank.SetLabel(TextAnchor.MiddleCenter,
                                              myChars[curCharIdx].Price,
                                              FontManager.Instance.GetStyle(FontManager.Styles.ON_BUTTON_TEXT));
                        break;
                    case CharManager.CharGetInfo.GetRoute.RARE:
                        btBlank.SetLabel(TextAnchor.MiddleCenter,
                                              myChars[curCharIdx].Price,
                                              FontManager.Instance.GetStyle(FontManager.Styles.ON_BUTTON_TEXT));
                        break;
                    case CharManager.CharGetInfo.GetRoute.PACKAGE:
                        btBlank.SetLabel(TextAnchor.MiddleCenter,
                                              myChars[curCharIdx].Price,
                                              FontManager.Instance.GetStyle(FontManager.Styles.ON_BUTTON_TEXT));
                        break;
                }

            }
        }
        
        /// <summary>
        /// Showing only affects Back and the random box; Play and buy are only ever hidden here,
        /// and CheckButtonState decides which of them appears. The random box is enabled only when
        /// b is true and gold is at least RANDOMBOX_GOLD.
        /// </summary>
        public void SetShow(bool b)
        {
            this.isShow = b;

            btBack.SetShow(b);
            btRandomBox.SetShow(b);

            if(b == false)
            {
                btPlay.SetShow(b);
                btBlank.SetShow(b);
            }

            if(GameMain.Instance.Gold >= RANDOMBOX_GOLD)
            {
                btRandomBox.SetEnabled(b);
            }
            else
            {
                btRandomBox.SetEnabled(false);
            }
        }
        
        public void SetScale(float sc)
        {
            
        }

        public bool IsShow()
        {
            return isShow;
        }

        /// <summary>
        /// Starting alpha at 0 lets UpdateGUI ramp the screen in. The random box is always shown,
        /// and its enabled state depends on gold in the same way as in SetShow.
        /// </summary>
        public void FadeIn()
        {
            isFadeIn = true;
            alpha = 0.0f;

            SetShow(true);

            btBack.FadeIn(0.35f);
            btPlay.FadeIn(0.35f);

            if(GameMain.Instance.Gold >= RANDOMBOX_GOLD)
            {
                btRandomBox.SetShow(true);
                btRandomBox.SetEnabled(true);
                btRandomBox.FadeIn(0.35f);
            }
            else
            {
                btRandomBox.SetShow(true);
                btRandomBox.SetEnabled(false);
                btRandomBox.FadeIn(0.35f);
            }
        }

        /// <summary>
        /// The isFadeIn guard makes a second Back or Escape press during the fade-out do nothing,
        /// so Release and the main GUI switch run once. alpha restarts at 1, so the fade-out takes
        /// about 0.83 s at 1.2 per second. The models are destroyed at once while the buttons fade.
        /// </summary>
        public void FadeOut()
        {
            if (!isFadeIn)
                return;

            isFadeIn = false;
            alpha = 1.0f;

            GameMain.Instance.mainGUI.SetShow(true);

            Release();

            btBack.FadeOut(0.35f);
            btPlay.FadeOut(0.35f);
            btBlank.FadeOut(0.35f);
            btRandomBox.FadeOut(0.35f);
        }
        
        /// <summary>
        /// Destroys every model and clears myChars and charCam. The next fully faded-in UpdateChar
        /// therefore goes through MakeCharSelectScene again.
        /// </summary>
        public void Release()
        {
            // Back or Escape during the opening fade comes before MakeCharSelectScene has saved a
            // filter, so there is none to restore then.
            if(charCam != null)
            {
                GameMain.Instance.postEffect.SetFilter(oldEffectType);
                GameObject.Destroy(charCam.gameObject);
            }
            
            for(int i=0; myChars != null && i<myChars.Count; ++i)
            {
                GameObject.Destroy(myChars[i].go);
                myChars[i].go = null;
            }
            
            charCam = null;
            myChars = null;

        }

        /// <summary>
        /// Receives every BUTTON_CLICKED event with the clicked button in param[0]. The click sound
        /// plays before the button is matched, so it also plays for buttons that are not on this
        /// screen.
        /// </summary>
        public void OnButtonClicked(object[] param)
        {
            UIButton btn = (UIButton)param[0];
            
            Singleton<Sound>.Instance.PlayOnce(clipButton, 1.0f);
            if (btn == btBack)
            {
                FadeOut();
            }
            else if(btn == btPlay)
            {
                if(myChars != null && myChars.Count > 0)
                {
                    // When the current character is dead, the change is reserved instead of
                    // applied at once, and a new game then starts either way.
                    if(GameMain.Instance.CurrentCharBase.IsDeath())
                    {
                        Debug.Log("IsDeath : " + curCharIdx);
                        GameMain.Instance.ReserveChangeCharacter(myChars[curCharIdx].charType);
                    }else{
                        GameMain.Instance.ChangeCharacter(myChars[curCharIdx].charType);
                    }
                }
                GameMain.Instance.SetFirstFlag(false);
                GameMain.Instance.PlayNewGame();
                
                AnalyticsManager.Instance.SendPlayOn();
                FadeOut();
            }
            else if(btn == btBlank)
            {
                Debug.Log("OnButtonClicked : " + myChars[curCharIdx].charKey.ToLower());
                // The product id is the current character's key in lower case; the purchase result
                // is handled outside this class.
                IAPManager.Instance.RequestBuy(myChars[curCharIdx].charKey.ToLower());
            }
            else if(btn == btRandomBox)
            {
                // Tears down the model scene first, then opens the random box popup through the
                // main GUI and hides this screen's buttons.
                Release();
                GameMain.Instance.mainGUI.ShowRandomBoxPopup(RandomBoxGUI.RandomBoxMode.NORMAL);
                SetShow(false);
            }
        }

        public void OnChangeScreenRatio()
        {
            SetButtonPosition();
        }

        /// <summary>
        /// During fade-in, alpha rises by 1.2 per second; at 60 fps that is about 0.02 per frame,
        /// which reaches 1 in about 0.83 s. When it passes 1, the main GUI is hidden and the layout
        /// is applied again. In the fade-out branch, the method returns before UpdateChar, so no
        /// scene work or input handling runs while the screen closes.
        /// </summary>
        public bool UpdateGUI(bool keyHold)
        {
            if (isFadeIn)
            {
                if (alpha < 1.0f)
                {
                    alpha += Time.deltaTime * 1.2f;
                    if (alpha > 1.0f)
                    {
                        alpha = 1.0f;

                        GameMain.Instance.mainGUI.SetShow(false);
                    
                        SetButtonPosition();
                    }
                }
            }
            else
            {
                alpha -= Time.deltaTime * 1.2f;
                if (alpha < 0.0f)
                {
                    alpha = 0.0f;
                    SetShow(false);
                }

				return true;
            }

            UpdateChar(keyHold);

            // Escape acts like Back, but only when keyHold is false.
            if (!keyHold && Input.GetKeyDown(KeyCode.Escape))
            {
                FadeOut();
            }
            
            return true;
        }
        
        /// <summary>
        /// Has two modes. When models exist and a slot is selected, it draws the character text and
        /// icons. Otherwise it draws the bg texture over the whole screen at the current alpha,
        /// which covers the fade-in before the scene is built and the fade-out after Release has
        /// cleared myChars.
        /// </summary>
        public void DrawGUI()
        {
            if(!isShow)
                return;
            
            if(myChars != null && curCharIdx >= 0)
            {
                GUI.color = Color.black;
                GUI.Label(rcCharName2, myChars[curCharIdx].charName, FontManager.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
                
                GUI.color = Color.white;
                GUI.Label(rcCharName, myChars[curCharIdx].charName, FontManager.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
                // Character types not listed here show no ability line.
                switch(myChars[curCharIdx].charType)
                {
                    case CharManager.CharType.HUNGRYELEPHANT:
                        GUI.Label(rcCharAbility, StringTable.Get(StringKey.AB_GET_MORE_PIZZA), FontManager.Instance.GetStyle(FontManager.Styles.BUTTON_TEXT));
                        break;
                    case CharManager.CharType.CUTERACCOON:
                        GUI.Label(rcCharAbility, StringTable.Get(StringKey.AB_GET_MORE_GEMS), FontManager.Instance.GetStyle(FontManager.Styles.BUTTON_TEXT));
                        break;
                    case CharManager.CharType.SLEEPYPANDA:
                        GUI.Label(rcCharAbility, StringTable.Get(StringKey.AB_DEFENCE_PIZZA), FontManager.Instance.GetStyle(FontManager.Styles.BUTTON_TEXT));
                        break;
                    case CharManager.CharType.SMARTPENGUIN:
                        GUI.Label(rcCharAbility, StringTable.Get(StringKey.AB_SPEED_UP), FontManager.Instance.GetStyle(FontManager.Styles.BUTTON_TEXT));
                        break;
                    case CharManager.CharType.FLAMBOYANTBUFFALO:
                        GUI.Label(rcCharAbility, StringTable.Get(StringKey.AB_THIEF_SPEED_DOWN), FontManager.Instance.GetStyle(FontManager.Styles.BUTTON_TEXT));
                        break;
                    case CharManager.CharType.HIPHOPDOG:
                        GUI.Label(rcCharAbility, StringTable.Get(StringKey.AB_CAR_SPEED_DOWN), FontManager.Instance.GetStyle(FontManager.Styles.BUTTON_TEXT));
                        break;
                    case CharManager.CharType.DEPRESSEDLION:
                        GUI.Label(rcCharAbility, StringTable.Get(StringKey.AB_GANG_SPEED_DOWN), FontManager.Instance.GetStyle(FontManager.Styles.BUTTON_TEXT));
                        break;
                }
                if(myChars[curCharIdx].route == CharManager.CharGetInfo.GetRoute.PACKAGE)
                {
                    GUI.Label(rcPackageInfo, StringTable.Get(StringKey.PACKAGE_GOLD_ADD), FontManager.Instance.GetStyle(FontManager.Styles.BUTTON_TEXT));
                }

                // Lifts the projected point 51 units above the model origin. Only the x of the
                // projected point is used; the icon's y comes from screen height and model scale.
                Vector3 offsetPos = new Vector3(0.0f, 51.0f, 0.0f);
                for(int i=0;i<myCharsNew.Count;++i)
                {
                    if(myCharsNew[i])
                    {
                        // Ratio of the model's current scale to its original one. The centred
                        // model can reach 1 + 20 * 0.04 = 1.8, so its icon is drawn 1.8 times
                        // larger and higher up.
                        float scale = myChars[i].go.transform.localScale.x / myChars[i].originScale;
                        float sz = newIcon.width * UIRoot.Instance.Scale * 0.5f * scale;
                        float sz_h = newIcon.height * UIRoot.Instance.Scale * 0.5f * scale;
                        int offsetX = (int)((myChars[i].go.transform.localScale.x - 0.37f) * 550 * UIRoot.Instance.Scale);
                        Vector3 screenPos = charCam.WorldToScreenPoint(myChars[i].go.transform.position + offsetPos);

                        if(GameMain.Instance.IsLandscape()){
                            // A model scaled up by being centred pushes its icon higher: y = 0.68
                            // * height - scale * uiScale * 200, or 0.65 and 300 in portrait.
                            GUI.DrawTexture(new Rect(screenPos.x-sz*0.5f, Screen.height * 0.68f - (scale*UIRoot.Instance.Scale)*200.0f, sz, sz_h), newIcon);
                        }else{
                            GUI.DrawTexture(new Rect(screenPos.x-sz*0.5f, Screen.height * 0.65f - (scale*UIRoot.Instance.Scale)*300.0f, sz, sz_h), newIcon);
                        }
                    }
                    // The hot icon uses the same spot and the newIcon size as the new icon. It is
                    // drawn after the new icon, so it appears on top when a package character is
                    // also new.
                    if(myChars[i].route == CharManager.CharGetInfo.GetRoute.PACKAGE){
                        float scale = myChars[i].go.transform.localScale.x / myChars[i].originScale;
                        float sz = newIcon.width * UIRoot.Instance.Scale * 0.5f * scale;
                        float sz_h = newIcon.height * UIRoot.Instance.Scale * 0.5f * scale;
                        Vector3 screenPos = charCam.WorldToScreenPoint(myChars[i].go.transform.position + offsetPos);

                        // ic_hot
                        if(GameMain.Instance.IsLandscape()){
                            GUI.DrawTexture(new Rect(screenPos.x-sz*0.5f, Screen.height * 0.68f - (scale*UIRoot.Instance.Scale)*200.0f, sz, sz_h), hotIcon);
                        }else{
                            GUI.DrawTexture(new Rect(screenPos.x-sz*0.5f, Screen.height * 0.65f - (scale*UIRoot.Instance.Scale)*300.0f, sz, sz_h), hotIcon);
                        }
                    }
                }
            }
            else
            {
                Color oldColor = GUI.color;
                GUI.color = new Color(1, 1, 1, alpha);
                GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), bg);
                GUI.color = oldColor;
            }
        }

        /// <summary>
        /// Does nothing until alpha is full, then builds the scene if it is missing. For each
        /// model, it spins owned characters at 120 degrees per second and finds the slot that
        /// contains camera x. That model becomes current, is scaled up and is pulled toward the
        /// camera. For example, camera x 55 lies in slot 1 (20 to 60); y = 20 - |55 - 40| = 5, so
        /// the scale is multiplied by 1.2 and z becomes -10.
        /// </summary>
        protected void UpdateChar(bool keyHold)
        {
            if(alpha < 1.0f)
                return;

            if(myChars == null || charCam == null)
            {
                MakeCharSelectScene();
            }

            InputState s = Singleton<Talmeria.Up.Touch>.Instance.CurrentState;

            for(int i=0; i<myChars.Count; ++i)
            {
                CharManager.CharGetInfo ci = myChars[i];
                if(ci.keep)
                {
                    myChars[i].go.transform.Rotate(Vector3.up, Time.deltaTime*120.0f);
                }

                float oscale = myChars[i].originScale;

                float left = -CHAR_WIDE_HALF + i * CHAR_WIDE;
                float right = CHAR_WIDE_HALF + i * CHAR_WIDE;
                float y = 0.0f;
                
                if(left <= charCam.transform.position.x)
                {
                    if(charCam.transform.position.x <= right)
                    {
                        // Only a change of slot updates the label, refreshes Play or buy, and
                        // plays the slide sound.
                        if(curCharIdx != i)
                        {
                            curCharIdx = i;
                            switch(myChars[curCharIdx].route)
                            {
                                case CharManager.CharGetInfo.GetRoute.COMMON:
                                    btBlank.SetLabel(TextAnchor.MiddleCenter,
                                                          myChars[curCharIdx].Price,
                                                          FontManager.Instance.GetStyle(FontManager.Styles.ON_BUTTON_TEXT));
                                    break;
                                case CharManager.CharGetInfo.GetRoute.RARE:
                                    btBlank.SetLabel(TextAnchor.MiddleCenter,
                                                          myChars[curCharIdx].Price,
                                                          FontManager.Instance.GetStyle(FontManager.Styles.ON_BUTTON_TEXT));
                                    break;
                                case CharManager.CharGetInfo.GetRoute.PACKAGE:
                                    btBlank.SetLabel(TextAnchor.MiddleCenter,
                                                          myChars[curCharIdx].Price,
                                                          FontManager.Instance.GetStyle(FontManager.Styles.ON_BUTTON_TEXT));
                                    break;
                            }
                            CheckButtonState(); // 버튼 설정

                            // 매우매우매우매우 빠른 swipe 일 경우 사운드가 여러개 나는 문제가 있어 안나게 수정
                            if(soundTime + 0.075f < Time.time)
                            {
                                Singleton<Sound>.Instance.PlayOnce(ch, 1.0f);
                                soundTime = Time.time;
                            }
                        }

                        // Snapping only happens when the finger is not dragging and coasting has
                        // stopped. The camera then lerps toward the slot centre by deltaTime * 2
                        // each frame.
                        if(s.state != InputState.STATE.DRAG_LEFT && slideSpeed <= MIN_SLIDE_SPEED)
                        {
                            float posX = i * CHAR_WIDE;

                            charCam.transform.position = new Vector3(Mathf.Lerp(charCam.transform.position.x, posX, Time.deltaTime*2.0f),
                                                                     charCam.transform.position.y,
                                                                     charCam.transform.position.z);
                        }

                        y = CHAR_WIDE_HALF - Mathf.Abs(charCam.transform.position.x - i*CHAR_WIDE);
                        oscale *= 1.0f + y * 0.04f;     // 가운데에 오는 캐릭터 scale 키우기
                    }
                }
                // Models outside the camera's slot keep y = 0, so they return to their original
                // scale and z = 0.
                myChars[i].go.transform.localScale = new Vector3(oscale, oscale, oscale);
                myChars[i].go.transform.position = new Vector3(myChars[i].go.transform.position.x, myChars[i].go.transform.position.y, -(y*2.0f));

            }
            
            // With keyHold set, models still update but drag and fling input is ignored.
            if(keyHold)
                return;
            
            if(s.state == InputState.STATE.DRAG_LEFT)
            {
                // Camera movement is the opposite of the finger's x movement, scaled by 0.35.
                // Translate works in local space, but the camera's euler angles are zero, so this
                // is world x. The clamps below keep x between 0 and (Count - 1) * 40.
                float amount = -s.dragDistanceX * 0.35f * UIRoot.Instance.ReverseScale;
                
                if(s.dragDir == InputState.DRAG_DIRECTION.LEFT)
                {
                    // 넘어가는거 제한
                    charCam.transform.Translate(new Vector3(amount, 0.0f, 0.0f));
                    if(charCam.transform.position.x > (myChars.Count-1) * CHAR_WIDE)
                    {
                        charCam.transform.position = new Vector3((myChars.Count-1) * CHAR_WIDE, charCam.transform.position.y, charCam.transform.position.z);
                    }

                    // Reversing the drag direction cancels any coasting left from the previous
                    // fling.
                    if(lastSlideDir == InputState.DRAG_DIRECTION.RIGHT)
                    {
                        slideSpeed = MIN_SLIDE_SPEED;
                    }

                    lastSlideDir = s.dragDir;
                }
                else if(s.dragDir == InputState.DRAG_DIRECTION.RIGHT)
                {
                    charCam.transform.Translate(new Vector3(amount, 0.0f, 0.0f));
                    if(charCam.transform.position.x < 0.0f)
                    {
                        charCam.transform.position = new Vector3(0.0f, charCam.transform.position.y, charCam.transform.position.z);
                    }

                    if(lastSlideDir == InputState.DRAG_DIRECTION.LEFT)
                    {
                        slideSpeed = MIN_SLIDE_SPEED;
                    }

                    lastSlideDir = s.dragDir;
                }
            }
            else if(s.state == InputState.STATE.DRAG_RELEASE_LEFT)
            {
                // Fling speed is |dragDistanceX| * 35 * ReverseScale (22 in landscape), capped at
                // 950. For example, a 20-pixel release in portrait with ReverseScale 1 gives 700.
                float flingScale = 35.0f;
                if(GameMain.Instance.IsLandscape()){
                    flingScale = 22.0f;
                }
                float amount = s.dragDistanceX * flingScale * UIRoot.Instance.ReverseScale;
                slideSpeed = Mathf.Min(Mathf.Abs(amount), MAX_SLIDE_SPEED);
            }
            else
            {
                // Coasting slows by 650 per second, so a full 950 fling stops in about 1.46 s.
                // Movement stays clamped to the ends of the row.
                slideSpeed = Mathf.Max(slideSpeed - Time.deltaTime * 650, MIN_SLIDE_SPEED);

                if(lastSlideDir == InputState.DRAG_DIRECTION.LEFT)
                {
                    charCam.transform.Translate(new Vector3(Time.deltaTime * slideSpeed, 0.0f, 0.0f));
                    if(charCam.transform.position.x > (myChars.Count-1) * CHAR_WIDE)
                    {
                        charCam.transform.position = new Vector3((myChars.Count-1) * CHAR_WIDE, charCam.transform.position.y, charCam.transform.position.z);
                    }
                }
                else if(lastSlideDir == InputState.DRAG_DIRECTION.RIGHT)
                {
                    charCam.transform.Translate(new Vector3(Time.deltaTime * -slideSpeed, 0.0f, 0.0f));
                    if(charCam.transform.position.x < 0.0f)
                    {
                        charCam.transform.position = new Vector3(0.0f, charCam.transform.position.y, charCam.transform.position.z);
                    }
                }
            }
        }

        /// <summary>
        /// Must run before UpdateChar reads charCam or myChars. It saves the current filter for
        /// Release and switches to NORMAL. The models are built first; the camera then gets depth
        /// 1, so Unity renders it after default depth-0 cameras over a solid background. The later
        /// fieldOfView of 41 is the value that takes effect. The clip range of 10 to 1000 covers
        /// the 245 or 320 units between camera and models.
        /// </summary>
        protected void MakeCharSelectScene()
        {
            oldEffectType = GameMain.Instance.postEffect.GetCurFilter();
            GameMain.Instance.postEffect.SetFilter(PostEffect.EffectType.NORMAL);

            UpdateMyChars();

            GameObject go = new GameObject("CharCamera");
            charCam = go.AddComponent<UnityEngine.Camera>();
            charCam.fieldOfView = 40;
            SetCameraPos();
            
            charCam.transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            charCam.clearFlags = CameraClearFlags.SolidColor;
            charCam.fieldOfView = 41.0f;
            charCam.backgroundColor = Util.ToColor(255,243,171,255);
            charCam.depth = 1.0f;
            charCam.nearClipPlane = 10.0f;
            charCam.farClipPlane = 1000.0f;

            ch = Singleton<Resource>.Instance.Load<AudioClip>("SFX/select_ch");
            // Limits VerifyPurchased calls to one per 60 seconds, however often the scene is
            // rebuilt.
            if(verifyPurchasedCoolTime < Time.time)
            {
                IAPManager.Instance.VerifyPurchased();
                verifyPurchasedCoolTime = Time.time + 60.0f;
            }
        }

        /// <summary>
        /// Does nothing while the screen is hidden. Any existing models are destroyed before the
        /// list is fetched again. Each model is spawned at x = i * 40, y = 5000, and has its
        /// listener and character behaviour components removed. Its original scale and new flag are
        /// recorded so that UpdateChar and DrawGUI can use them. The method ends by placing the
        /// camera if one exists.
        /// </summary>
        public void UpdateMyChars()
        {
            if(!IsShow())
                return;
            for(int i=0; myChars != null && i<myChars.Count; ++i)
            {
                if(myChars[i].go != null)
                {
                    GameObject.Destroy(myChars[i].go);
                    myChars[i].go = null;
                }
            }
            
            myChars = null;
            myChars = CharManager.Instance.GetCharInfo();
            myCharsNew.Clear();

            // Dark grey tint applied to characters the player does not own.
            Color col = new Color(0.2f, 0.2f, 0.2f);
            for(int i=0; i<myChars.Count; ++i)
            {
                GameObject go = CharManager.Instance.Load(myChars[i].charType, false);
                go.transform.position = new Vector3(i * CHAR_WIDE, 5000.0f, 0.0f);
                
                // 움직이는 캐릭터들 은 스크립트 삭제
                GameObject.Destroy(go.GetComponent<AudioListener>());
                GameObject.Destroy(go.GetComponent<CharBase>());
                switch(myChars[i].charType)
                {
                    case CharManager.CharType.HUNGRYELEPHANT:
                        GameObject.Destroy(go.GetComponent<CharHungryElephant>());
                        break;
                    case CharManager.CharType.SLEEPYPANDA:
                        GameObject.Destroy(go.GetComponent<CharSleepyPanda>());
                        break;
                }

                myChars[i].originScale = go.transform.localScale.x;
                myChars[i].go = go;
                myCharsNew.Add(FileCharacter.Instance.ExistsNew(myChars[i].charKey.ToString()));

                // 키가 없을때만 캐릭터 색 처리
                CharManager.CharGetInfo ci = myChars[i];
                // Ownership is checked by type, so a character counts as owned when any entry of
                // the same charType is kept. Accessing .material gives each renderer its own
                // material, so the tint does not change the shared asset.
                List<CharManager.CharGetInfo> charlist = myChars.Where(t => t.charType == ci.charType).ToList();
                if(!charlist.Where(t => t.keep).Any())
                {
                    MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>();
                    for(int j=0;j<renderers.Length;++j)
                    {
                        renderers[j].material.color = col;
                    }
                    SkinnedMeshRenderer[] smrenderers = go.GetComponentsInChildren<SkinnedMeshRenderer>();
                    for(int j=0;j<smrenderers.Length;++j)
                    {
                        smrenderers[j].material.color = col;
                    }
                }
            }

            SetCameraPos();
        }

        /// <summary>
        /// Needs a valid curCharIdx. If any entry of the current character's type is kept, Play is
        /// shown and buy is hidden. Otherwise Play is hidden, and buy is shown only for the COMMON,
        /// RARE, PAY and PACKAGE routes.
        /// </summary>
        public void CheckButtonState()
        {
            if(!IsShow())
                return;

            // 이미 구매한 캐릭터인지 체크
            CharManager.CharGetInfo ci = myChars[curCharIdx];
            List<CharManager.CharGetInfo> charlist = myChars.Where(t => t.charType == ci.charType).ToList();
            if(charlist.Where(t => t.keep).Any())
            {
                btPlay.SetShow(true);
                btBlank.SetShow(false);
            }
            else
            {
                btPlay.SetShow(false);
                if(
                    myChars[curCharIdx].route == CharManager.CharGetInfo.GetRoute.COMMON ||
                    myChars[curCharIdx].route == CharManager.CharGetInfo.GetRoute.RARE ||
                    myChars[curCharIdx].route == CharManager.CharGetInfo.GetRoute.PAY ||
                    myChars[curCharIdx].route == CharManager.CharGetInfo.GetRoute.PACKAGE
                )
                {
                    btBlank.SetShow(true);
                }
                else
                {
                    btBlank.SetShow(false);
                }
            }
            
        }
    }
}
