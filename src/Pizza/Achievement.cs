/*
 * Runs tiered achievement reporting to Google Play, one request at a time. Each SetAchievement
 * call updates the unlock count or the best single-delivery count, saves the game, and starts a
 * _SendAchivement coroutine. Only one such run proceeds at a time; a later run waits on
 * `processing`. For each tier that has been reached but not yet recorded, a run sends the ID and
 * idles until OnReportResult clears isWait. It sets the tier flag and saves on success.
 * ShowAchievBoardAfterSendAchivement runs one full pass and then opens the achievement board.
 */
using UnityEngine;

using Talmeria.Up;

namespace Talmeria.Pizza
{
    public class Achievement : Singleton<Achievement>
    {
        public enum ACHIEVEMENT
        {
            UNLOCK_CHARACTER, // 캐릭터 언락
            PIZZA_DELIVERY    // 배달
        }

        /// <summary>
        /// Grows by one per UNLOCK_CHARACTER call. _SendAchivement compares it against the 20, 5
        /// and 1 tiers.
        /// </summary>
        public int unlockCharCount; // 캐릭터 언락 갯수

        /// <summary>
        /// Incremented alongside unlockCharCount, but nothing in this class reads it.
        /// </summary>
        public int unlockCharCountIncrease; // 캐릭터 언락 갯수 증가분
        /// <summary>
        /// Holds the largest count ever passed in one PIZZA_DELIVERY call, not a running total.
        /// </summary>
        public int pizzaDeliveryOnce;       // 피자 배달(한번에) 갯수


        /// <summary>
        /// Each flag turns true only after that tier's report succeeds, and is then saved. A tier
        /// is therefore sent again on every run until one report succeeds.
        /// </summary>
        public bool successUnlockChar_1;      // 캐릭터 1개 언락 성공
        public bool successUnlockChar_5;      // 캐릭터 5개 언락 성공
        public bool successUnlockChar_20;     // 캐릭터 20개 언락 성공
        public bool successDelivery_25;       // 25개 배달 성공
        public bool successDelivery_50;       // 50개 배달 성공
        public bool successDelivery_150;      // 150개 배달 성공   
        public bool successDelivery_300;      // 300개 배달 성공  

        /// <summary>
        /// Single fields shared by every _SendAchivement run, so a run waits for the one before
        /// it to end.
        /// </summary>
        private bool isWait;    // 결과 리턴을 기다리고 있음?
        private bool isResult;  // 결과(리턴값)

        private string achievID = string.Empty; // 업적 ID
        /// <summary>
        /// True while a _SendAchivement run is active. It is cleared at every exit of the run, so
        /// the next queued run can start.
        /// </summary>
        public bool processing;

        /// <summary>
        /// 업적보드를 보여줍니다.
        /// </summary>
        public void ShowAchievBoardAfterSendAchivement()
        {
            StartCoroutine(_ShowAchievBoardAfterSendAchivement());
        }

        private System.Collections.IEnumerator _ShowAchievBoardAfterSendAchivement()
        {
            // Waiting on the nested coroutine means the board opens only after the pass ends,
            // including when the pass stops early on a failed report.
            yield return StartCoroutine(_SendAchivement());
            Debug.Log("yield return StartCoroutine (_SendAchivement());");
            Singleton<GooglePlayManager>.Instance.ShowAchievementBoard();
        }


