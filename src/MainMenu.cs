/*
 * Menu button handlers: one loads PreScene asynchronously, the other quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public void PlayGame(){
        SceneManager.LoadSceneAsync("PreScene");
    }
    public void QuitGame(){
        Application.Quit();
    }
}
