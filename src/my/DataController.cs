/*
 * Holds the player's progress and settings in one persistent singleton, and each property setter
 * writes its change through ObscuredPrefs. LoadData fills the backing fields directly in Awake, so
 * loading triggers none of the setter side effects. EnemyCoin is not saved; its setter animates
 * the coin text and refreshes portraits, so GameController and PortraitController must exist
 * before it is assigned. Setting CurrentStageNumber also raises BestStageNumber, sends the
 * one-based stage to the leaderboard and unlocks stage achievements when a GPGS object exists.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using DG.Tweening;
namespace my
{
    public class DataController : MonoBehaviour
    {
        public static DataController instance;

        /// <summary>
        /// Kept only in memory; it starts at 0 each launch because LoadData does not read it.
        /// </summary>
        int enemyCoin;
        public int EnemyCoin
        {
            get
            {
                return enemyCoin;

            }
            set
            {
                enemyCoin = value;
                // Scrambles numerals into the new value over 0.2 seconds; the true argument is
                // DOText's rich-text flag.
                GameController.instance.coinText.DOText(enemyCoin.ToString(),0.2f, true, ScrambleMode.Numerals, null);
                PortraitController.instance.UpdatePortrait();
            }
        }

        int currentStageNumber;
		public int CurrentStageNumber
        {
            get
            {
                return currentStageNumber;

            }
            set
            {
                currentStageNumber = value;
                // The best only moves up: setting stage 3 over a best of 7 keeps 7, while 9 writes
                // 9.
                if (currentStageNumber > bestStageNumber)
                {
                    BestStageNumber = currentStageNumber;
                }
                ObscuredPrefs.SetInt("CurrentStageNumber",currentStageNumber);

                // The submitted score is currentStageNumber + 1, so index 0 submits 1, and nothing
                // is sent while GameController.save is true.
                if(!GameController.instance.save && GPGS.instance != null)
                {
                    GPGS.instance.UpdateLeaderBoard("leaderboard", currentStageNumber + 1);
                }

                // The achievements take the same null check as the leaderboard call.
                if(currentStageNumber + 1 == 11 && GPGS.instance != null)
                {
                    // Thresholds compare the one-based stage, so this fires when the index is set
                    // to 10, and again if 10 is set again; only one branch can match per
                    // assignment.
                    GPGS.instance.UpdateAchievement("achievment1");
                }
                else if(currentStageNumber + 1 == 31 && GPGS.instance != null)
                {
                    GPGS.instance.UpdateAchievement("achievment2");
                }
                else if(currentStageNumber + 1 == 51 && GPGS.instance != null)
                {
                    GPGS.instance.UpdateAchievement("achievment3");
                }
                else if(currentStageNumber + 1 == 112 && GPGS.instance != null)
                {
                    GPGS.instance.UpdateAchievement("achievment4");
                }
            }
        }

        int defeatEnemy;
        public int DefeatEnemy
        {
            get
            {
                return defeatEnemy;

            }
            set
            {
                defeatEnemy = value;
                ObscuredPrefs.SetInt("DefeatEnemy", defeatEnemy);
                // Exact equality means each unlock fires only when the count lands on 50, 100 or
                // 500, not when it steps past.
                if(defeatEnemy == 50 && GPGS.instance != null)
                {
                    GPGS.instance.UpdateAchievement("achievment8");
                }
                if (defeatEnemy == 100 && GPGS.instance != null)
                {
                    GPGS.instance.UpdateAchievement("achievment9");
                }
                if (defeatEnemy == 500 && GPGS.instance != null)
                {
                    GPGS.instance.UpdateAchievement("achievment10");
                }
            }
        }

        /// <summary>
        /// When true at quit, OnApplicationQuit deletes all PlayerPrefs.
        /// </summary>
        public bool reset;
        int bestStageNumber;
        public int BestStageNumber
        {
            get
            {
                return bestStageNumber;

            }
            set
            {
                bestStageNumber = value;
				ObscuredPrefs.SetInt("BestStageNumber",bestStageNumber);
            }
        }

        bool music;
        public bool Music
        {
            get
            {
                return music;

            }
            set
            {
                music = value;
                ObscuredPrefs.SetBool("Music", music);
            }
        }

        bool effect;
        public bool Effect
        {
            get
            {
                return effect;

            }
            set
            {
                effect = value;
                ObscuredPrefs.SetBool("Effect", effect);
            }
        }

        bool useNinja;
        public bool UseNinja
        {
            get
            {
                return useNinja;

            }
            set
            {
                useNinja = value;
                ObscuredPrefs.SetBool("UseNinja", useNinja);
            }
        }

        bool useGolem;
        public bool UseGolem
        {
            get
            {
                return useGolem;

            }
            set
            {
                useGolem = value;
                ObscuredPrefs.SetBool("UseGolem", useGolem);
            }
        }

        bool useBBBoy;
        public bool UseBBBoy
        {
            get
            {
                return useBBBoy;

            }
            set
            {
                useBBBoy = value;
                ObscuredPrefs.SetBool("UseBBBoy", useBBBoy);
            }
        }



        bool buyNoAds;
        public bool BuyNoAds
        {
            get
            {
                return buyNoAds;

            }
            set
            {
                buyNoAds = value;
                ObscuredPrefs.SetBool("BuyNoAds", buyNoAds);
            }
        }

        /// <summary>
        /// Not saved; ADController sets it back to 0 when moving on to Game.
        /// </summary>
        public int adButtonClick;
        public bool newCheck;
        public int rate;

        bool rateCheck;
        public bool RateCheck
        {
            get
            {
                return rateCheck;

            }
            set
            {
                rateCheck = value;
                ObscuredPrefs.SetBool("RateCheck", rateCheck);
            }
        }

        float  plusDamage;

        private void Awake()
        {
            // The first instance takes the slot and persists; a later copy destroys its
            // GameObject.
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(this);
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }

            // Runs for every copy, including one just marked for destruction, and fills only that
            // copy's fields.
            LoadData();
   

        }

        public float PlusDamage
        {
            get
            {
                // Integer division raises the bonus every 45 stages: stages 0 to 44 give 4, 45 to
                // 89 give 8, and 90 gives 12.
                return 4f * (instance.CurrentStageNumber / 45 + 1);

            }
        }

        void LoadData()
        {
            // First launch defaults: stage 0, music and effects on, the three unit flags off,
            // RateCheck and BuyNoAds false.
            currentStageNumber = ObscuredPrefs.GetInt("CurrentStageNumber", 0);
            bestStageNumber = ObscuredPrefs.GetInt("BestStageNumber", 0);
            defeatEnemy = ObscuredPrefs.GetInt("DefeatEnemy", 0);        
            music = ObscuredPrefs.GetBool("Music", true);
            effect = ObscuredPrefs.GetBool("Effect", true);
            useNinja = ObscuredPrefs.GetBool("UseNinja", false);
            useGolem = ObscuredPrefs.GetBool("UseGolem", false);
            useBBBoy = ObscuredPrefs.GetBool("UseBBBoy", false);
            rateCheck = ObscuredPrefs.GetBool("RateCheck", false);
            buyNoAds = ObscuredPrefs.GetBool("BuyNoAds", false);
        }

        private void OnApplicationQuit()
        {
            if (reset)
            {
                PlayerPrefs.DeleteAll();
            }
        }
    }
}
