/*
 * Tracks a stored count of openable cases and a last-case timestamp in PlayerPrefs, and grants one
 * case once the count is zero and three hours have passed. Awake stores a timestamp if none
 * exists. Update then runs every frame: it re-reads the count, refreshes the case buttons and
 * writes a countdown into both timer labels. OpenCase stores a new timestamp and starts the
 * roulette, while CloseCase fades the roulette out and the cases panel back in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaseController : MonoBehaviour
{
    public int availableCases;

    [SerializeField] private FadeGroup rouletePanel;
    [SerializeField] private FadeGroup casesPanel;
    [SerializeField] private GameObject nextBonusTimerInRoulete;
    [SerializeField] private GameObject nextBonusTimerInMenu;
    [SerializeField] private Text nextBonusLabel;
    [SerializeField] private Text nextBonusLabel2;
    [SerializeField] private List<GameObject> cases = new List<GameObject>();

    /// <summary>
    /// Set in Awake, so it refers to the most recently awoken instance.
    /// </summary>
    public static CaseController instance;

    private void Awake()
    {
        instance = this;

        this.availableCases = PlayerPrefs.GetInt("Cases");

        // Update parses this value every frame, so it must hold a date before the first frame.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("LastCaseDate")))
        {
            PlayerPrefs.SetString("LastCaseDate", DateTime.Now.ToString());
        }

        UpdateUI();
    }

    private void Update()
    {
        var currentTime = DateTime.Now;
        var lastCaseDate = DateTime.Parse(PlayerPrefs.GetString("LastCaseDate"));

        availableCases = PlayerPrefs.GetInt("Cases");
        UpdateUI();

        if (availableCases < 1)
        {
            var time = currentTime - lastCaseDate;

            if (time.TotalHours >= 3)
            {
                PlayerPrefs.SetString("LastCaseDate", currentTime.ToString());

                availableCases++;

                // Caps the grant so this path never raises the count above one.
                if (availableCases > 1)
                {
                    availableCases = 1;
                }

                PlayerPrefs.SetInt("Cases", availableCases);

                UpdateUI();
            }

            this.nextBonusTimerInRoulete.SetActive(true);
            this.nextBonusTimerInMenu.SetActive(true);

            // Counts down from 2:59:59 using the elapsed components, e.g. 1h20m5s elapsed shows
            // "1:39:54", without zero-padding.
            this.nextBonusLabel.text = (2 - time.Hours) + ":" + (59 - time.Minutes) + ":" + (59 - time.Seconds);
            this.nextBonusLabel2.text = (2 - time.Hours) + ":" + (59 - time.Minutes) + ":" + (59 - time.Seconds);
        }
        else
        {
            this.nextBonusLabel.text = "00:00:00";
            this.nextBonusLabel2.text = "00:00:00";
        }
    }

    public void UpdateUI()
    {
        availableCases = PlayerPrefs.GetInt("Cases");

        for (int i = 0; i < cases.Count; i++)
        {
            var caseBtn = cases[i].GetComponent<Button>();

            // Buttons whose index is below the count are enabled and white, e.g. a count of 1 with
            // three buttons enables only the first. Each button's first child must carry an Image.
            if (i < availableCases)
            {
                caseBtn.interactable = true;

                var box = caseBtn.transform.GetChild(0).GetComponent<Image>();
                box.color = Color.white;
            }
            else
            {
                caseBtn.interactable = false;

                var box = caseBtn.transform.GetChild(0).GetComponent<Image>();
                box.color = Color.gray;
            }
        }
    }
    public void OpenCase()
    {
        // Cancels any running open or close sequence before starting this one.
        this.StopAllCoroutines();
        this.StartCoroutine(IOpenCase());
    }
    IEnumerator IOpenCase()
    {
        DateTime time = DateTime.Now;

        // Storing a new timestamp here restarts the three-hour wait that Update measures.
        PlayerPrefs.SetString("LastCaseDate", time.ToString());

        rouletePanel.GetComponent<RouleteController>().UpdateItems();
        rouletePanel.GetComponent<RouleteController>().StartRoulete();

        yield return null;
    }

    public void CloseCase()
    {
        this.StopAllCoroutines();
        this.StartCoroutine(ICloseCase());
    }
    IEnumerator ICloseCase()
    {
        // The half-second waits let the roulette fade out before the cases panel fades in.
        this.rouletePanel.Fade(0.1f);
        yield return new WaitForSeconds(0.5f);
        this.casesPanel.UnFade(0.1f);
        yield return new WaitForSeconds(0.5f);
    }
}
