/*
 * Wraps an Android dialog-and-toast binding in a singleton so game code can show a long toast, an
 * exit confirmation or a one-button message. Awake attaches the binding to the surviving instance
 * and subscribes to its static button events. Presses then route by tag: positive quits or
 * restores purchases, while neutral and negative resume the pause manager.
 */
using System;
using System.Linq;
using Talmeria.Up;
using UnityEngine;
using SampleClassLibrary;

namespace Talmeria.Pizza
{
	public class NativeManager : Talmeria.Up.Singleton<NativeManager> {

		public AndroidDialogAndToastBinding AndroidDialog {
			get;
			private set;
		} 

		#region LifeCycle

		protected override void Awake ()
		{
			base.Awake ();

			// Duplicate instances stop here, so only one copy adds the component and subscribes to
			// the static events; without this, each press would run the callbacks once per
			// instance.
			if (this != instance_)
				return;

			AndroidDialog = this.gameObject.AddComponent<AndroidDialogAndToastBinding> ();
			AndroidDialogAndToastBinding.pressedPositiveEvent += Callback_Positive;
			AndroidDialogAndToastBinding.pressedNeutralEvent += Callback_Neutral;
			AndroidDialogAndToastBinding.pressedNegativeEvent += Callback_Negative;
		}

		void Start () {
		
		}
		#endregion
		
		#region API
		public void ShowNativeToast(string txt)
		{
			AndroidDialog.toastLong(txt);
		}

		public void ShowExitPopup()
		{
			Debug.Log("ShowExitPopup");
			AndroidDialog.dialogBoxWithTwoButtons(StringTable.Get(StringKey.EXIT),
			                                      StringTable.Get(StringKey.ARE_YOU_SURE),
			                                      StringTable.Get(StringKey.YES),
			                                      StringTable.Get(StringKey.NO),
			                                      string.Empty,
			                                      "Tag_Quit");
		}

		public void ShowMsgPopup(string title, string msg, string tag)
		{
			AndroidDialog.dialogBoxWithOneButton(title,
			                                     msg,
			                                     StringTable.Get(StringKey.OK),
			                                     string.Empty,
			                                     tag);
		}
		#endregion

		#region Callback
		private void Callback_Positive(string tag)
		{
			// Tags with no case here, such as one passed to ShowMsgPopup, do nothing on a positive
			// press.
			switch (tag) {
				case "Tag_Quit":
					Application.Quit();
					break;
				case "Tag_Restore":
					Talmeria.Up.Singleton<IAPManager>.Instance.RestorePurchases();
					break;
			}
		}
		private void Callback_Neutral(string tag)
		{
			Debug.Log("Callback_Neutral");
			Talmeria.Up.Singleton<PauseMgr>.Instance.Resume ();
		}
		private void Callback_Negative(string tag)
		{	
			Debug.Log("Callback_Negative");
			Talmeria.Up.Singleton<PauseMgr>.Instance.Resume ();
		}
		#endregion

		public bool IsCurvedSupported()
		{
			// This is a substring match, so a device name containing "E300" anywhere counts.
			if(SystemInfo.deviceName.Contains("E300")) {
				return false;
			}
			return true;
		}
	}
}
