/*
 * Game-over overlay that shows a reason, waits a set number of seconds and then loads the
 * TitleScreen scene.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

namespace Assets.Scripts.UI.Widgets {
  public class GameOverScreen : MonoBehaviour {
    public TextMeshProUGUI ReasonText;
    public float SecondsToWaitBeforeFadeOut = 20.0f;

    public void StartGameOverSequence(string reason) {
      ReasonText.text = reason;
      gameObject.SetActive(true);

      // The object is activated first because a coroutine cannot start on an inactive GameObject.
      StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut() {
      // WaitForSeconds counts scaled time, so a Time.timeScale of zero holds the screen here.
      yield return new WaitForSeconds(SecondsToWaitBeforeFadeOut);

      var asyncLoad = SceneManager.LoadSceneAsync("TitleScreen");
      while (!asyncLoad.isDone) {
        yield return null;
      }
    }
  }
}
