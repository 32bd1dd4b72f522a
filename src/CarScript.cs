/*
 * Runs one timed round for the player's car. Each frame it refreshes the hit counter and a mm:ss
 * timer, reveals the pause button, shows a warning near the end and, after 900 seconds, posts the
 * score and time as a form and opens the results panel. Collisions with objects tagged "Enemy Car"
 * count as hits, destroy the other car and play a sound. Pause, ShowGameResults and Resume drive
 * Time.timeScale, which also stops or restarts the timer because it grows by Time.deltaTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO.Ports;

public class CarScript : MonoBehaviour
{
    public GameObject inGameMenu, SettingMenu, TimeRemaining, inGameResult;
    public GameObject intimerandscore, inGameDestroyCar;
    public GameObject OneStar, TwoStars, ThreeStars, inConfirmQuit;
    public GameObject PauseButton, Ports;
    /// <summary>
    /// Assigned in Start, so it is null until this component has started.
    /// </summary>
    public static CarScript instance;
    public Text scoreText, saveScoreText, timerText, saveTimerText;
    public AudioSource carHit, carStarting;
    public float totalCars;
    float startingTime;
    float score;
    public AudioManager am;

    int saveScore, saveMinutes, saveSeconds, minutes, seconds;

    public bool startPlaying;

    bool resultsSent;

    MySqlConnection connection;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        score = 0;
        saveScore = 0;
        carStarting.Play();
        totalCars = FindObjectsOfType<EnemyMoveCar>().Length;
    }

    // Update is called once per frame
    void Update()
    {
        scoreText.text = "Hits: " + score;
        saveScore = (int)score;
        saveScoreText.text = saveScore.ToString();

        // Scaled time: while timeScale is 0 during pause or results, deltaTime is 0 and the clock
        // stops.
        startingTime += 1 * Time.deltaTime;
        UpdateLevelTimer(startingTime);

        saveMinutes = minutes;
        saveSeconds = seconds;
        saveTimerText.text = saveMinutes.ToString("00") + ":" + saveSeconds.ToString("00");

        if (startingTime >= 1f)
        {
            PauseButton.SetActive(true);
        }

        if (startingTime >= 890f)
        {
            TimeRemaining.SetActive(true);
        }

        if (startingTime >= 893f)
        {
            TimeRemaining.SetActive(false);
        }

        // 900 s is 15:00; the resultsSent flag makes the post and the results panel happen once
        // instead of on every later frame.
        if (startingTime >= 900f && !resultsSent)
        {
            resultsSent = true;
            StartCoroutine(GameResults());
            ShowGameResults();
        }

        //stars design
        if (score <= 10f)
        {
            ThreeStars.SetActive(true);
        }

        // More hits lower the rating: score 15 shows TwoStars and hides ThreeStars; 21 or more
        // shows OneStar and hides TwoStars.
        if (score >= 11f && score <= 20f)
        {
            TwoStars.SetActive(true);
            ThreeStars.SetActive(false);
        }

        if (score >= 21f)
        {
            OneStar.SetActive(true);
            TwoStars.SetActive(false);
        }
    }

    public void Pause()
    {
        Time.timeScale = 0f;
        am.carSound.Stop();
        inGameMenu.SetActive(true);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Enemy Car")
        {
            score++;
            scoreText.text = "Hits: " + score;
            Destroy(collision.gameObject);
            carHit.Play();
        }
    }

    public void Resume()
    {
        Time.timeScale = 1f;
        inGameMenu.SetActive(false);
        am.carSound.Play();
    }

    public void Quit()
    {
        StartCoroutine(GameResults());
        ShowGameResults();
        inConfirmQuit.SetActive(false);
        inGameMenu.SetActive(false);
    }
    public void Settings()
    {
        SettingMenu.SetActive(true);
        inGameMenu.SetActive(false);
    }

    public void CloseSettings()
    {
        SettingMenu.SetActive(false);
        inGameMenu.SetActive(true);
    }

    public void ConfirmQuit()
    {
        inConfirmQuit.SetActive(true);
    }

    /// <summary>
    /// Rounding can give 60 seconds, which is carried into minutes: 119.6 s gives minutes 1 and
    /// round(59.6) = 60, shown as 02:00. Update copies minutes and seconds after this call for the
    /// saved timer text.
    /// </summary>
    public void UpdateLevelTimer(float totalSeconds)
    {
        minutes = Mathf.FloorToInt(totalSeconds / 60f);
        seconds = Mathf.RoundToInt(totalSeconds % 60f);

        string formatSeconds = seconds.ToString();
        if (seconds == 60)
        {
            seconds = 0;
            minutes += 1;
        }

        timerText.text = minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    public void ShowGameResults()
    {
        inGameResult.SetActive(true);
        Time.timeScale = 0f;
        am.carSound.Stop();
        intimerandscore.SetActive(false);
        inGameDestroyCar.SetActive(false);
    }

    /// <summary>
    /// Posts the displayed score and mm:ss duration as form fields and waits for the request to
    /// finish; the response is not read.
    /// </summary>
    IEnumerator GameResults()
    {
        WWWForm form = new WWWForm();
        form.AddField("score", saveScoreText.text);
        form.AddField("duration", saveTimerText.text);
        WWW www = new WWW("http://localhost/sqlconnect/resultsofCOAG.php", form);
        yield return www;
    }
}
