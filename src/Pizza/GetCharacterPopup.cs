/*
 * Shows a full-screen reveal of a newly obtained character and unlocks it if the player did not
 * already have it. FadeIn records the character type, builds a camera that renders only the
 * "GetCharacter" layer into a render texture, and runs PlayRandomBox to spawn a background effect
 * and a rotating copy of the character on that layer. UpdateGUI moves the alpha each frame: it
 * rises to 1 while fading in, then a tap, Escape or the timer switches to fade-out, and at 0 the
 * popup hides and destroys what it spawned. DrawGUI paints the render texture at that alpha and
 * overlays the name and title with one-pixel black shadows. OnAttach registers the screen-ratio
 * observer that OnDettach removes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talmeria.Up;
using Talmeria.Pizza;

namespace Talmeria.Pizza
{
	public class GetCharacterPopup : UpBehaviour, UIChild
	{
		/// <summary>
		/// Each "2" rect is a copy of its partner shifted one pixel right and down, drawn first in
		/// black as a shadow.
		/// </summary>
		protected Rect	rcCharName;
		protected Rect	rcCharName2;
		protected Rect	rcTitle;
		protected Rect	rcTitle2;
		protected Rect	rcPopup;
		protected Texture2D	bg;
		protected RenderTexture renderTex;
		/// <summary>
		/// Opacity of the render texture, kept in 0..1 by UpdateGUI.
		/// </summary>
		protected float	alpha = 1f;
		protected float	opScale = 0.8f;
		protected bool	isShow = true;
		protected GameObject	randomBoxChar;
		protected GameObject	reqruitBack;
		protected AudioClip	clipItem;
		/// <summary>
		/// Index into myChars taken from CharManager.GetCharIndex; DrawGUI and PlayRandomBox read
		/// myChars at this index.
		/// </summary>
		protected int	curCharIdx = -1;
		/// <summary>
		/// Absolute Time.time deadline, not a duration; UpdateGUI starts the fade-out once
		/// Time.time passes it.
		/// </summary>
		protected float	showTime;
		protected bool	isFadeIn;
		protected CharManager.CharType	curCharType;
		/// <summary>
		/// Filled by MakeCharSelectScene and set to null by ReleaseScene.
		/// </summary>
		protected List<CharManager.CharGetInfo> myChars;
		protected UnityEngine.Camera charCam;
		protected PostEffect.EffectType	oldEffectType;
		protected bool	isShowCharName;
		protected bool	isPlayRandomBox;

		public void OnAttach()
		{
			clipItem = Singleton<Resource>.Instance.Load<AudioClip>("SFX/ch_gift");
			bg	= Singleton<Resource>.Instance.Load<Texture2D>("UI/bg_black");
			SetShow(false);
			Singleton<Event>.Instance.RegisterObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
		}

		public void OnDettach()
		{
			Singleton<Event>.Instance.RemoveObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
		}

		/// <summary>
		/// Lays out the popup and text rects from the current screen size and keeps the render
		/// texture and camera in step with the orientation. For 1920x1080, sz = 972, rcPopup starts
		/// at (474, 54), ratio = 0.5625, and x then moves left by 0.28125 * 972, to about 200.6.
		/// </summary>
		protected void SetButtonPosition()
		{
			int	width	= Mathf.Max(Screen.width, Screen.height);
			int	height	= Mathf.Min(Screen.width, Screen.height);

			int sz = (int)(height * 0.9f);
			rcPopup	= new Rect(Screen.width * 0.5f - sz * 0.5f, Screen.height * 0.5f - sz * 0.5f, sz, sz);

			width	= Mathf.Max(Screen.width, Screen.height);
			height	= Mathf.Min(Screen.width, Screen.height);

			float ratio =	(float)height /	(float)width;
			rcPopup.x -= (ratio * 0.5f) * rcPopup.width;

			rcCharName	= new Rect(0, Screen.height * 0.7f, Screen.width, Screen.height * 0.3f);
			rcCharName2.Set(rcCharName.x + 1, rcCharName.y + 1, rcCharName.width, rcCharName.height);

			rcTitle	= new Rect(0, Screen.height * 0f, Screen.width, Screen.height * 0.15f);
			rcTitle2.Set(rcTitle.x + 1, rcTitle.y + 1, rcTitle.width, rcTitle.height);

			// The render texture is created once and reused across shows: 1024x1024 when the
			// reported system memory is at least 2000 MB, otherwise 512x512.
			if(renderTex == null)
			{
				if( SystemInfo.systemMemorySize >= 2000 )
				{
					renderTex	= new RenderTexture(1024, 1024, 1, RenderTextureFormat.ARGB32);
				}
				else
				{
					renderTex	= new RenderTexture(512, 512, 1, RenderTextureFormat.ARGB32);
				}
			}

			// Only moves an existing camera; on the first show charCam is still null here, and
			// CreateCamera sets the same positions itself. Portrait puts the camera further back,
			// at z 180 rather than 120.
			if(charCam != null)
			{
				charCam.targetTexture	= renderTex;
				if(Singleton<GameMain>.Instance.IsLandscape())
				{
					charCam.transform.position	= new Vector3(0f, 17f, 120f);
				}
				else
				{
					charCam.transform.position	= new Vector3(0f, 17f, 180f);
				}
			}
		}

		public void SetShow(bool b)
		{
			isShow = b;
		}

		public void SetScale(float sc)
		{
		}

		public bool IsShow()
		{
			return isShow;
		}

		/// <summary>
		/// MakeCharSelectScene must run before PlayRandomBox because the coroutine reads
		/// myChars[curCharIdx]. PlayRandomBox has no yield that waits, so all of its work finishes
		/// inside StartCoroutine.
		/// </summary>
		public void FadeIn(CharManager.CharType t, float showTime)
		{
			curCharType = t;
			curCharIdx	= Singleton<CharManager>.Instance.GetCharIndex(t);

			isFadeIn	= true;
			alpha		= 0f;
			this.showTime	= Time.time + showTime;

			MakeCharSelectScene();
			StartCoroutine(PlayRandomBox());

			SetShow(true);
		}

		public void FadeOut()
		{
			// Ignored unless a fade-in is active. Alpha jumps to 1, so the fade-out always starts
			// from fully opaque, even if the fade-in had not finished.
			if(!isFadeIn)
			{
				return;
			}

			isFadeIn		= false;
			alpha			= 1f;
		}

		public void OnChangeScreenRatio()
		{
			SetButtonPosition();
		}

		/// <summary>
		/// Always returns true. Alpha changes by 2.3 per second, so a full fade takes about 0.43
		/// seconds. During fade-out the method returns early, so input and the timer are ignored.
		/// </summary>
		public bool UpdateGUI(bool keyHold)
		{
			if(isFadeIn)
			{
				if(alpha < 1f)
				{
					alpha			+= Time.deltaTime * 2.3f;
					if(alpha > 1f)
					{
						alpha		 = 1f;
					}
				}
			}
			else
			{
				alpha	-= Time.deltaTime * 2.3f;
				if(alpha < 0f)
				{
					alpha	= 0f;
					SetShow(false);

					ReleaseScene();
				}

				return true;
			}

			// When keyHold is true, only the tap and Escape dismissal is skipped; the timer still
			// closes the popup.
			if(!keyHold)
			{
				if(Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(0))
				{
					FadeOut();
				}
			}

			if(showTime < Time.time)
			{
				FadeOut();
			}

			return true;
		}

		public void DrawGUI()
		{
			if(!isShow)
			{
				return;
			}

			// The caller's GUI.color is saved here and restored at the end, so later GUI drawing
			// is not tinted.
			Color	t	= GUI.color;
			GUI.color	= new Color(1, 1, 1, alpha);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), renderTex);

			if(isShowCharName)
			{
				// Label colors are set without the alpha, so the text shows at full opacity while
				// the background fades.
				GUI.color	= Color.black;
				GUI.Label(rcCharName2, myChars[curCharIdx].charName, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
				GUI.color	= Color.white;
				GUI.Label(rcCharName, myChars[curCharIdx].charName, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));

				GUI.color	= Color.black;
				GUI.Label(rcTitle2, StringTable.Get(StringKey.GET_CHARACTERS), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
				GUI.color	= Color.white;
				GUI.Label(rcTitle, StringTable.Get(StringKey.GET_CHARACTERS), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
			}

			GUI.color	= t;
		}

		protected void MakeCharSelectScene()
		{
			myChars	= Singleton<CharManager>.Instance.GetCharInfo();
			isShowCharName	= true;

			SetButtonPosition();
			SetShow(true);

			CreateCamera();
		}

		/// <summary>
		/// The camera's culling mask limits it to the "GetCharacter" layer, so it sees only the
		/// objects PlayRandomBox moves onto that layer. It is turned 180 degrees about Y to face
		/// back toward the origin from positive Z. Its near and far planes are 10 and 500.
		/// </summary>
		protected void CreateCamera()
		{
			GameObject	go = new GameObject("CharCamera");
			charCam	= go.AddComponent<UnityEngine.Camera>();
			charCam.fieldOfView	= 40;
			if(Singleton<GameMain>.Instance.IsLandscape())
			{
				charCam.transform.position	= new Vector3(0f, 17f, 120f);
			}
			else
			{
				charCam.transform.position	= new Vector3(0f, 17f, 180f);
			}

			charCam.transform.eulerAngles	= new Vector3(0f, 180f, 0f);
			charCam.clearFlags				= CameraClearFlags.Color;
			charCam.backgroundColor			= Util.ToColor(255, 243, 171, 230);
			charCam.depth					= 1f;
			charCam.nearClipPlane			= 10f;
			charCam.farClipPlane			= 500f;
			charCam.targetTexture			= renderTex;

			charCam.cullingMask	= LayerMask.GetMask("GetCharacter");
		}

		/// <summary>
		/// Destroys the camera, the background effect and the character model. renderTex is kept
		/// for the next show.
		/// </summary>
		protected void ReleaseScene()
		{
			GameObject.Destroy(charCam.gameObject);
			charCam	= null;

			GameObject.Destroy(randomBoxChar);
			randomBoxChar	= null;

			GameObject.Destroy(reqruitBack);
			reqruitBack	= null;

			myChars	= null;
		}

		/// <summary>
		/// Sets the built-in "Diffuse" shader on every material of the object and its children.
		/// Reading Renderer.materials gives per-renderer material instances, so shared material
		/// assets are not changed.
		/// </summary>
		protected void SetShaderDefault(GameObject charObj)
		{
			Renderer[] renderers = charObj.GetComponentsInChildren<Renderer>();

			for(int i=0; i<renderers.Length; i++)
			{
				for(int j=0; j<renderers[i].materials.Length; j++)
				{
					renderers[i].materials[j].shader = Shader.Find("Diffuse");
				}
			}
		}

		IEnumerator PlayRandomBox()
		{
			isPlayRandomBox	= true;

			// Clears a model left from an earlier show before a new one is loaded.
			if( randomBoxChar )
			{
				GameObject.Destroy( randomBoxChar );
				randomBoxChar	= null;
			}

			Singleton<Sound>.Instance.PlayOnce(clipItem, 1f);

			reqruitBack	= Singleton<Resource>.Instance.LoadInstance<GameObject>("Effect/ReqruitGiftBack");
			// Every child of the effect is moved to the camera's layer; otherwise charCam would
			// not render it.
			Util.SetLayerChild(reqruitBack.transform, LayerMask.NameToLayer("GetCharacter"));

			randomBoxChar	= Singleton<CharManager>.Instance.Load(curCharType, false);
			Util.SetLayerChild(randomBoxChar.transform, LayerMask.NameToLayer("GetCharacter"));

			CharBase	cb	= randomBoxChar.GetComponent<CharBase>();
			// The model is stripped of its CharBase and AudioListener components and kept only for
			// display.
			GameObject.Destroy(randomBoxChar.GetComponent<AudioListener>());
			GameObject.Destroy(cb);

			randomBoxChar.transform.Rotate(Vector3.up, 180f);

			RotateTransform		rot	= randomBoxChar.AddComponent<RotateTransform>();
			rot.speed	= -0.3f;
			isShowCharName	= true;

			isPlayRandomBox	= false;

			// The unlock runs only for a character whose keep flag is false. It saves the
			// character, counts the UNLOCK_CHARACTER achievement, and moves likeUsStep from 0 to 1
			// with an options save only on the first such unlock.
			if( !myChars[curCharIdx].keep )
			{
				Singleton<FileCharacter>.Instance.AddCharacter(curCharType.ToString());
				Singleton<Achievement>.Instance.SetAchievement( Achievement.ACHIEVEMENT.UNLOCK_CHARACTER, 1 );

				if( Singleton<FileOption>.Instance.likeUsStep == 0 )
				{
					Singleton<FileOption>.Instance.likeUsStep = 1;
					Singleton<GameMain>.Instance.SaveToFile_Option();
				}
			}

			yield break;
		}
	}
}
