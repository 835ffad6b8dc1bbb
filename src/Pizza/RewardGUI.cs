/*
 * Runs the reward panel shown between runs: up to three stacked slots, each a full-width bar with
 * a shadowed label and a button that can swap with others in the same slot (continue or
 * how-to-play, gold reward or review, random box, free gift, its countdown or like prompt).
 * OnAttach creates hidden buttons on UIRoot and subscribes to click and screen-ratio events, and
 * OnDettach undoes both. ShowReward picks which options appear from a three-step rotation, random
 * rolls, saved FileOption progress and GameMain scores, then restarts a short slide-in. UpdateGUI
 * advances that slide and refreshes the earn and countdown text each frame, and DrawGUI paints the
 * bars and labels. Clicks start rewarded videos, grant gold, open external pages or resume play
 * through TouchToPlayGUI.
 */
using UnityEngine;
using Talmeria;
using Talmeria.Up;
using Event = Talmeria.Up.Event;

namespace Talmeria.Pizza
{
	public class RewardGUI: UIChild {

		/// <summary>
		/// Read and cleared by the next ShowReward; when set, that call offers the review button if
		/// no review has been written yet.
		/// </summary>
		public static bool isFreeGiftTaken = false;

		protected UIButton btContinue;
		protected UIButton btFreeContinue;
		protected UIButton btEarn;
		protected UIButton btGacha;
		protected UIButton btWriteReview;
		protected UIButton btTutorial;
		protected UIButton btTimeGift;
		protected UIButton btFacebook;

		/// <summary>
		/// Full-width background bars for the three slots, painted by DrawGUI behind the buttons.
		/// </summary>
		protected Rect rcContinue = new Rect();
		protected Rect rcEarn = new Rect();
		protected Rect rcGacha = new Rect();

		/// <summary>
		/// Label areas running from the left screen edge to the continue button's x, one per slot,
		/// at the height of that slot's button.
		/// </summary>
		protected Rect rcTxtContinue = new Rect();
		protected Rect rcTxtEarn = new Rect();
		protected Rect rcTxtGacha = new Rect();

		/// <summary>
		/// The same label areas shifted one pixel right and down, drawn first in black so the white
		/// label gets a shadow.
		/// </summary>
		protected Rect rcTxtContinue2 = new Rect();
		protected Rect rcTxtEarn2 = new Rect();
		protected Rect rcTxtGacha2 = new Rect();

		protected Rect rcIconEarn = new Rect();

		protected Texture2D bgContinue;
		protected Texture2D bgEarn;
		protected Texture2D bgGacha;
		protected Texture2D gold;

		protected GUIContent gcEarn = null;
		protected GUIContent gcTimeAlarm = null;

		protected string timeStr = string.Empty;

		protected AudioClip clipButton;
		protected AudioClip clipGetGold;

		/// <summary>
		/// Slide-in progress from 0 to 1; button x is slide * 0.25 W + 0.35 W, so with a width of
		/// 1000 the buttons move from 350 to 600.
		/// </summary>
		protected float slide = 0f;
		protected float startSlideTime;

		/// <summary>
		/// IsOverlapDone reports true once this drops to 0.001 or below.
		/// </summary>
		protected float alpha = 1.0f;
        protected float opScale = 0.8f;

		protected bool isShow = true;
		protected bool isFadeIn = false;

		protected bool isShowContinue = false;
		protected bool isShowEarn = false;
		protected bool isShowGacha = false;
		protected bool isShowReview = false;
		protected bool isShowTutorial = false;
		protected bool isShowTimeGift = false;

		protected bool isShowTimeAlarm = false;

		protected bool isShowLikeUs = false;

		/// <summary>
		/// Rotates 0, 1, 2 and back to 0, one step per ShowReward call, deciding what the third
		/// slot may hold.
		/// </summary>
		protected int gachaShowTurn = 0;

		public bool IsOverlapDone 
		{
			get 
			{
				if (alpha <= 0.001f)
				{
					return true;
				}
				return false;
			}
		}

