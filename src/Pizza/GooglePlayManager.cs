/*
 * Handles Google Play Games sign-in, score reporting and achievement reporting through GPGSHelper,
 * one request at a time. isLoading is raised with a LOADING_BEGIN event while a request runs and
 * cleared with LOADING_END. Each public call reports directly when the user is signed in.
 * Otherwise it stores its arguments and the pending action in afterLogin and signs in, and
 * Callback_Login replays that action on success. Start activates the helper and signs in
 * automatically unless the saved option turns that off. It also starts PeekAchi, which sends
 * queued achievement IDs one by one and saves each successful one as complete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talmeria.Up;
using Talmeria.Pizza;

namespace Talmeria.Pizza
{
	public class GooglePlayManager : Singleton<GooglePlayManager>
	{
		/// <summary>
		/// Action replayed by Callback_Login after a successful sign-in. NONE marks the automatic
		/// sign-in from Start.
		/// </summary>
		enum	AFTER_LOGIN
		{
			RANKING,
			ACHIEVEMENT,
			ACHIEVEMENT_INCREASE,
			ACHIEVEMENT_BOARD,
			NONE,
		}

		/// <summary>
		/// Leaderboard that every score report goes to.
		/// </summary>
		private const	string	boardId	= "YOUR_LEADERBOARD_ID";

		/// <summary>
		/// achievementID, achievementStep and sendScore hold the arguments of the pending call so
		/// Callback_Login can replay it.
		/// </summary>
		private string		achievementID;
		private int			achievementStep;
		private long		sendScore;
		/// <summary>
		/// Result of the last achievement callback; PeekAchi reads it after waiting for isLoading
		/// to clear.
		/// </summary>
		private bool		achievementReported;
		private Queue<string> ahiQ = new Queue<string>();
		private AFTER_LOGIN	afterLogin;
		
		private bool		wating;

		/// <summary>
		/// True from the start of a request until its callback. While it is set, the public calls
		/// return without doing anything.
		/// </summary>
		public bool isLoading
		{
			get;
			private set;
		}

		private void Start()
		{
			isLoading = false;

			Debug.Log("=====> GooglePlayManager Start");

			StartCoroutine(PeekAchi());

			GPGSHelper.Activate();

			if(!Singleton<FileOption>.Instance.isNotAutoGoogleLogin
				&& !UnityEngine.Social.localUser.authenticated)
			{
				afterLogin	= AFTER_LOGIN.NONE;
				Authenticate();
			}
		}

		private void Authenticate()
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, this);
			isLoading	= true;

			GPGSHelper.Authenticate( new GPGSHelper.Callback(Callback_Login) );
		}

		/// <summary>
		/// On success, LOADING_END fires before the replay, and the replayed report then raises its
		/// own LOADING_BEGIN. When afterLogin is NONE, nothing is replayed.
		/// </summary>
		private void Callback_Login(bool success)
		{
			if(success)
			{
				Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);
				isLoading	= false;	
				
				switch(afterLogin)
				{
				case AFTER_LOGIN.RANKING:
					ReportScore( sendScore, boardId );
					break;
				case AFTER_LOGIN.ACHIEVEMENT:
					ReportAchievementProgress(achievementID);
					break;
				case AFTER_LOGIN.ACHIEVEMENT_INCREASE:
					ReportAchievementIncrease(achievementID, achievementStep);
					break;
				case AFTER_LOGIN.ACHIEVEMENT_BOARD:
					ShowAchievement();
					break;
				}
			}else
			{
				isLoading	= false;

				// If the automatic sign-in fails, the option to skip it is saved, so later
				// launches do not sign in automatically. A failed sign-in for an achievement tells
				// the Achievement singleton the report failed.
				if(afterLogin == AFTER_LOGIN.NONE)
				{
					Singleton<FileOption>.Instance.isNotAutoGoogleLogin	= true;
					Singleton<GameMain>.Instance.SaveToFile_Option();
				}else if(afterLogin == AFTER_LOGIN.ACHIEVEMENT)
				{
					Singleton<Achievement>.Instance.OnReportResult(false);
				}

				Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);
			}
		}

		private void ReportScore(long score, string board)
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, this);
			isLoading	= true;

			GPGSHelper.ReportScore( score, board, new GPGSHelper.Callback(Callback_ReportScore) );
		}

		private void ShowLeaderboardUI()
		{
			GPGSHelper.ShowLeaderboardUI();
		}

		/// <summary>
		/// The leaderboard UI opens whether or not the score was accepted.
		/// </summary>
		private void Callback_ReportScore(bool success)
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);
			isLoading	= false;

			ShowLeaderboardUI();
		}

		private void ReportAchievementProgress(string achievementID)
		{
			isLoading	= true;
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, this);
			// Reports progress 100, which completes the achievement.
			GPGSHelper.ReportProgress(achievementID, new GPGSHelper.Callback(Callback_Achievement), 100);
		}

		/// <summary>
		/// Shared by full-progress and increment reports.
		/// </summary>
		private void Callback_Achievement(bool success)
		{
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_END, this);
			isLoading	= false;
			achievementReported	= success;

			Singleton<Achievement>.Instance.OnReportResult(success);
		}

		private void ReportAchievementIncrease(string achievementID, int step)
		{
			isLoading	= true;
			Singleton<Event>.Instance.NotifyObservers(GameMain.EventList.LOADING_BEGIN, this);
			GPGSHelper.IncrementAchievement(achievementID, step, new GPGSHelper.Callback(Callback_Achievement));
		}

		private void ShowAchievement()
		{
			GPGSHelper.ShowAchievementsUI();
		}

		/// <summary>
		/// A score sent while another request runs is dropped, not queued.
		/// </summary>
		public void SendScore(long score)
		{
			if(isLoading)
			{
				return;
			}

			sendScore	= score;
			if(UnityEngine.Social.localUser.authenticated)
			{
				ReportScore( sendScore, boardId );
			}else
			{
				afterLogin	= AFTER_LOGIN.RANKING;
				Authenticate();
			}	
		}
		public void QueueAchi(string achiID)
		{
			ahiQ.Enqueue(achiID);
		}
		/// <summary>
		/// Polls every 0.2 seconds for queued IDs and waits while the Achievement singleton is
		/// processing. IDs already saved as complete are dropped without a report.
		/// </summary>
		private IEnumerator PeekAchi()
		{
			while(true)
			{
				while(ahiQ.Count == 0)
				{
					yield return new WaitForSeconds(0.2f);
				}

				while(Singleton<Achievement>.Instance.processing)
				{
					yield return new WaitForSeconds(0.2f);
				}

				string achievID = ahiQ.Dequeue();
				if(Singleton<FileOption>.Instance.IsContainsCompleteAchievement(achievID))
				{
					continue;
				}

				Debug.Log("SendAchievementProgress : "+achievID);

				// Waits for any other request to finish, so achievementID and achievementReported
				// are not overwritten mid-report.
				while(isLoading)
				{
					yield return new WaitForSeconds(0.1f);
				}

				// Sent only while signed in, and saved as complete only once the report has
				// succeeded, so one not sent goes again when it is next queued.
				achievementReported	= false;
				if(UnityEngine.Social.localUser.authenticated)
				{
					achievementID	= achievID;
					ReportAchievementProgress(achievementID);
					while(isLoading)
					{
						yield return new WaitForSeconds(0.1f);
					}
				}

				if(achievementReported)
				{
					Singleton<FileOption>.Instance.AddCompleteAchievement(achievID);
					Singleton<GameMain>.Instance.SaveToFile();
				}
			}
		}

		public void SendAchievementProgress(string achievID)
		{
			// Unlike the other entry points, a busy manager reports failure to Achievement at
			// once, so that caller is not left waiting for a result.
			if(isLoading)
			{
				Singleton<Achievement>.Instance.OnReportResult(false);
				return;
			}

			achievementID	= achievID;
			if(UnityEngine.Social.localUser.authenticated)
			{
				ReportAchievementProgress(achievementID);
			}else
			{
				afterLogin	= AFTER_LOGIN.ACHIEVEMENT;
				Authenticate();
			}	
		}

		public void SendAchievementIncrease(string achievementID, int step)
		{
			if(isLoading)
			{
				return;
			}

			this.achievementID	= achievementID;
			achievementStep		= step;
			if(UnityEngine.Social.localUser.authenticated)
			{
				ReportAchievementIncrease(achievementID, step);
			}else
			{
				afterLogin	= AFTER_LOGIN.ACHIEVEMENT_INCREASE;
				Authenticate();
			}
		}

		public void ShowAchievementBoard()
		{
			if(isLoading)
			{
				return;
			}

			if(UnityEngine.Social.localUser.authenticated)
			{
				ShowAchievement();
			}else
			{
				afterLogin	= AFTER_LOGIN.ACHIEVEMENT_BOARD;
				Authenticate();
			}
		}
	}
}
