/*
 * Offers three characters to try by rendering 3D copies of them through an off-screen camera into
 * a render texture, then drawing that texture with a name and a button under each. ShowCharacter
 * stores the three indexes and calls SetShow(true), which builds the scene and starts a slide.
 * UpdateGUI moves slide from 0 to 1 on entry and from 1 to 2 on exit, moving the camera along x,
 * and at the end of the exit it releases the scene. Camera, models and myChars exist only between
 * MakeCharSelectScene and ReleaseScene; the render texture outlives them. Clicking a button saves
 * character data, reserves that character and starts play.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;

namespace Talmeria.Pizza
{
	public class ExpCharacterPopup : Up.UpBehaviour, UIChild {
		/// <summary>
		/// Slot i links btChar[i], rcCharName[i], rcCharName2[i] and expCharIdx[i].
		/// </summary>
		protected UIButton[] btChar = new UIButton[3];
		protected Texture2D bg;
		protected RenderTexture txRender;
		
		protected Rect rcBg;
		protected Rect[] rcCharName = new Rect[3];
		protected Rect[] rcCharName2 = new Rect[3];
		
		protected AudioClip clipItem;
		
		// int[3] 에 해당 캐릭터 인덱스를 보관하자
		protected int[] expCharIdx = new int[3];
		
		/// <summary>
		/// 0 means the camera is at its start, 1 settled over the characters, 2 slid past them.
		/// </summary>
		protected float slide;
		protected bool isFirstLandscape;
		protected bool isShow = true;
		
		protected SlideState slideState;
		
		protected int curCharIdx = -1;
		
		protected CharManager.CharType curCharType;
		
		protected List<CharManager.CharGetInfo> myChars;

        protected Camera charCam;

		protected PostEffect.EffectType oldEffectType;
		
		protected enum SlideState
		{
			STAY,
			SLIDE_IN,
			SLIDE_OUT,
		}
		
		public void OnAttach ()
		{
			clipItem = Up.Singleton<Up.Resource>.Instance.Load<AudioClip>("SFX/exp_char");
			bg = Up.Singleton<Up.Resource>.Instance.Load<Texture2D>("UI/bg_color");
			for (int i = 0; i < btChar.Length; i++) {
				btChar[i] = new UIButton();
				btChar[i].Create("UI/term_ch_01", "UI/term_ch_02");
				Up.Singleton<UIRoot>.Instance.AddChild(btChar[i], 101);
				btChar[i].SetShow(false);
			}
			// Starting hidden lets the first SetShow(true) pass its same-value check.
			isShow = false;

            Up.Singleton<Up.Event>.Instance.RegisterObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
            Up.Singleton<Up.Event>.Instance.RegisterObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
		} 
		public void OnDettach ()
		{
			Up.Singleton<Up.Event>.Instance.RemoveObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
            Up.Singleton<Up.Event>.Instance.RemoveObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
			// ReleaseScene reads charCam directly, so it runs only while a scene exists.
			if (charCam != null)
				ReleaseScene();
			if (txRender != null) {
				txRender.Release();
				txRender = null;
			}
		}
		protected void SetButtonPosition ()
		{
			// 캐릭터카메라위치 설정 - 먼저 설정해야함
			if (charCam != null) {
				// Portrait puts the camera farther back (z 410 against 240), where CreateCharacter
				// also spreads the models wider (-45..175 against 25..105).
				if (Up.Singleton<GameMain>.Instance.IsLandscape()) {
					charCam.transform.position = new Vector3(0f, 17f, 240f);
					rcBg = new Rect(0f, Screen.height * 0.25f, Screen.width, Screen.height * 0.45f);
				} else {
					charCam.transform.position = new Vector3(0f, 17f, 410f);
					rcBg = new Rect(0f, Screen.height * 0.3f, Screen.width, Screen.height * 0.35f);
				}
				// Invoke finds the method by its name string, so renaming SetCharNamePosition
				// would stop it from being called with no compile error.
				Invoke("SetCharNamePosition", 0.05f); // 뷰포트가 변경될때까지 기다려야 한다.
			}
		}
		protected void SetCharNamePosition ()
		{
			float sc = Up.Singleton<UIRoot>.Instance.Scale;
			// 캐릭터이름
			for (int i = 0; i < rcCharName.Length; i++) {
				float ratio = (float)Mathf.Min(Screen.width, Screen.height) / (float)Mathf.Max(Screen.width, Screen.height);
				
				CharManager.CharGetInfo chd = myChars[expCharIdx[i]];
				Vector3 pos = new Vector3(0f, 0.4f);
				
				// Slot 0 is rightmost and slot 2 leftmost because the camera faces the other way
				// (rotated 180°), which mirrors world x on screen.
				if (Up.Singleton<GameMain>.Instance.IsLandscape()) {
					if (i == 0)
						pos.x = 0.72f;
					else if (i == 1)
						pos.x = 0.5f;
					else if (i == 2)
						pos.x = 0.28f;
				} else {
					if (i == 0)
						pos.x = 0.88f;
					else if (i == 1)
						pos.x = 0.5f;
					else if (i == 2)
						pos.x = 0.12f;
				}
				
				pos.x = Screen.width * pos.x;
				pos.y = Screen.height * pos.y;
				
				pos.y = Screen.height - pos.y; // 텍스트 좌표변환
				
				// These y values replace the earlier one: 52% of the height in landscape, 50% in
				// portrait. x is mapped into the 5%–95% band where DrawGUI draws the texture. On a
				// 1000-wide landscape screen, slot 0 gives 720, then 50 + 648 = 698.
				if (Up.Singleton<GameMain>.Instance.IsLandscape()) {
					pos.x = Screen.width * 0.05f + (pos.x * 0.9f);
					pos.y = Screen.height * 0.52f;
				} else {
					pos.x = Screen.width * 0.05f+ (pos.x * 0.9f);
					pos.y = Screen.height * 0.50f;
				}
				// The name box is 120×40 scale units centred on pos.x, and the button is placed 40
				// units below pos.y, under the name.
				rcCharName[i] = new Rect(pos.x - (sc * 60f), pos.y + (sc * 5f), sc * 120f, sc * 40f);
				
				// 그림자 색상 오프셋
				rcCharName2[i] = new Rect(rcCharName[i].x + sc, rcCharName[i].y + sc, rcCharName[i].width, rcCharName[i].height);
				
				// 버튼
				btChar[i].SetScale(0.6f);
				btChar[i].SetPosition(pos.x - (btChar[i].Width*0.5f), pos.y + (sc*40f));
			}
		}
		public void SetShow (bool b)
		{
            // Repeating the current value does nothing, so the scene is not built twice.
            if (b == isShow) return;

			if (b) {
				isShow = b;
				
				SlideInCharacter();
				
				for (int i = 0; i < btChar.Length; i++) {
					btChar[i].FadeIn(0.35f);
				}
			}
			else
			{
				// A hide request is dropped while a slide is running, and isShow stays true.
				if(slideState == SlideState.STAY)
				{
					SlideOutCharacter();

					for (int i = 0; i < btChar.Length; i++) {
						btChar[i].FadeOut(0.25f);
					}
				}
			}
		}
		public void ShowCharacter (CharManager.CharType char1, CharManager.CharType char2, CharManager.CharType char3)
		{
			// Each returned index must be valid in the GetCharInfo list, because later code
			// indexes myChars with it.
			expCharIdx[0] = Up.Singleton<CharManager>.Instance.GetCharIndex(char1);
			expCharIdx[1] = Up.Singleton<CharManager>.Instance.GetCharIndex(char2);
			expCharIdx[2] = Up.Singleton<CharManager>.Instance.GetCharIndex(char3);
            SetShow(true);
			Up.Singleton<Up.Sound>.Instance.PlayOnce(clipItem, 1f);
		}
		public void SetScale (float sc)
		{
		}
		public bool IsShow ()
		{
			return isShow;
		}
		public void OnChangeScreenRatio ()
		{
            Debug.Log("OnChangeScreenRatio");
			// Hidden, there is no scene to rebuild; the next show builds one for the new orientation.
			if (charCam == null)
				return;
			// Tears down the camera, models and texture, then rebuilds them for the new
			// orientation; the slide state is left as it was.
			ReleaseScene();
            if (txRender != null)
            {
                txRender.Release();
                txRender = null;
            }
			MakeCharSelectScene();
		}
		
		protected void SlideInCharacter ()
		{
			MakeCharSelectScene();
			
			// Resetting to 0 restarts the camera at x 0 even if the last exit left slide at 2.
			slide = 0f;
			slideState = SlideState.SLIDE_IN;
		}
		protected void SlideOutCharacter ()
		{
			slideState = SlideState.SLIDE_OUT;
		}

		public bool UpdateGUI (bool keyHold)
		{
			
			switch (slideState) {
			case SlideState.SLIDE_IN:
				if (slide < 1f) {
					// At 8.8 per second each slide phase lasts about 0.11s. Name rects and buttons
					// are laid out again when the slide arrives.
					slide += (Time.deltaTime * 8.8f);
					if (slide > 1f) {
						slide = 1f;
						slideState = SlideState.STAY;
						SetCharNamePosition();
					}
				}
				break;
			case SlideState.SLIDE_OUT:
				slide += (Time.deltaTime * 8.8f);
				if (slide > 2f) { // 2등장, 2퇴장
					slide = 2f;
					slideState = SlideState.STAY;
					// ReleaseScene nulls charCam, so the early return skips the camera move below.
					ReleaseScene();
					isShow = false;
					return keyHold;
				}
				break;
			}
			
			Vector3 v = charCam.transform.position;
			// Camera x is 0 at the start, 65 when settled (over the middle model at x 65) and 130
			// at the end of the exit.
			v.x = slide * 65f;
			charCam.transform.position = v;
			
			if (keyHold == false && Input.GetMouseButtonDown(0)) {
			}
			
			return keyHold;
		}
		
		public void OnButtonClicked (params object[] param)
		{
			UIButton bt = (UIButton)param[0];
			
			for( int i = 0; i < btChar.Length; i++ ) {
				if( bt == btChar[i] ) {
					OnSelect( i );
					break;
				}
			}
		}
		
		public void OnSelect (int charIdx)
		{
			// Maps the slot to the myChars index, which needs myChars to be built.
			curCharIdx = expCharIdx[charIdx];
			Up.Singleton<FileCharacter>.Instance.expCharCount = 5;
			Up.Singleton<FileCharacter>.Instance.oldCharacter = Up.Singleton<CharManager>.Instance.CurChar.ToString();

            // Saving comes after both fields are set, so the save includes them.
            Up.Singleton<GameMain>.Instance.SaveToFile_Character();
            // 캐릭터 체인지
            Debug.Log("OnSelect : " + curCharIdx);
			Up.Singleton<GameMain>.Instance.ReserveChangeCharacter(myChars[curCharIdx].charType);
			
			Up.Singleton<GameMain>.Instance.mainGUI.OnPlayButton();
			Up.Singleton<GooglePlayManager>.Instance.QueueAchi("YOUR_ACHIEVEMENT_ID");
		}

		public void DrawGUI ()
		{
			if (!isShow)
				return;
			// The background is drawn at 85% alpha, then alpha goes back to 1 so the render
			// texture draws opaque.
			Color color = GUI.color;
			color.a = 0.85f; // 완전 투명은 문제가 있다
			GUI.color = color;
			GUI.DrawTexture(rcBg, bg);
			color.a = 1f;
			GUI.color = color;
			
			// render texture가 rotate 되어 그려지도록 한다
			if (Up.Singleton<GameMain>.Instance.IsLandscape()) {
				GUI.DrawTexture(new Rect(Screen.width * 0.05f, Screen.height * -0.01f, Screen.width * 0.9f, Screen.height * 0.9f), txRender);
			} else {
				GUI.DrawTexture(new Rect(Screen.width * 0.05f, Screen.height * 0f, Screen.width * 0.9f, Screen.height * 0.9f), txRender);
			}

			// 캐릭터 이름
            if(slideState == SlideState.STAY)
            {
                // Each name is drawn twice: first a black copy offset by one scale unit as a
                // shadow, then white on top. GUI.color ends white.
                for (int i = 0; i < rcCharName.Length; i++)
                {
                    GUI.color = Color.black;
                    GUI.Label(rcCharName2[i], myChars[expCharIdx[i]].charName, Up.Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.EXP_CHAR_NAME));
                    GUI.color = Color.white;
                    GUI.Label(rcCharName[i], myChars[expCharIdx[i]].charName, Up.Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.EXP_CHAR_NAME));
                }
			}
		}

		#region char select scene
		protected void MakeCharSelectScene ()
		{
            Debug.Log("MakeCharSelectScene");
			
			// Fetched again on every build; CreateCharacter stores the models in these entries' go
			// fields.
			myChars = Up.Singleton<CharManager>.Instance.GetCharInfo();
			
			CreateCamera();
			CreateCharacter();
			
			SetButtonPosition();
		}
		protected void CreateCamera ()
		{
			// Made once and reused; OnChangeScreenRatio and OnDettach free it so a new one can be made.
			if (txRender == null)
				txRender = new RenderTexture(1024, 1024, 16, RenderTextureFormat.ARGB32);
			
			GameObject go = new GameObject("CharCamera");
			charCam = go.AddComponent<Camera>();
			charCam.fieldOfView = 40f;
			// A 180° turn about y makes the camera look down -z toward the models at z 0.
			charCam.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			
			charCam.clearFlags = CameraClearFlags.SolidColor;
			charCam.backgroundColor = Up.Util.ToColor(255, 243, 171);
			charCam.nearClipPlane = 10;
			charCam.farClipPlane = 500;
			charCam.SetTargetBuffers(txRender.colorBuffer, txRender.depthBuffer);
			charCam.targetTexture = txRender; //target texture가 있어야 펌.
			// Renders only the GetCharacter layer, which CreateCharacter puts the models on, so
			// the rest of the game scene stays out.
			charCam.cullingMask = LayerMask.GetMask("GetCharacter");

			isFirstLandscape = Up.Singleton<GameMain>.Instance.IsLandscape();
        }
		protected void CreateCharacter ()
		{
			for (int i = 0; i < expCharIdx.Length; i++) {
				int idx = expCharIdx[i];
                
				// The index is shifted by 4 to get the type: index 6 loads CharType value 2.
				myChars[idx].go = Up.Singleton<CharManager>.Instance.Load((CharManager.CharType)(idx - 4), false); // index에 맞게 choice character idx를 고려한다.
				Up.Util.SetLayerChild(myChars[idx].go.transform, LayerMask.NameToLayer("GetCharacter"));
				
				CharBase chBase = myChars[idx].go.GetComponent<CharBase>();
				// 전에 붙어있던 char base,
				GameObject.Destroy(myChars[idx].go.GetComponent<AudioListener>());
				GameObject.Destroy(chBase);
				
				myChars[idx].go.transform.Rotate(Vector3.up, 180f);
				
				Up.RotateTransform rotTransform = myChars[idx].go.AddComponent<Up.RotateTransform>();
				// After the 180° turn to face the camera, each model spins slowly through
				// RotateTransform.
				rotTransform.speed = -0.3f;
				
				if (Up.Singleton<GameMain>.Instance.IsLandscape()) {
					if (i == 0)
						myChars[idx].go.transform.position = new Vector3(0f + 25f, 0f, 0f);
					else if (i == 1)
						myChars[idx].go.transform.position = new Vector3(0f + 65f, 0f, 0f);
					else
						myChars[idx].go.transform.position = new Vector3(0f + 105f, 0f, 0f);
	
					// Landscape halves the x and z scale; portrait scales them by 1.5 (v + v/2). y
					// is left unchanged.
					Vector3 v = myChars[idx].go.transform.localScale;
					v.x = v.x / 2f;
					v.z = v.z / 2f;
					myChars[idx].go.transform.localScale = v;
				} else {
					if (i == 0)
						myChars[idx].go.transform.position = new Vector3(0f - 45f, 0f, 0f);
					else if (i == 1)
						myChars[idx].go.transform.position = new Vector3(0f + 65f, 0f, 0f);
					else
						myChars[idx].go.transform.position = new Vector3(0f + 175f, 0f, 0f);
					
					Vector3 v = myChars[idx].go.transform.localScale;
					v.x = v.x + (v.x / 2f);
					v.z = v.z + (v.z / 2f);
					myChars[idx].go.transform.localScale = v;
				}
			}
		}
		protected void ReleaseScene ()
		{
			// cam, light
			Destroy(charCam.gameObject);
			charCam = null;
            
			// 캐릭터
			for (int i = 0; i < expCharIdx.Length; i++) {
				Destroy(myChars[expCharIdx[i]].go);
				myChars[expCharIdx[i]].go = null;
			}
            
			myChars = null;
		}
		#endregion
	}
}
