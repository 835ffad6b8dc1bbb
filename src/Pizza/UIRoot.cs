/*
 * Holds the UI children sorted by order, updating them top to bottom in Update and drawing them
 * bottom to top in OnGUI. A child that returns true from UpdateGUI passes keyHold on to the
 * children below it and sets the game touch block for the frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class UIRoot : Singleton<UIRoot> {
		
		public UIChild CurBlockChild {
			get;
			set;
		}

		/// <summary>
		/// Screen scale is the shorter screen side over 540, e.g. 1080 gives 2.0; it is cached
		/// until ReScale clears it.
		/// </summary>
		public float Scale {
			get {
				if (adjustScale < 0)
					adjustScale = Mathf.Min(Screen.width, Screen.height) / 540.0f;

				return adjustScale;
			}
		}

		public float ReverseScale {
			get {
				if (revScale < 0)
					revScale = 540.0f / Mathf.Min(Screen.width, Screen.height);
				
				return revScale;
			}
		}

		public float ReScale() {
			adjustScale = -1;
			revScale = -1;

			return Scale;
		}
#region private 
		protected bool	isGameTouchBlock = false;

		protected class UIChildListInfo {
			public UIChild child = null;
			public int order = 0;
			
			public UIChildListInfo(UIChild c, int o) {
				child = c;
				order = o;
			}
		}
		protected List<UIChildListInfo> childs = new List<UIChildListInfo>();
		
		protected float		adjustScale = -1.0f;
		protected float		revScale = -1.0f;
#endregion

		public bool IsGameTouchBlock
		{
			get{ return isGameTouchBlock; }
			set{
                // Outside writes can only set the block; Update assigns the field directly each
                // frame.
                if( value) isGameTouchBlock = value;
			}
		}

		public void AddChild(UIChild child, int order = 0) {
			int len = childs.Count;
			int idx = 0;
			if (len < 1) idx = 0;
			else idx = -1;

			// Inserts before the first child with a larger order, so equal orders keep the order
			// they were added in: orders 0 and 5 plus a new 3 give 0, 3, 5.
			for(int i = 0; i < len; ++i) {
				if (childs[i].order > order) {
					idx = i;
					break;
				}//if (childs[i].
			}//for(int i = 0;
			
			if (idx < 0) {
				childs.Add(new UIChildListInfo(child, order));
			}
			else {
				childs.Insert(idx, new UIChildListInfo(child, order));
			}

			child.OnAttach();
		}

		public void DeleteChild(UIChild child) {
			for(int i = 0; i < childs.Count; ++i) {
				if (childs[i].child == child) {
					childs.RemoveAt(i);
					child.OnDettach();
					break;
				}
			}//for(int i = 0;
		}

		// Update is called once per frame
		void Update () {
			bool keyHold = false;

			// Going from the end means children drawn on top get first claim on the touch.
			for(int i = childs.Count - 1; i >= 0; --i) {
				if (childs[i].child.IsShow()
				   && childs[i].child.UpdateGUI(keyHold)) {
					keyHold = true;
				}
			}//for(int i = 0;

			isGameTouchBlock = keyHold;
		}

		void OnGUI() {
			for(int i = 0; i < childs.Count; ++i) {
				childs[i].child.DrawGUI();
			}//for(int i = 0;
		}

	}
}
