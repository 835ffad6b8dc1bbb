/*
 * Shows a dimmed full-screen backdrop with a centered, animated loading icon while any loading
 * token is outstanding. LOADING_BEGIN events add a token and LOADING_END events remove it.
 * OnAttach must load the sixteen icon frames before UpdateGUI runs, because UpdateGUI indexes that
 * array. UpdateGUI advances the frame and places it, and DrawGUI draws only while tokens remain.
 */
using UnityEngine;
using System.Collections.Generic;
using Talmeria.Up;
using Talmeria.Pizza;

namespace Talmeria.Pizza
{
	public class LoadingGUI : Singleton<LoadingGUI> , UIChild
	{
		/////////////////////////////////////////////////////////////////////////////////////////

		protected Texture2D[] txLoadingIcon;
		protected Texture2D bg;
		protected int curIdx;
		protected float curTime;
		protected Rect rc;

		/// <summary>
		/// Tokens in flight. Duplicates are allowed and Remove drops one occurrence, so each begin
		/// needs its own end.
		/// </summary>
		private List<object> curLoadingObject = new List<object>();
		/////////////////////////////////////////////////////////////////////////////////////////
		// life cycle

		// Use this for initialization
		void Start()
		{
			Singleton<UIRoot>.Instance.AddChild(this, 1000);
		}

		public void OnAttach()
		{
			txLoadingIcon = new Texture2D[16];
			rc = new Rect(0, 0, 0, 0);
			for (int i = 0; i < txLoadingIcon.Length; i++)
			{
				// The {0:00} format pads to two digits, so i=0 loads "UI/LoadingIcon_01" and i=15
				// loads "UI/LoadingIcon_16".
				txLoadingIcon[i] = Singleton<Resource>.Instance.Load<Texture2D>(string.Format("UI/LoadingIcon_{0:00}", (i+1)));
			}

			bg = Singleton<Resource>.Instance.Load<Texture2D>("UI/bg_black");

			Singleton<Event>.Instance.RegisterObserver(GameMain.EventList.LOADING_BEGIN, OnLoadingBegin, false);
			Singleton<Event>.Instance.RegisterObserver(GameMain.EventList.LOADING_END, OnLoadingEnd, false);

		}

		public void OnDettach()
		{
			// Skips observer removal when no Event instance exists.
			if (Singleton<Event>.CheckInstance())
			{
				Singleton<Event>.Instance.RemoveObserver(GameMain.EventList.LOADING_BEGIN, OnLoadingBegin);
				Singleton<Event>.Instance.RemoveObserver(GameMain.EventList.LOADING_END, OnLoadingEnd);
			}
		}

		protected bool bShow = true;
		public void SetShow(bool b)
		{
			bShow = b;
		}
		public bool IsShow()
		{
			return bShow;
		}
		/////////////////////////////////////////////////////////////////////////////////////////

		void OnLoadingBegin(params object[] pm)
		{
			// A null token is ignored, but an empty argument list would throw here.
			if (pm[0] != null)
			{
				curLoadingObject.Add(pm[0]);
				curIdx = 7;		// start with center
			}
		}

		void OnLoadingEnd(params object[] pm)
		{
			if (pm[0] != null)
			{
				curLoadingObject.Remove(pm[0]);
			
				if (!IsLoading())
				{
				}
			}
		}

		public void SetScale(float sc)
		{
		}
		/////////////////////////////////////////////////////////////////////////////////////////
		public void Clear()
		{
			curLoadingObject.Clear();
		}

		public bool IsLoading()
		{
			if (curLoadingObject.Count > 0)
				return true;
			return false;
		}
		/////////////////////////////////////////////////////////////////////////////////////////

		public bool UpdateGUI(bool keyHold)
		{
			// Steps at most one frame per call, once 0.1 seconds have passed, wrapping from 15
			// back to 0.
			if ((curTime + 0.1f) < Time.time)
			{
				curTime = Time.time;
				curIdx++;
				if (curIdx >= txLoadingIcon.Length)
					curIdx = 0;
			}

			float scale = Singleton<UIRoot>.Instance.Scale;
			// With a 1280-wide screen, a 64-wide icon and scale 2, x = 640 - 64 = 576 and width =
			// 128.
			rc.Set(Screen.width * .5f - txLoadingIcon[curIdx].width * .5f * scale, Screen.height * .5f - txLoadingIcon[curIdx].height * .5f * scale,
				txLoadingIcon[curIdx].width * scale, txLoadingIcon[curIdx].height * scale);

			return IsLoading();
		}

		public void DrawGUI()
		{
			if (IsLoading())
			{
				GUI.color = new Color(0f, 0f, 0f, 0.7f);
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bg);
				// Resets the tint so the icon draws in its own colours.
				GUI.color = Color.white;

				GUI.DrawTexture(rc, txLoadingIcon[curIdx]);

			}
		}


	}
}