        /// <summary>
        /// 업적을 새로고침 합니다.
        /// </summary>
        private System.Collections.IEnumerator _SendAchivement()
        {
            // Yielding 0 waits one frame. This loop queues the run behind any run already sending
            // reports.
            while (processing)
            {
                yield return 0;
            }
            processing = true;
            Debug.Log("_SendAchivement()");

            // Set when the 20 or 5 tier fails. It skips the lower unlock tiers for this run, but
            // the delivery tiers are still checked.
            bool unlockFailed = false;

            // 20개 언락
            if (unlockCharCount >= 20 && !successUnlockChar_20)
            {
                // isWait is raised before sending, so a result reported during
                // SendAchievementProgress itself is still seen: the wait loop then never spins.
                isWait = true;
                achievID = "YOUR_ACHIEVEMENT_ID_UNLOCK_CHARACTER_20";
                Singleton<GooglePlayManager>.Instance.SendAchievementProgress(achievID);
                while (isWait)
                {
                    yield return 0;
                }

                // 잠금 해제 실패
                if (!isResult)
                {
                    // For example, with 6 unlocks and the 5 tier failing, the 1 tier is skipped
                    // and the run goes on to the delivery tiers.
                    unlockFailed = true;
                }
                else
                {
                    successUnlockChar_20 = true;
                    // Saving right after each success keeps the flag on disk even if a later tier
                    // in this run fails.
                    Singleton<GameMain>.Instance.SaveToFile();
                }
            }


            // 5개 언락
            if (!unlockFailed && unlockCharCount >= 5 && !successUnlockChar_5)
            {
                isWait = true;
                achievID = "YOUR_ACHIEVEMENT_ID_UNLOCK_CHARACTER_5";
                Singleton<GooglePlayManager>.Instance.SendAchievementProgress(achievID);
                while (isWait)
                {
                    yield return 0;
                }

                // 잠금 해제 실패
                if (!isResult)
                {
                    unlockFailed = true;
                }
                else
                {
                    successUnlockChar_5 = true;
                    Singleton<GameMain>.Instance.SaveToFile();
                }
            }


            // 1개 언락
            if (!unlockFailed && unlockCharCount >= 1 && !successUnlockChar_1)
            {
                isWait = true;
                achievID = "YOUR_ACHIEVEMENT_ID_UNLOCK_CHARACTER_1";
                Singleton<GooglePlayManager>.Instance.SendAchievementProgress(achievID);
                while (isWait)
                {
                    yield return 0;
                }

                // 잠금 해제 실패
                if (!isResult)
                {
                    // A failure on the lowest unlock tier ends the whole run, so no delivery tier
                    // is sent this time.
                    processing = false;
                    yield break;
                }

                successUnlockChar_1 = true;
                Singleton<GameMain>.Instance.SaveToFile();
            }

            // 피자 배달(한번에) 300개			
            if (pizzaDeliveryOnce >= 300 && !successDelivery_300)
            {
                isWait = true;
                achievID = "YOUR_ACHIEVEMENT_ID_DELIVER_300";
                Singleton<GooglePlayManager>.Instance.SendAchievementProgress(achievID);
                while (isWait)
                {
                    yield return 0;
                }

                // 잠금 해제 실패
                if (!isResult)
                {
                    // Any failed delivery report ends the run, and the lower delivery tiers wait
                    // for a later run.
                    processing = false;
                    yield break;
                }

                successDelivery_300 = true;
                Singleton<GameMain>.Instance.SaveToFile();
            }


            // 피자 배달(한번에) 150개			
            if (pizzaDeliveryOnce >= 150 && !successDelivery_150)
            {
                isWait = true;
                achievID = "YOUR_ACHIEVEMENT_ID_DELIVER_150";
                Singleton<GooglePlayManager>.Instance.SendAchievementProgress(achievID);
                while (isWait)
                {
                    yield return 0;
                }

                // 잠금 해제 실패
                if (!isResult)
                {
                    processing = false;
                    yield break;
                }

                successDelivery_150 = true;
                Singleton<GameMain>.Instance.SaveToFile();
            }


            // 피자 배달(한번에) 50개			
            if (pizzaDeliveryOnce >= 50 && !successDelivery_50)
            {
                isWait = true;
                achievID = "YOUR_ACHIEVEMENT_ID_DELIVER_50";
                Singleton<GooglePlayManager>.Instance.SendAchievementProgress(achievID);
                while (isWait)
                {
                    yield return 0;
                }

                // 잠금 해제 실패
                if (!isResult)
                {
                    processing = false;
                    yield break;
                }

                successDelivery_50 = true;
                Singleton<GameMain>.Instance.SaveToFile();
            }


            // 피자 배달(한번에) 25개			
            if (pizzaDeliveryOnce >= 25 && !successDelivery_25)
            {
                isWait = true;
                achievID = "YOUR_ACHIEVEMENT_ID_DELIVER_25";
                Singleton<GooglePlayManager>.Instance.SendAchievementProgress(achievID);
                while (isWait)
                {
                    yield return 0;
                }

                // 잠금 해제 실패
                if (!isResult)
                {
                    processing = false;
                    yield break;
                }

                successDelivery_25 = true;
                Singleton<GameMain>.Instance.SaveToFile();
            }


            Debug.Log("_SendAchivement break;");

            // Releases the lock so a queued run can start.
            processing = false;
            yield break;
        }

        /// <summary>
        /// 결과 보고
        /// </summary>
        public void OnReportResult(bool success)
        {
            // The waiting run resumes on its next frame after this call and reads isResult there.
            // The order of these two assignments does not matter to it.
            isWait = false;
            isResult = success;
        }

        /// <summary>
        /// 업적을 더합니다.
        /// </summary>
        public void SetAchievement( ACHIEVEMENT a, int count = 1)
        {
            switch (a)
            {
                case ACHIEVEMENT.PIZZA_DELIVERY:
                    // A count of zero or less changes nothing and starts no run.
                    if (count > 0)
                    {
                        // For example, a stored 40 and a count of 30 keep 40, while a count of 60
                        // stores 60 and makes the 50 and 25 tiers eligible.
                        pizzaDeliveryOnce = Mathf.Max(pizzaDeliveryOnce, count);
                        Singleton<GameMain>.Instance.SaveToFile();
                        StartCoroutine(_SendAchivement());
                    }
                    break;
                case ACHIEVEMENT.UNLOCK_CHARACTER:
                    // Every call adds exactly one, whatever count is passed.
                    unlockCharCount++;
                    unlockCharCountIncrease++;
                    Singleton<GameMain>.Instance.SaveToFile();
                    StartCoroutine(_SendAchivement());
                    break;
            }
        }
    }
}
