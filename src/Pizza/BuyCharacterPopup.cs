/*
 * Shows a popup with one purchasable character model. A dedicated camera renders the model into an
 * offscreen texture, and IMGUI draws that texture over a tinted band with the character's name and
 * a price button; clicking the button sends a purchase request. ShowCharacter calls SetShow(true),
 * which builds the scene (character info, camera, model, layout), and each UpdateGUI call then
 * slides the camera in. A click or a three-second timeout calls SetShow(false), which slides the
 * camera out and releases the scene. OnAttach must run first because it creates the button. The
 * character list and curCharIndex are shared by layout, drawing, model creation and purchase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Talmeria;
using Talmeria.Up;

namespace Talmeria.Pizza
{
    public class BuyCharacterPopup : UpBehaviour , UIChild
    {
        /// <summary>
        /// Starts true only until OnAttach clears it. It stays true from SetShow(true) until the
        /// slide-out finishes.
        /// </summary>
        protected bool        isShow = true;

        protected Texture2D   bg;
        protected Texture2D   bgRed;
        /// <summary>
        /// Kept across scene rebuilds and reused by CreateCamera; OnChangeScreenRatio is the only
        /// place that releases it.
        /// </summary>
        protected RenderTexture txRender;

        protected UIButton    btChar;
        protected Rect        rcCharName, rcCharName2;
        protected Rect        rcBg;
        protected Rect        rcLastChance;

        protected AudioClip   clipItem;
        /// <summary>
        /// slide runs 0 to 1 while sliding in and 1 to 2 while sliding out. showTime is the
        /// Time.time after which the popup closes itself.
        /// </summary>
        protected float       slide, showTime;
        protected bool        isLastChance;

        protected SlideState  slideState;
        /// <summary>
        /// Index into myChars as returned by CharManager.GetCharIndex; it is also used to pick the
        /// model type in CreateCharacter.
        /// </summary>
        protected int         curCharIndex;

        protected List<CharManager.CharGetInfo> myChars;
        protected UnityEngine.Camera charCam;
        protected PostEffect.EffectType oldEffectType;

        public BuyCharacterPopup()
        {

        }

        /// <summary>
        /// Creates the price button hidden at UI depth 101 and subscribes to click and screen-ratio
        /// events; OnDettach removes the same two observers.
        /// </summary>
        public void OnAttach()
        {
            bg            = Singleton<Resource>.Instance.Load<Texture2D>("UI/bg_color");
            bgRed         = Singleton<Resource>.Instance.Load<Texture2D>("UI/bg_red");

            btChar         = new UIButton();
            btChar.Create("UI/text_blank_01", "UI/text_blank_02");
            Singleton<UIRoot>.Instance.AddChild(btChar, 101);
            btChar.SetShow(false);
            isShow = false;

            Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
            Singleton<Talmeria.Up.Event>.Instance.RegisterObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
         }

        public void OnDettach()
        {
            Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
            Singleton<Talmeria.Up.Event>.Instance.RemoveObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
        }

        /// <summary>
        /// Moves the camera back and lays out the background band for the current orientation. The
        /// last-chance strip sits 2% of the screen height below the band. Does nothing until a
        /// camera exists.
        /// </summary>
        protected void SetButtonPosition()
        {
            if (charCam == null) return;
            if (Singleton<GameMain>.Instance.IsLandscape())
            {
                charCam.transform.position = new Vector3(0, 17, 230);
                rcBg     = new Rect(0, Screen.height * 0.25f, Screen.width, Screen.height * 0.45f);
                rcLastChance = new Rect(0, rcBg.y + rcBg.height + Screen.height * 0.02f, Screen.width, Screen.height * 0.1f);
            }
            else
            {
                charCam.transform.position = new Vector3(0, 17, 280);
                rcBg     = new Rect(0, Screen.height * 0.3f, Screen.width, Screen.height * 0.35f);
                rcLastChance = new Rect(0, rcBg.y + rcBg.height + Screen.height * 0.02f, Screen.width, Screen.height * 0.08f);
            }

            // Deferred by 0.05 seconds; SetCharNamePosition reads the button's Width and
            // myChars[curCharIndex], so that entry must still be there when it fires.
            Invoke("SetCharNamePosition", 0.05f);
        }

        protected void SetCharNamePosition()
        {
            float scale = Singleton<UIRoot>.Instance.Scale;

            CharManager.CharGetInfo info = myChars[curCharIndex];

            Vector3 pos = new Vector3(Screen.width * 0.5f, Screen.height * 0.4f);
            // This flipped value is overwritten just below: in both orientations the name sits at
            // 52% of the screen height.
            pos.y = Screen.height - pos.y;
            
            if (Singleton<GameMain>.Instance.IsLandscape())
            {
                pos.y = Screen.height * 0.52f;
            }
            else
            {
                pos.y = Screen.height * 0.52f;
            }

            // Centered 120 by 40 UI units. For example, with scale 1 on an 800-wide screen, x is
            // 400 - 60 = 340.
            rcCharName   = new Rect(pos.x - scale * 60, pos.y + scale * 5, scale * 120, scale * 40);
            // Offset one scaled unit down and right; DrawGUI draws it in black beneath the white
            // label to give a drop shadow.
            rcCharName2  = new Rect(rcCharName.x + scale, rcCharName.y + scale, rcCharName.width, rcCharName.height);

            btChar.SetScale(0.6f);
            btChar.SetPosition(pos.x - btChar.Width * 0.5f, pos.y + scale * 40);
        }

        public void SetShow(bool b)
        {
            // Repeated calls with the same state do nothing; ShowCharacter drops a scene still up
            // before it shows again.
            if (b == isShow) return;

            // Hiding only starts once the slide-in has reached STAY, so a click or timeout during
            // the slide-in is ignored until then.
            if (b)
            {
                isShow = b;
                SlideInCharacter();
                btChar.FadeIn(0.35f);
            }
            else if (slideState == SlideState.STAY)
            {
                SlideOutCharacter();
                
                btChar.FadeOut(0.25f);
            }
        }

        /// <summary>
        /// Shows char1 for three seconds. A camera that still exists means a previous scene is up
        /// or sliding out; it is released and isShow cleared so that the SetShow(true) below is not
        /// skipped.
        /// </summary>
        public void ShowCharacter(CharManager.CharType char1, bool bLastChance = false)
        {
            // A popup still up or sliding out drops its model first, so the new character is
            // built and slides in.
            if (charCam != null)
            {
                ReleaseScene();
                isShow = false;
            }

            curCharIndex = Singleton<CharManager>.Instance.GetCharIndex(char1);

            showTime = Time.time + 3;

            isLastChance = bLastChance;
            SetShow(true);
        }

        public void SetScale(float sc)
        {
        }

        public bool IsShow()
        { 
            return isShow;
        }

        /// <summary>
        /// Rebuilds the camera and its render texture for the new screen shape, but only while a
        /// scene exists; layout runs afterward either way.
        /// </summary>
        public void OnChangeScreenRatio()
        {
            if (charCam != null)
            {
                Destroy(charCam.gameObject);
                charCam = null;
                txRender.Release();
                txRender = null;
                CreateCamera();
            }
            SetButtonPosition();
        }

        /// <summary>
        /// Builds the scene, then starts the slide at 0, where the camera is at x 0, off to one
        /// side of the model at x 65.
        /// </summary>
        protected void SlideInCharacter()
        {
            MakeCharSelectScene();
            slide = 0;
            slideState = SlideState.SLIDE_IN;
        }

        protected void SlideOutCharacter()
        {
            slideState = SlideState.SLIDE_OUT;
        }

        /// <summary>
        /// Advances the slide and moves the camera, then checks for dismissal. At 8.8 per second,
        /// one slide takes about 0.11 seconds, roughly seven frames at 60 fps. keyHold is returned
        /// unchanged.
        /// </summary>
        public bool UpdateGUI(bool keyHold)
        {
            switch (slideState)
            {
                case SlideState.SLIDE_IN:
                {
                    if (slide < 1.0f)
                    {
                        slide += Time.deltaTime * 8.8f;
                        if (slide > 1.0f)
                        {
                            slide = 1.0f;
                            slideState = SlideState.STAY;
                            // The name layout runs only here, once the camera has stopped over the
                            // model.
                            SetCharNamePosition();
                        }
                    }
                }
                break;
                
                case SlideState.SLIDE_OUT:
                {
                    slide += Time.deltaTime * 8.8f;
                    if (slide > 2.0f)
                    {
                        slide = 2.0f;
                        slideState = SlideState.STAY;
                        ReleaseScene();
                        isShow = false;

                        // Returns before the camera code below, because ReleaseScene has just
                        // destroyed it.
                        return keyHold;
                    }
                }
                break;
            }

            // Camera x is slide times 65: 0 at the start, 65 directly over the model at slide 1,
            // and 130 past it at slide 2.
            Vector3 pos = charCam.transform.position;
            pos.x = slide * 65;
            charCam.transform.position = pos;

            // A mouse press closes the popup only when the caller reports no key hold, so the same
            // press is not consumed twice.
            if (!keyHold && Input.GetMouseButtonDown(0))
            {
                SetShow(false);
            }

            // Checked every frame, including during the slide-in, where SetShow(false) has no
            // effect until STAY.
            if (showTime < Time.time)
            {
                SetShow(false);
            }

            return keyHold;
        }

        /// <summary>
        /// The first event parameter is cast to UIButton, so this handler expects every
        /// BUTTON_CLICKED event to carry a UIButton there. Clicks on other buttons are ignored.
        /// </summary>
        public void OnButtonClicked(object[] param)
        {
            UIButton button = (UIButton)param[0];
            if (button == btChar)
            {
                btChar.SetShow(false);
                OnSelect();
            }
        }

        /// <summary>
        /// The purchase product key is the current character's charKey in lower case.
        /// </summary>
        public void OnSelect()
        {
			Singleton<IAPManager>.Instance.RequestBuy(myChars[curCharIndex].charKey.ToLower());
        }

        /// <summary>
        /// Draw order matters: the band at 85% alpha, then the render texture, then the shadow and
        /// the name label, and last the red last-chance strip with its text.
        /// </summary>
        public void DrawGUI()
        {
            if (!isShow) return;
            
            Color  c = GUI.color;
            c.a = 0.85f;
            GUI.color = c;
            GUI.DrawTexture(rcBg, bg);
            c.a = 1.0f;
            GUI.color = c;

            // Character.
            if (Singleton<GameMain>.Instance.IsLandscape())
            {
                GUI.DrawTexture(new Rect(Screen.width * 0.05f, Screen.height * -0.01f,
                                         Screen.width * 0.9f, Screen.height * 0.9f),
                                txRender);
            }
            else
            {
                GUI.DrawTexture(new Rect(Screen.width * 0.05f, Screen.height * 0,
                                         Screen.width * 0.9f, Screen.height * 0.9f),
                                txRender);
            }
            
            // Char Name.
            if (slideState == SlideState.STAY)
            {   
                // GUI.color is set back to white after the labels, which also restores full
                // opacity for later draws.
                GUI.color = Color.black;
                GUI.Label(rcCharName2, myChars[curCharIndex].charName, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.EXP_CHAR_NAME));
                GUI.color = Color.white;
                GUI.Label(rcCharName, myChars[curCharIndex].charName, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.EXP_CHAR_NAME));
            }

            // Last chance.
            if (isLastChance)
            {
                GUI.DrawTexture(rcLastChance, bgRed);
                GUI.Label(rcLastChance, StringTable.Get(StringKey.LAST_CHANCE), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.ON_BUTTON_TEXT));
            }
        }

        /// <summary>
        /// myChars must be fetched before CreateCharacter and the deferred name layout, since both
        /// index it with curCharIndex.
        /// </summary>
        protected void MakeCharSelectScene()
        {
            myChars = Singleton<CharManager>.Instance.GetCharInfo();

            CreateCamera();
            CreateCharacter();

            SetButtonPosition();
        }

        protected void CreateCamera()
        {
            if (txRender == null)
            {
                // A 1024 by 1024 ARGB32 texture with a 16-bit depth buffer, created only once and
                // reused for later cameras.
                txRender = new RenderTexture(1024, 1024, 16, RenderTextureFormat.ARGB32);
            }

            GameObject go = new GameObject("CharCamera");
            charCam = go.AddComponent<UnityEngine.Camera>();
            charCam.fieldOfView = 40;
            // Turned 180 degrees to look down -Z toward the model at the origin. Depth 1 and the
            // GetCharacter culling mask limit it to the model, drawn into txRender.
            charCam.transform.eulerAngles = new Vector3(0, 180, 0);
            charCam.clearFlags = CameraClearFlags.SolidColor;
            charCam.backgroundColor = Util.ToColor(255, 243, 171, 0);
            charCam.depth = 1;
            charCam.nearClipPlane = 10;
            charCam.farClipPlane = 500;
            charCam.targetTexture = txRender;
            charCam.cullingMask = LayerMask.GetMask("GetCharacter");

        }

        protected void CreateCharacter()
        {
            // The model type is curCharIndex minus 4; the child objects are moved to the
            // GetCharacter layer so that only charCam renders them.
            myChars[curCharIndex].go = Singleton<CharManager>.Instance.Load((CharManager.CharType)(curCharIndex - 4), false);
            Util.SetLayerChild(myChars[curCharIndex].go.transform, LayerMask.NameToLayer("GetCharacter"));

            CharBase cb = myChars[curCharIndex].go.GetComponent<CharBase>();
            // The model's AudioListener and CharBase are removed, leaving a display-only object
            // that just turns through the added RotateTransform.
            Destroy(myChars[curCharIndex].go.GetComponent<AudioListener>());
            Destroy(cb);

            // Common.
            myChars[curCharIndex].go.transform.Rotate(Vector3.up, 180);
            RotateTransform rt = myChars[curCharIndex].go.AddComponent<RotateTransform>();
            rt.speed = -0.3f;

            // Placed at x 65, the point the camera passes over at slide 1.
            myChars[curCharIndex].go.transform.position = new Vector3(65, 0, 0);

            // Both routes set the same price label. Any other route leaves the label from the
            // previous character.
            switch (myChars[curCharIndex].route)
            {
                case CharManager.CharGetInfo.GetRoute.COMMON:
                    btChar.SetLabel(TextAnchor.MiddleCenter, myChars[curCharIndex].Price, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.BUY_POPUP_PRICE));
                    break;
                case CharManager.CharGetInfo.GetRoute.RARE:
                    btChar.SetLabel(TextAnchor.MiddleCenter, myChars[curCharIndex].Price, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.BUY_POPUP_PRICE));
                    break;
            }
        }

        /// <summary>
        /// Destroys the camera and the model and clears myChars; ShowCharacter must run again
        /// before anything reads myChars. The render texture is kept.
        /// </summary>
        protected void ReleaseScene()
        {
            Destroy(charCam.gameObject);
            charCam = null;
            Destroy(myChars[curCharIndex].go);
            myChars[curCharIndex].go = null;
            myChars = null;
        }

        protected enum SlideState
        {
            STAY,
            SLIDE_IN,
            SLIDE_OUT
        }
    }
}