		public void OnAttach()
		{
			clipButton = Singleton<Resource>.Instance.Load<AudioClip>("SFX/chick");
			clipGetGold = Singleton<Resource>.Instance.Load<AudioClip>("SFX/coin");

			btContinue = new UIButton ();
			btContinue.Create ("UI/continue_01", "UI/continue_02");
			// Buttons are added at layer -99 and start hidden; ShowReward turns on the ones to
			// offer.
			Singleton<UIRoot>.Instance.AddChild (btContinue, -99);
			btContinue.SetShow (false);

			btFreeContinue = new UIButton ();
			btFreeContinue.Create ("UI/free_ch_01", "UI/free_ch_02");
			Singleton<UIRoot>.Instance.AddChild (btFreeContinue, -99);
			btFreeContinue.SetShow (false);

			btEarn = new UIButton ();
			btEarn.Create ("UI/earn_01", "UI/earn_02");
			Singleton<UIRoot>.Instance.AddChild (btEarn, -99);
			btEarn.SetShow (false);

			btGacha = new UIButton ();
			btGacha.Create ("UI/random_ch_01", "UI/random_ch_02");
			Singleton<UIRoot>.Instance.AddChild (btGacha, -99);
			btGacha.SetShow (false);

			btFacebook = new UIButton ();
			btFacebook.Create ("UI/like_01", "UI/like_02");
			Singleton<UIRoot>.Instance.AddChild (btFacebook, -99);
			btFacebook.SetShow (false);

			btWriteReview = new UIButton ();
			btWriteReview.Create ("UI/rateus_01", "UI/rateus_02");
			Singleton<UIRoot>.Instance.AddChild (btWriteReview, -99);
			btWriteReview.SetShow (false);

			btTutorial = new UIButton ();
			btTutorial.Create ("UI/how_01", "UI/how_02");
			Singleton<UIRoot>.Instance.AddChild (btTutorial, -99);
			btTutorial.SetShow (false);

			btTimeGift = new UIButton ();
			btTimeGift.Create ("UI/freegift_01", "UI/freegift_02");
			Singleton<UIRoot>.Instance.AddChild (btTimeGift, -99);
			btTimeGift.SetShow (false);
	
			// Loaded before SetButtonPosition runs, because the earn icon rect is sized from this
			// texture.
			gold = Singleton<Resource>.Instance.Load<Texture2D>("UI/gold");
			bgContinue = Singleton<Resource>.Instance.Load<Texture2D>("UI/bar_01");
			bgEarn = Singleton<Resource>.Instance.Load<Texture2D>("UI/bar_02");
			bgGacha = Singleton<Resource>.Instance.Load<Texture2D>("UI/bar_03");

			SetButtonPosition();
			// Only hides the painted bars and labels; each button keeps its own visibility.
			SetShow(false);

			// Paired with the two RemoveObserver calls in OnDettach, so each attach needs a
			// matching detach.
			Singleton<Event>.Instance.RegisterObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked, false);
			Singleton<Event>.Instance.RegisterObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio, false);
		}

		public void OnDettach()
		{
			Singleton<UIRoot>.Instance.DeleteChild (btContinue);
			Singleton<UIRoot>.Instance.DeleteChild (btFreeContinue);
			Singleton<UIRoot>.Instance.DeleteChild (btEarn);
			Singleton<UIRoot>.Instance.DeleteChild (btGacha);
			Singleton<UIRoot>.Instance.DeleteChild (btWriteReview);
			Singleton<UIRoot>.Instance.DeleteChild (btTutorial);
			Singleton<UIRoot>.Instance.DeleteChild (btTimeGift);
			Singleton<UIRoot>.Instance.DeleteChild (btFacebook);

			Singleton<Event>.Instance.RemoveObserver(GameMain.EventList.BUTTON_CLICKED, OnButtonClicked);
			Singleton<Event>.Instance.RemoveObserver(GameMain.EventList.CHANGE_SCREEN_RATIO, OnChangeScreenRatio);
		}

		protected void SetButtonPosition()
		{
			// Chooses the layout from GameMain's orientation; also rerun on every screen-ratio
			// change and on each frame of the slide-in.
			if (Singleton<GameMain>.Instance.IsLandscape())
			{
				SetButtonPositionWide();
			}
			else
			{
				SetButtonPositionPortrait();
			}
		}

		protected void SetButtonPositionWide()
		{
			SetButtonScale(0.8f);
			// In landscape the three slots sit at 32%, 46% and 60% of screen height, each bar 15%
			// high.
			btContinue.SetPosition(slide * Screen.width * 0.25f + Screen.width * 0.35f, Screen.height * 0.32f);
			btFreeContinue.SetPosition(slide * Screen.width * 0.25f + Screen.width * 0.35f, Screen.height * 0.32f);
			btEarn.SetPosition(slide * Screen.width * 0.25f + Screen.width * 0.35f, Screen.height * 0.46f);
			btGacha.SetPosition(slide * Screen.width * 0.25f + Screen.width * 0.35f, Screen.height * 0.60f);
			// Buttons that swap into an occupied slot copy that slot's rect: review uses the earn
			// slot, tutorial and free continue the continue slot, free gift and like the box slot.
			btWriteReview.SetRect(btEarn.GetRect());
			btTutorial.SetRect(btContinue.GetRect());
			btFreeContinue.SetRect(btContinue.GetRect());
			btTimeGift.SetRect(btGacha.GetRect());
			btFacebook.SetRect(btGacha.GetRect());
		
			rcContinue.Set(0f, Screen.height * 0.30f, Screen.width, Screen.height * 0.15f);
			rcEarn.Set(0f, Screen.height * 0.44f, Screen.width, Screen.height * 0.15f);
			rcGacha.Set(0f, Screen.height * 0.58f, Screen.width, Screen.height * 0.15f);
			// Every label area takes its width from the continue button's x, so labels end where
			// the buttons begin.
			rcTxtContinue.Set(0f, btContinue.GetRect().y, btContinue.GetRect().x, btContinue.GetRect().height);
			rcTxtEarn.Set(0f, btEarn.GetRect().y, btContinue.GetRect().x, btContinue.GetRect().height);
			rcTxtGacha.Set(0f, btGacha.GetRect().y, btContinue.GetRect().x, btContinue.GetRect().height);
			rcTxtContinue2.Set(rcTxtContinue.x + 1f, rcTxtContinue.y + 1f, rcTxtContinue.width, rcTxtContinue.height);
			rcTxtEarn2.Set(rcTxtEarn.x + 1f, rcTxtEarn.y + 1f, rcTxtEarn.width, rcTxtEarn.height);
			rcTxtGacha2.Set(rcTxtGacha.x + 1f, rcTxtGacha.y + 1f, rcTxtGacha.width, rcTxtGacha.height);
			rcIconEarn.Set(btContinue.GetRect().x - btContinue.GetRect().width * 1.3f, btEarn.GetRect().y, gold.width * Singleton<UIRoot>.Instance.Scale * 0.4f, gold.height * Singleton<UIRoot>.Instance.Scale * 0.4f);
		}

		protected void SetButtonPositionPortrait()
		{
			SetButtonScale(0.8f);
			btContinue.SetPosition(slide * Screen.width * 0.25f + Screen.width * 0.35f, Screen.height * 0.48f);
			btEarn.SetPosition(slide * Screen.width * 0.25f + Screen.width * 0.35f, Screen.height * 0.565f);
			btGacha.SetPosition(slide * Screen.width * 0.25f + Screen.width * 0.35f, Screen.height * 0.65f);
			btWriteReview.SetRect(btEarn.GetRect());
			btTutorial.SetRect(btContinue.GetRect());
			btFreeContinue.SetRect(btContinue.GetRect());
			btTimeGift.SetRect(btGacha.GetRect());
			btFacebook.SetRect(btGacha.GetRect());
		
			// In portrait the slots are packed closer, at 47%, 55.5% and 64% of height, with bars
			// 9% high.
			rcContinue.Set(0f, Screen.height * 0.47f, Screen.width, Screen.height * 0.09f);
			rcEarn.Set(0f, Screen.height * 0.555f, Screen.width, Screen.height * 0.09f);
			rcGacha.Set(0f, Screen.height * 0.640f, Screen.width, Screen.height * 0.09f);
			rcTxtContinue.Set(0f, btContinue.GetRect().y, btContinue.GetRect().x, btContinue.GetRect().height);
			rcTxtEarn.Set(0f, btEarn.GetRect().y, btContinue.GetRect().x, btContinue.GetRect().height);
			rcTxtGacha.Set(0f, btGacha.GetRect().y, btContinue.GetRect().x, btContinue.GetRect().height);
			rcTxtContinue2.Set(rcTxtContinue.x + 1f, rcTxtContinue.y + 1f, rcTxtContinue.width, rcTxtContinue.height);
			rcTxtEarn2.Set(rcTxtEarn.x + 1f, rcTxtEarn.y + 1f, rcTxtEarn.width, rcTxtEarn.height);
			rcTxtGacha2.Set(rcTxtGacha.x + 1f, rcTxtGacha.y + 1f, rcTxtGacha.width, rcTxtGacha.height);
			rcIconEarn.Set(btContinue.GetRect().x - btContinue.GetRect().width * 0.9f, btEarn.GetRect().y, gold.width * Singleton<UIRoot>.Instance.Scale * 0.45f, gold.height * Singleton<UIRoot>.Instance.Scale * 0.45f);
		}

        protected void SetButtonScale(float opScale)
        {
            // Stored, then applied to all eight buttons; both layouts pass 0.8.
            this.opScale = opScale;
            btContinue.SetScale(opScale);
            btFreeContinue.SetScale(opScale);
			btEarn.SetScale(opScale);
			btGacha.SetScale(opScale);
			btWriteReview.SetScale(opScale);
			btTimeGift.SetScale(opScale);
			btTutorial.SetScale(opScale);
			btFacebook.SetScale(opScale);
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

		public void ShowReward(bool bContinue, bool bEarn, bool bGacha)
		{
			isShowTimeAlarm = false;
			isShowLikeUs = false;
			// Turn 0 shows the countdown only when no box is offered; turn 1 always swaps the box
			// for the countdown.
			if (gachaShowTurn == 0)
			{
				if (bGacha)
				{
					isShowTimeAlarm = false;
				}
				else
				{
					isShowTimeAlarm = true;
				}
			}
			else if (gachaShowTurn == 1)
			{
				bGacha = false;
				isShowGacha = false;
				isShowTimeAlarm = true;
			}
			else if (gachaShowTurn == 2)
			{
				// Turn 2 gives the slot to the like prompt while likeUsStep is 1; otherwise an
				// offered box keeps it or yields to the countdown on a coin flip.
				if (Singleton<FileOption>.Instance.likeUsStep == 1)
				{
					isShowLikeUs = true;
					bGacha = false;
					isShowTimeAlarm = false;
				}
				else if (bGacha)
				{
					// The integer overload excludes the upper bound, so this yields 0 or 1 with
					// even odds.
					if (Random.Range(0, 2) == 0)
					{
						isShowTimeAlarm = false;
					}
					else
					{
						isShowTimeAlarm = true;
						bGacha = false;
					}
				}
				else
				{
					isShowTimeAlarm = true;
				}
			}
			// The turn advances before any later override, so the rotation moves even when a free
			// gift or beginner mode replaces the result.
			gachaShowTurn++;
			if (gachaShowTurn >= 3)
			{
				gachaShowTurn = 0;
			}



			SetShow(true);

			// Below a top score of 30 the continue slot shows how-to-play instead of continue.
			if (Singleton<GameMain>.Instance.TopScore < 30)
			{
				isShowTutorial = true;
				bContinue = false;
			}
			else
			{
				isShowTutorial = false;
			}

			isShowContinue 	= bContinue;
			isShowEarn 		= bEarn;
			isShowGacha 	= bGacha;

			// A ready free gift claims the third slot over the box, countdown and like prompt.
			if (CanRecvFreeGift())
			{
				isShowTimeGift = true;
				isShowGacha = false;
				isShowTimeAlarm = false;
				isShowLikeUs = false;
			}
			else
			{
				// When no gift is ready, the like prompt is added with a 60% chance, but only to a
				// third slot that neither the box nor the countdown holds.
				if (Random.value > 0.4f && !isShowGacha && !isShowTimeAlarm)
				{
					isShowLikeUs = true;
				}
			}

			// While beginnerProgress is 1 the panel offers the free continue button instead of the
			// paid one, and hides tutorial, earn, box, free gift and like buttons.
			if (Singleton<FileOption>.Instance.beginnerProgress == 1)
			{
				isShowTutorial = false;
				isShowEarn = false;
				isShowGacha = false;
				isShowTimeGift = false;
				isShowLikeUs = false;
				isShowContinue = true;
				btFreeContinue.SetShow(isShowContinue);
				btContinue.SetShow(false);
			}
			else
			{
				btContinue.SetShow(isShowContinue);
				btFreeContinue.SetShow(false);
			}

			btEarn.SetShow(isShowEarn);
			btGacha.SetShow(isShowGacha);
			btTutorial.SetShow(isShowTutorial);
			btTimeGift.SetShow(isShowTimeGift);
			btFacebook.SetShow(isShowLikeUs);

			// Achi
			if (Singleton<GameMain>.Instance.TopScore >= 50)
			{
				// Thresholds are checked separately, so a top score of 160 queues the first three
				// achievements on every call.
				Singleton<GooglePlayManager>.Instance.QueueAchi(GPGSIds.achievement_fatty_piggy);
			}

			if (Singleton<GameMain>.Instance.TopScore >= 100)
			{
				Singleton<GooglePlayManager>.Instance.QueueAchi(GPGSIds.achievement_happy_pig);
			}

			if (Singleton<GameMain>.Instance.TopScore >= 150)
			{
				Singleton<GooglePlayManager>.Instance.QueueAchi(GPGSIds.achievement_oink_or_oink);
			}

			if (Singleton<GameMain>.Instance.TopScore >= 200)
			{
				Singleton<GooglePlayManager>.Instance.QueueAchi(GPGSIds.achievement_king_of_oink);
			}

			if (Singleton<GameMain>.Instance.punched)
			{
				// The flag is cleared after queueing, so one punch queues this achievement once.
				Singleton<GooglePlayManager>.Instance.QueueAchi(GPGSIds.achievement_punch_pig);
				Singleton<GameMain>.Instance.punched = false;
			}

			if (Singleton<GameMain>.Instance.gangGened)
			{
				Singleton<GooglePlayManager>.Instance.QueueAchi(GPGSIds.achievement_gangnam_pig);
				Singleton<GameMain>.Instance.gangGened = false;
			}


			// setting review button
			if (!bEarn && !Singleton<FileOption>.Instance.isWriteReview && Singleton<GameMain>.Instance.Score > 50 && Singleton<GameMain>.Instance.Score >= Singleton<GameMain>.Instance.TopScore )
			{
				// Review shares the earn slot, so it only appears when earn is not offered, no
				// review exists yet and this run scored over 50 while matching or beating the top
				// score.
				btWriteReview.SetShow(true);
				isShowReview = true;
			}
			else
			{
				btWriteReview.SetShow(false);
				isShowReview = false;
			}

			if (isFreeGiftTaken)
			{
				if (!Singleton<FileOption>.Instance.isWriteReview)
				{
					isShowReview = true;
					btWriteReview.SetShow(true);
				}
				// Consumed here, so the gift flag forces the review prompt on one panel only.
				isFreeGiftTaken = false;
			}

			// Restarts the slide-in that UpdateGUI runs from startSlideTime.
			slide = 0f;
			startSlideTime = Time.time;
		}

		public void HideReward()
		{
			SetShow(false);

			// Clears every flag and mirrors each to its button, so the panel and all eight buttons
			// vanish together.
			isShowContinue 	= false;
			isShowEarn 		= false;
			isShowGacha 	= false;
			isShowTutorial 	= false;
			isShowReview 	= false;
			isShowTimeGift 	= false;
			isShowTimeAlarm = false;
			isShowLikeUs = false;

			btContinue.SetShow(isShowContinue);
			btFreeContinue.SetShow(isShowContinue);
			btEarn.SetShow(isShowEarn);
			btGacha.SetShow(isShowGacha);
			btWriteReview.SetShow(isShowReview);
			btTutorial.SetShow(isShowTutorial);
			btTimeGift.SetShow(isShowTimeGift);
			btFacebook.SetShow(isShowLikeUs);
		}

		public void OnButtonClicked(object[] param)
		{
			// Every BUTTON_CLICKED event arrives here; param[0] must be a UIButton, and only this
			// panel's buttons match the branches below.
			UIButton button = (UIButton)param[0];

			Singleton<Sound>.Instance.PlayOnce(clipButton, 1.0f);

			if (button == btContinue)
			{
				// The clicked button is remembered so OnVungleEnd knows which reward to give once
				// the video finishes; with no video available nothing further happens.
				vungleEventButton = btContinue;
				if (ChartBoostManager.Instance.HasRewardedVideo())
				{
					ChartBoostManager.Instance.ShowRewardedVideo(OnVungleEnd);
				}
			}
			else if (button == btFreeContinue)
			{
				vungleEventButton = btFreeContinue;
				// The free continue skips the video and runs the same completion path directly.
				OnVungleEnd();
			}
			else if (button == btEarn)
			{
				vungleEventButton = btEarn;
				if (ChartBoostManager.Instance.HasRewardedVideo())
				{
					ChartBoostManager.Instance.ShowRewardedVideo(OnVungleEnd);
				}
			}
			else if (button == btGacha)
			{
				HideReward();
				// The panel hides first, then hands over to the random box popup in its normal
				// mode.
				Singleton<GameMain>.Instance.mainGUI.ShowRandomBoxPopup(RandomBoxGUI.RandomBoxMode.NORMAL);
			}
			else if (button == btWriteReview)
			{
				// Marked and saved before leaving the app, so the review prompt is not offered
				// again.
				Singleton<FileOption>.Instance.isWriteReview = true;
				Singleton<GameMain>.Instance.SaveToFile();
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
			}
			else if (button == btTutorial)
			{
				Singleton<GameMain>.Instance.ShowTutorial();
			}
			else if (button == btTimeGift)
			{
				Singleton<Sound>.Instance.PlayOnce(clipGetGold, 1.0f);
				// The integer overload gives 30 to 99 gold inclusive.
				Singleton<GameMain>.Instance.Gold += Random.Range(30, 100);
				// Stamping the current time restarts the wait that CanRecvFreeGift and the
				// countdown measure.
				Singleton<FileOption>.Instance.lastFreeGiftTime = System.DateTime.Now.Ticks;
				Singleton<GameMain>.Instance.SaveToFile();
				btTimeGift.SetShow(false);
				isShowTimeGift = false;
			}
			else if (button == btFacebook)
			{
				Application.OpenURL("https://www.facebook.com/examplegamepage");
				// Moving likeUsStep past 1 stops turn 2 of the rotation from forcing the like
				// prompt.
				Singleton<FileOption>.Instance.likeUsStep = 2;
				Singleton<GameMain>.Instance.SaveToFile_Option();
				btFacebook.SetShow(false);
				isShowLikeUs = false;
			}
		}

		/// <summary>
		/// Set by OnButtonClicked before a rewarded video starts and read when it ends.
		/// </summary>
		UIButton vungleEventButton;

		private void OnVungleEnd()
		{
			if (vungleEventButton == btEarn)
			{
				// If neither continue nor box remains, the panel closes; otherwise ShowReward
				// reruns without earn, which also advances the rotation and rerolls the random
				// choices.
				if (!isShowContinue && !isShowGacha)
				{
					HideReward();
				}
				else
				{
					ShowReward(isShowContinue, false, isShowGacha);
				}
				
				Singleton<Sound>.Instance.PlayOnce(clipGetGold, 1.0f);
				// Earn pays a fixed 20 gold, saves, and records the earn time on GameMain's
				// real-time clock.
				Singleton<GameMain>.Instance.Gold += 20;	
				Singleton<GameMain>.Instance.SaveToFile();
				Singleton<GameMain>.Instance.LastEarnTime = Time.realtimeSinceStartup;
			}
			else if (vungleEventButton == btContinue || vungleEventButton == btFreeContinue)
			{
				// The first continue taken during beginner progress 1 moves it to 2, which ends
				// the free-continue mode in ShowReward.
				if (Singleton<FileOption>.Instance.beginnerProgress == 1)
				{
					Singleton<FileOption>.Instance.beginnerProgress = 2;
					Singleton<GameMain>.Instance.SaveToFile();
				}

				HideReward();
				Singleton<GameMain>.Instance.mainGUI.HideTopButtons();
				// Play does not resume here; TouchToPlayGUI waits for a touch and then calls
				// OnTouchToPlay.
				Singleton<TouchToPlayGUI>.Instance.SetShow(true);
				Singleton<TouchToPlayGUI>.Instance.SetCallBack(OnTouchToPlay);
			}
			// Every path except the free continue counts as a watched ad, including an earn or
			// continue completion.
			if (vungleEventButton != btFreeContinue)
				Singleton<AnalyticsManager>.Instance.SendAdWatched();
		}

		public void OnTouchToPlay()
		{
			// Resumes the paused game, restarts the main GUI, continues the run and stamps the
			// continue time.
			Singleton<PauseMgr>.Instance.Resume();
			Singleton<GameMain>.Instance.mainGUI.OnGameStart();
			Singleton<GameMain>.Instance.DoContinueGame();
			Singleton<GameMain>.Instance.LastContinueTime = Time.realtimeSinceStartup;
		}

		public void OnChangeScreenRatio()
		{
			SetButtonPosition();
		}

		/// <summary>
		/// DateTime ticks are 100 ns, so 1,200,000,000 ticks are 120 seconds and the product is
		/// 10,800 seconds, three hours between free gifts.
		/// </summary>
		protected const long FREE_GIFT_TIME = 1200000000L * 90;

		public bool UpdateGUI(bool keyHold)
		{
			if (slide < 1.0f)
			{
				// Lerp clamps its factor, so slide reaches exactly 1 once 0.1 s have passed; this
				// block then stops running, which makes the pops below fire once per ShowReward.
				slide = Mathf.Lerp(0f, 1f, (Time.time - startSlideTime) / 0.1f);
				SetButtonPosition();
				if (slide >= 1.0f)
				{
					if (isShowContinue)
						btContinue.PoppingOnce (1.05f);
					if (isShowEarn)
						btEarn.PoppingOnce (1.05f);
					if (isShowGacha)
						btGacha.PoppingOnce (1.05f);
					if (isShowTimeGift)
						btTimeGift.PoppingOnce (1.05f);	
					if (isShowLikeUs)
						btFacebook.PoppingOnce (1.05f);
				}
			}

			if (isShowEarn)
			{
				// The content is built once with the gold icon, then only its text is refreshed
				// from the string table each frame.
				if (gcEarn == null)
				{
					gcEarn = new GUIContent(Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_EARN), gold);
				}
				else
				{
					gcEarn.text = Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_EARN);
				}
			}
		

			if (isShowTimeAlarm)
			{
				long now = System.DateTime.Now.Ticks;
				long nextGiftTime = Singleton<FileOption>.Instance.lastFreeGiftTime + FREE_GIFT_TIME;
				// Remaining seconds, clamped at zero once the gift is due.
				long timeUntilGift = (nextGiftTime - now) / 10000000L;

				if (timeUntilGift < 0)
					timeUntilGift = 0;

				// For example 5000 s shows "1h 23m", 125 s shows "2m 5s" and 42 s shows "42s".
				if (timeUntilGift >= 60 * 60)
				{
					timeStr = string.Format("{0}h {1}m", timeUntilGift / 3600, (timeUntilGift % 3600) / 60);
				}
				else if (timeUntilGift >= 60)
				{
					timeStr = string.Format("{0}m {1}s", timeUntilGift / 60, (timeUntilGift % 60));
				}
				else
				{
					timeStr = string.Format("{0}s", timeUntilGift);
				}


				// DrawGUI paints this content, so UpdateGUI must have run at least once while the
				// countdown is on before it is drawn.
				if (gcTimeAlarm == null)
				{
					gcTimeAlarm = new GUIContent(Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_TIME_ALARM) + timeStr);
				}
				else
				{
					gcTimeAlarm.text = Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_TIME_ALARM) + timeStr;
				}

			}

			// Returns false on every call.
			return false;
		}

		public bool CanRecvFreeGift()
		{
			long now = System.DateTime.Now.Ticks;
			long nextGiftTime = Singleton<FileOption>.Instance.lastFreeGiftTime + FREE_GIFT_TIME;
			// Integer division truncates toward zero, so with 0.5 s left this is 0 and the gift
			// already counts as ready.
			long timeUntilGift = (nextGiftTime - now) / 10000000L;

			if (timeUntilGift < 1)
			{
				return true;
			}

			return false;
		}

		public void DrawGUI()
		{
			// Hidden panels paint nothing, though buttons may still be visible on their own.
			if (isShow == false)
				return;

			if (isShowContinue)
			{
				GUI.DrawTexture(rcContinue, bgContinue);

				// Each slot draws the same text twice, black on the shifted rect, then white,
				// leaving GUI.color white for later drawing.
				GUI.color = Color.black;
				GUI.Label(rcTxtContinue2, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_CONTINUE), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
				GUI.color = Color.white;
				GUI.Label(rcTxtContinue, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_CONTINUE), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
			}

			// Earn waits for UpdateGUI to build gcEarn, so it is skipped on frames before the
			// first update.
			if (isShowEarn && gcEarn != null)
			{
				GUI.DrawTexture(rcEarn, bgEarn);

				GUI.color = Color.black;
				GUI.Label(rcTxtEarn2, gcEarn, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
				GUI.color = Color.white;
				GUI.Label(rcTxtEarn, gcEarn, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
			}

			if (isShowGacha)
			{
				GUI.DrawTexture(rcGacha, bgGacha);

				GUI.color = Color.black;
				GUI.Label(rcTxtGacha2, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_GACHA), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
				GUI.color = Color.white;
				GUI.Label(rcTxtGacha, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_GACHA), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
					
			}

			if (isShowReview)
			{
				GUI.DrawTexture(rcEarn, bgEarn);

				GUI.color = Color.black;
				GUI.Label(rcTxtEarn2, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_MARK), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
				GUI.color = Color.white;
				GUI.Label(rcTxtEarn, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_MARK), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
			}

			if (isShowTutorial)
			{
				GUI.DrawTexture(rcContinue, bgContinue);
				GUI.color = Color.black;
				GUI.Label(rcTxtContinue2, Singleton<StringTable>.Instance.GetValue(StringKey.HOW_TO_PLAY), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
				GUI.color = Color.white;
				GUI.Label(rcTxtContinue, Singleton<StringTable>.Instance.GetValue(StringKey.HOW_TO_PLAY), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
			}

			if (isShowTimeGift)
			{
				GUI.DrawTexture(rcGacha, bgGacha);

				GUI.color = Color.black;
				GUI.Label(rcTxtGacha2, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_TIME_GIFT), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
				GUI.color = Color.white;
				GUI.Label(rcTxtGacha, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_TIME_GIFT), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
			}

			if (isShowTimeAlarm)
			{
				GUI.DrawTexture(rcGacha, bgGacha);

				GUI.color = Color.black;
				// The countdown is laid over the whole bar rather than the label area, with the
				// same one-pixel black shadow.
				GUI.Label(new Rect(rcGacha.x + 1f, rcGacha.y + 1f, rcGacha.width, rcGacha.height), gcTimeAlarm, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
				GUI.color = Color.white;
				GUI.Label(rcGacha, gcTimeAlarm, Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));


			}

			if (isShowLikeUs)
			{
				GUI.DrawTexture(rcGacha, bgGacha);

				GUI.color = Color.black;
				GUI.Label(rcTxtGacha2, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_LIKE_US), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));
				GUI.color = Color.white;
				GUI.Label(rcTxtGacha, Singleton<StringTable>.Instance.GetValue(StringKey.REWARD_LIKE_US), Singleton<FontManager>.Instance.GetStyle(FontManager.Styles.REWARD));

			}
		}




	}
}
