/*
 * Daily quests stored in PlayerPrefs. Each QuestItem reads two int keys, questID and questID +
 * "_collect", to show its collect button. Collect adds revard to "Coins" and marks the quest
 * collected. QuestController keeps the time of the last reset in "LastQuestsDate" and checks it
 * every frame. Once a whole day has passed, it revokes every quest and shows a countdown label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestItem : MonoBehaviour
{
    [SerializeField]
    public int revard;

    [SerializeField]
    private Button collectButton;

    [SerializeField]
    private string questID = string.Empty;

    private void Awake()
    {
        collectButton.onClick.AddListener(Collect);

        UpdateUI();
    }

    public void UpdateUI()
    {
        // A missing key reads as 0, so the button is hidden until something sets questID to 1.
        if (PlayerPrefs.GetInt(questID) == 1)
        {
            collectButton.gameObject.SetActive(true);
        }
        else
        {
            collectButton.gameObject.SetActive(false);
        }

        // Once collected, the button stays visible but cannot be pressed, which is what blocks a
        // second Collect.
        if (PlayerPrefs.GetInt(questID + "_collect") == 1)
        {
            collectButton.gameObject.SetActive(true);
            collectButton.interactable = false;
        }
        else
        {
            collectButton.interactable = true;
        }
    }

    public void Collect()
    {
        int val = PlayerPrefs.GetInt("Coins");
        PlayerPrefs.SetInt("Coins", val + revard);

        PlayerPrefs.SetInt(questID + "_collect", 1);

        UpdateUI();
    }

    public void Revoke()
    {
        PlayerPrefs.SetInt(questID, 0);
        PlayerPrefs.SetInt(questID + "_collect", 0);

        UpdateUI();
    }
}

public class QuestController : MonoBehaviour
{
    [SerializeField]
    private List<QuestItem> questsItems = new List<QuestItem>();

    [SerializeField]
    private Text nextQuestLabel;

    void Awake()
    {
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("LastQuestsDate")))
        {
            PlayerPrefs.SetString("LastQuestsDate", DateTime.Now.ToString());
        }


        UpdateUI();
    }

    public void UpdateUI()
    {
        questsItems.ForEach(item => item.UpdateUI());

    }

    private void Update()
    {
        DateTime date = DateTime.Now;
        // The date is written and parsed with the current culture's format, so both steps depend
        // on the same culture settings.
        DateTime lastDate = DateTime.Parse(PlayerPrefs.GetString("LastQuestsDate"));

        TimeSpan difference = date - lastDate;

        // Days counts whole days only. At 23 h 59 m nothing resets, and the next reset clock
        // starts from the moment of this check.
        if (difference.Days >= 1)
        {
            PlayerPrefs.SetString("LastQuestsDate", date.ToString());

            for (int i = 0; i < questsItems.Count; i++)
            {
                questsItems[i].Revoke();
            }
        }

        // Each part is counted down on its own and not zero-padded. With 5 h 10 m 50 s elapsed,
        // the label reads "Next after 18:49:9".
        nextQuestLabel.text = "Next after " + (23 - difference.Hours)+ ":" + (59 - difference.Minutes) + ":" + (59 - difference.Seconds);
    }

}
