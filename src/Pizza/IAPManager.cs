/*
 * Connects the character shop to Google Play billing through GoogleIAB, with all results arriving
 * through the four GoogleIABManager events subscribed in Start. GetPurchases, RestorePurchases and
 * VerifyPurchased each run an inventory query. The isVerifyPurchased flag they set tells the
 * shared success handler which work to do: revoke locally saved purchases the store no longer
 * lists, or grant every purchase the store returns. The first successful query also copies store
 * prices into the character list. RequestBuy starts a purchase, and the purchase events grant the
 * character or show the error. Every handler sends LOADING_END.
 */
using Talmeria.Up;
using Talmeria.Pizza;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talmeria.Pizza
{
	public class IAPManager : Singleton<IAPManager>
	{
		/// <summary>
		/// Billing response codes checked in purchaseFailedEvent.
		/// </summary>
		private const int	BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED	= 7;
		private const int	BILLING_RESPONSE_RESULT_USER_CANCELED		= -1005;

		private string		buyID;
		private bool		onRequest;
		private bool		isVerifyPurchased;

		private	bool		IsInitialized;

		/// <summary>
		/// isGetGoogle is set when Start issues its query, and callGetGoogle after the first
		/// successful query has filled in prices. Together they stop the startup query and the
		/// price fill from running twice.
		/// </summary>
		public	bool 		isGetGoogle;
		public	bool		callGetGoogle;

		private void Start()
		{
			string key	= "YOUR_GOOGLE_PLAY_LICENSE_KEY";

			GoogleIAB.init(key);

			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;

			if(!isGetGoogle && !callGetGoogle)
			{
				isGetGoogle = true;
				Debug.Log("=====> IAPManager.Instance.GetPurchases() <====");
				GetPurchases();
			}
		}

		public override void ReleaseInstance()
		{
			// unbind from the play store
			GoogleIAB.unbindService();
		}

		#region Google

		private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);

			if(!callGetGoogle)
			{
				// A price is copied when a store productId equals the character key in lower case,
				// for example key "CLOWN" and product "clown". The first match ends the search for
				// that character.
				List<CharManager.CharGetInfo> list	= Singleton<CharManager>.Instance.GetCharInfo();
				if(list != null && list.Count > 0)
				{
					if(skus != null && skus.Count > 0)
					{
						for(int i=0; i<list.Count; i++)
						{
							for(int j=0; j<skus.Count; j++)
							{
								if(list[i].charKey.ToLower() == skus[j].productId)
								{
									list[i].Price	= skus[j].price;
									break;
								}
							}
						}
					}
				}

				callGetGoogle = true;
			}

			// Verify branch: a saved purchase counts as missing when no returned productId equals
			// its lower-case form. If purchases is null, every saved entry is missing. Missing
			// ones are removed and cancelled, and the current character resets to the default.
			if(isVerifyPurchased)
			{
				bool	isWrong	= false;
				List<string> purchaseDiff	= new List<string>();

				for(int i=0; i<Singleton<FileCharacter>.Instance.listPurchased.Count; i++)
				{
					bool	isSame	= false;
					for(int j=0; purchases != null && j<purchases.Count; j++)
					{
						if(purchases[j].productId == Singleton<FileCharacter>.Instance.listPurchased[i].ToLower())
						{
							isSame	= true;
							break;
						}
					}

					if(!isSame)
					{
						isWrong	= true;

						purchaseDiff.Add(Singleton<FileCharacter>.Instance.listPurchased[i]);
					}
				}

				if(isWrong)
				{
					for(int i=0; i<purchaseDiff.Count; i++)
					{
						Singleton<FileCharacter>.Instance.RemovePurchased(purchaseDiff[i]);
						Singleton<CharManager>.Instance.OnPurchasedCancel(purchaseDiff[i].ToLower());
					}

					Singleton<CharManager>.Instance.CurChar	= Singleton<CharManager>.Instance.GetDefaultCharacter();
					Debug.Log("queryInventorySucceededEvent 1 : " + Singleton<CharManager>.Instance.CurChar);

					Singleton<MainGUI>.Instance.popupCharacter.UpdateMyChars();
					Singleton<MainGUI>.Instance.popupCharacter.CheckButtonState();
				}
			}else
			{
				// call from "restore purchase"

				for(int i=0; purchases != null && i<purchases.Count; i++)
				{
					Singleton<CharManager>.Instance.OnPurchased(purchases[i].productId);
					Singleton<CharManager>.Instance.CurChar	= GetProductIDToCharType(purchases[i].productId);
					Debug.Log("queryInventorySucceededEvent 2 : " + Singleton<CharManager>.Instance.CurChar);
				}

				if(Singleton<MainGUI>.Instance.popupCharacter != null)
				{
					Singleton<MainGUI>.Instance.popupCharacter.UpdateMyChars();
					Singleton<MainGUI>.Instance.popupCharacter.CheckButtonState();
				}
			}
		}

		private void queryInventoryFailedEvent(string error)
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);

			// A failed verify query shows nothing; any other failed query shows the error as a
			// toast.
			if(isVerifyPurchased)
			{
				
			}else
			{
				Singleton<NativeManager>.Instance.ShowNativeToast(error);
			}
		}

		private void purchaseSucceededEvent(GooglePurchase purchase)
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);
			Singleton<CharManager>.Instance.OnPurchased(purchase.productId);

			if(Singleton<MainGUI>.Instance.popupCharacter != null)
			{
				Singleton<MainGUI>.Instance.popupCharacter.UpdateMyChars();
				Singleton<MainGUI>.Instance.popupCharacter.CheckButtonState();
			}
		}

		private void purchaseFailedEvent(string error, int response)
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);

			// Already-owned shows a message tagged "Tag_Restore"; a user cancel shows nothing; any
			// other error shows its text with an empty tag.
			if(response == BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED)
			{
				Singleton<NativeManager>.Instance.ShowMsgPopup("Notice", StringTable.Get(StringKey.ALREADY_PURCHASED), "Tag_Restore" );
			}else if(response == BILLING_RESPONSE_RESULT_USER_CANCELED)
			{
				// not concern, user cancel.
			}else
			{
				Singleton<NativeManager>.Instance.ShowMsgPopup("Notice", error, string.Empty);
			}
		}
		#endregion

		/// <summary>
		/// Upper-cases the product ID and parses it as a CharType name, so "clown" gives CLOWN. The
		/// four package IDs are then mapped to fixed characters, so "package02" gives HIPHOPDOG.
		/// </summary>
		private CharManager.CharType GetProductIDToCharType(string productID)
		{
			productID	= productID.ToUpper();

			CharManager.CharType	type	= Util.ToEnum<CharManager.CharType>(productID);
			if(productID.Equals("PACKAGE01"))
			{
				type	= CharManager.CharType.CUTERACCOON;
			}
			else if(productID.Equals("PACKAGE02"))
			{
				type	= CharManager.CharType.HIPHOPDOG;
			}
			else if(productID.Equals("PACKAGE03"))
			{
				type	= CharManager.CharType.BEACHBABE;
			}
			else if(productID.Equals("PACKAGE04"))
			{
				type	= CharManager.CharType.CLOWN;
			}

			return type;
		}

		/// <summary>
		/// Only starts the purchase; the result arrives through purchaseSucceededEvent or
		/// purchaseFailedEvent, which end the loading state.
		/// </summary>
		public void RequestBuy(string productID)
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, this);

			GoogleIAB.purchaseProduct(productID);
		}

		public void RestorePurchases()
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, this);

			List<CharManager.CharGetInfo> list	= Singleton<CharManager>.Instance.GetCharInfo();
			
			List<string> products	= new List<string>();

			// Asks only for characters whose keep flag is false and whose route is COMMON, PAY,
			// RARE or PACKAGE, in lower case, so that they match store product IDs.
			for(int i=0; i<list.Count; i++)
			{
				if( !list[i].keep )
				{
					if( list[i].route == CharManager.CharGetInfo.GetRoute.COMMON ||
					    list[i].route == CharManager.CharGetInfo.GetRoute.PAY ||
					    list[i].route == CharManager.CharGetInfo.GetRoute.RARE ||
						list[i].route == CharManager.CharGetInfo.GetRoute.PACKAGE )
					{
						products.Add(list[i].charKey.ToLower());
					}
				}
			}

			isVerifyPurchased	= false;
			GoogleIAB.queryInventory(products.ToArray() );
		}

		/// <summary>
		/// Like RestorePurchases but with no route filter, and it raises no LOADING_BEGIN even
		/// though the handlers still send LOADING_END.
		/// </summary>
		public void GetPurchases()
		{
			List<CharManager.CharGetInfo> list	= Singleton<CharManager>.Instance.GetCharInfo();
			
			List<string> products	= new List<string>();

			for(int i=0; i<list.Count; i++)
			{
				if( !list[i].keep )
				{
					products.Add(list[i].charKey.ToLower());
				}
			}

			isVerifyPurchased	= false;
			GoogleIAB.queryInventory(products.ToArray() );
		}


		/// <summary>
		/// Queries exactly the locally saved purchases, in lower case, so the success handler can
		/// drop any the store does not return.
		/// </summary>
		public void VerifyPurchased()
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, this);

			List<string> list	= new List<string>();

			for(int i=0; i<Singleton<FileCharacter>.Instance.listPurchased.Count; i++)
			{
				list.Add(Singleton<FileCharacter>.Instance.listPurchased[i].ToLower());
			}

			isVerifyPurchased	= true;
			GoogleIAB.queryInventory(list.ToArray() );
		}
	}
}
