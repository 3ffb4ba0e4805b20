/*
 * Keeps the game's money and UI links on one scene object, reached through a cached lookup. Start
 * asks CloudHelper to load its data when a CloudHelper exists. ShowInfo shows a message and
 * schedules its hiding. ShowContinue and Resurrect open and close the continue button around the
 * player's death.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace eslrqLhtkPv4284Nm5090X2391
{
    /// <summary>
    /// The game's money, its info line, the continue screen and the balance sheet settings. It
    /// starts loading the balance sheet.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        static GameManager instance;
        /// <summary>
        /// Found with FindObjectOfType on first use and cached; Unity's null check finds a new
        /// object once the cached one is destroyed.
        /// </summary>
        public static GameManager Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<GameManager>();
                return instance;
            }
        }

        /// <summary>
        /// Null means there is no balance sheet.
        /// </summary>
        public static string balanceSheetId;

        public int money;
        public int standartReward;
        public int paidVersionStartMoney;
        public Transform mapMarksContainer;
        public Text infoText;
        public CheckContinueButton continueButton;

        Coroutine infoCoroutine;

        void Start()
        {
            if (CloudHelper.Instance != null)
                CloudHelper.Instance.LoadData();
        }

        public void AddMoney(int amount)
        {
            money += amount;
        }

        public void ShowInfo(string text, float seconds = 2)
        {
            infoText.text = text;
            infoText.gameObject.SetActive(true);
            // Stopping the pending hide keeps it from cutting a newer message short: two 2-second
            // messages at 0 s and 1.5 s stay visible until 3.5 s.
            if (infoCoroutine != null)
                StopCoroutine(infoCoroutine);
            infoCoroutine = StartCoroutine(HideInfo(seconds));
        }

        IEnumerator HideInfo(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            infoText.gameObject.SetActive(false);
        }

        public void ShowContinue()
        {
            if (continueButton != null)
                continueButton.gameObject.SetActive(true);
        }

        public void Resurrect()
        {
            Health health = Player.Instance.GetAbility<Health>();
            // Raising health above 0 makes Health's setter remove its deactivators, so the
            // player's other abilities come back.
            health.Value = health.maxValue;
            if (continueButton != null)
                continueButton.gameObject.SetActive(false);
        }
    }
}
