/*
 * Button handlers for the menus: they show confirmation and settings panels, load the Main or Game
 * Menu scene, or quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class uiManager : MonoBehaviour
{
    public GameObject SettingMenu, ConfirmGloveMenu, inConfirmRestart, inConfirmReplay, inConfirmExit;

    public GameObject carScripts;

    public void ConfirmHandMenu()
    {
        ConfirmGloveMenu.SetActive(true);
    }
    public void Play()
    {
        SceneManager.LoadScene("Main");
    }

    public void Settings()
    {
        SettingMenu.SetActive(true);
    }

    public void Restart()
    {
        SceneManager.LoadScene("Main");
        // Time.timeScale carries over scene loads, so it is reset here after pause or results have
        // set it to 0.
        Time.timeScale = 1f;
    }

    public void ConfirmRestart()
    {
        inConfirmRestart.SetActive(true);
    }

    public void ConfirmReplay()
    {
        inConfirmReplay.SetActive(true);
    }

    public void Home()
    {
        SceneManager.LoadScene("Game Menu");
    }

    public void Exit()
    {
        Application.Quit();
        // Application.Quit does nothing in the editor, where only this log shows.
        Debug.Log("Has Quit");
    }

    public void ConfirmExit()
    {
        inConfirmExit.SetActive(true);
    }
}
