/*
 * Pause menu that freezes game time while its object is active and sets time back to normal speed
 * once it is hidden. Its buttons save the whole game, hide the menu to resume, or quit the
 * application.
 */
using UnityEngine;
using UnityEngine.UI;

public class EscapeMenu : MonoBehaviour {

  public Button SaveGameButton;
  public Button ResumeButton;
  public Button QuitButton;

  private void Awake() {
    SaveGameButton.onClick.AddListener(OnSaveGame);
    ResumeButton.onClick.AddListener(OnResume);
    QuitButton.onClick.AddListener(OnQuit);
  }

  void OnEnable() {
    // Freeze the game
    Time.timeScale = 0;
  }

  public void ShowMenu() {
    gameObject.SetActive(true);
  }

  void OnDisable() {
    // Reset the freeze on the game
    Time.timeScale = 1;
  }

  public void OnSaveGame() {
    Assets.Scripts.Service.GlobalGameData.Instance.SaveEntireGame();
  }

  public void OnResume() {
    gameObject.SetActive(false);
  }

  public void OnQuit() {
    Application.Quit();
  }
}
