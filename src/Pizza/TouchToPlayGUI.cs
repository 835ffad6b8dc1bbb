/*
 * A full-screen overlay that dims the screen and blinks the touch-to-play text until the player
 * taps. SetShow opens it and SetCallBack registers what runs on close. UpdateGUI handles the blink
 * timing and the closing input, and DrawGUI draws the overlay while it is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Talmeria.Pizza
{
	/// <summary>
	/// Touch to play I.
	/// </summary>
	public class TouchToPlayGUI : Talmeria.Up.Singleton<TouchToPlayGUI>, UIChild
	{
		/// <summary>
		/// Blink half-period: the text stays visible for 0.5 s and hidden for 0.25 s, timed from
		/// curTime.
		/// </summary>
		protected float nextTime = 0.5f;
		protected bool bShowText = true;

		// i free
		protected Texture2D bg = null;

		// current status
		protected int curIdx = 0;
		protected float curTime = 0.0f;
		protected Rect rc;
		protected GUIStyle style = null;
		protected bool bShow = false;
		protected System.Action callback;

		void Start()
		{
			// Registers with UIRoot, passing 1000, and caches the button text style.
			Up.Singleton<UIRoot>.Instance.AddChild(this, 1000);
			this.style = Up.Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.ON_BUTTON_TEXT);
		}

		public void OnAttach()
		{
			this.bg = Up.Singleton<Up.Resource>.Instance.Load<Texture2D>("UI/bg_black");
		}

		public void OnDettach()
		{
		}

		public void SetShow(bool b)
		{
			bShow = b;
			bShowText = true;
			curTime = Time.time;
			nextTime = 0.5f;
		}

		public void SetCallBack(System.Action a)
		{
			// Delegates are combined, so each call adds one more; all of them run together on
			// close and are then cleared.
			callback += a;
		}

		public bool IsShow()
		{
			return bShow;
		}

		public void SetScale(float sc)
		{
		}

		public bool IsTouchToPlay()
		{
			return false;
		}

		public bool UpdateGUI(bool keyHold)
		{
			if(curTime + nextTime < Time.time)
			{
				curTime = Time.time;

				if(bShowText)
				{
					nextTime = 0.25f;
					this.bShowText = false;
				}
				else
				{
					nextTime = 0.5f;
					this.bShowText = true;
				}
			}

			// While shown, an Escape press or left-click release ends the overlay; callback must
			// have been set first or Invoke throws on null.
			if(bShow && (Input.GetKeyDown(KeyCode.Escape) ||
			   Input.GetMouseButtonUp (0)))
			{
				callback.Invoke();
				callback = null;
				SetShow(false);
				return true;
			}

			// Returns true while the overlay is shown, including on the frame it closes, and false
			// otherwise.
			return bShow;
		}

		public void DrawGUI()
		{
			if(this.bShow)
			{
				// Black at 0.7 alpha tints the background texture into a dimming layer.
				GUI.color = new Color(0f, 0f, 0f, 0.7f);
				GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), bg);

				if(this.bShowText)
				{
					// I shadow
					GUI.color = Color.black;
					// The text is drawn first in black, offset by UIRoot's Scale in x and y, and
					// then in white at the base position, which gives a drop shadow.
					GUI.Label(new Rect(Up.Singleton <UIRoot> .Instance.Scale, Screen.height * 1.0f * 0.5f + Up.Singleton <UIRoot> .Instance.Scale, Screen.width, Screen.height * 1.0f * 0.5f), Up.Singleton<StringTable>.Instance.GetValue(StringKey.TOUCH_TO_PLAY), Up.Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
					GUI.color = Color.white;
					GUI.Label(new Rect(0.0f, Screen.height * 1.0f * 0.5f, Screen.width, Screen.height * 1.0f * 0.5f), Up.Singleton<StringTable>.Instance.GetValue(StringKey.TOUCH_TO_PLAY), Up.Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.CHAR_NAME_TEXT));
				}
			}
		}
	}
}
