/*
 * Level select screen that registers every child LevelDefinition, keyed by its scene name. It
 * shows a level's info panel on hover and loads the scene asynchronously behind a loading screen
 * on click. On start, it goes straight into the level named in the current save as active, if that
 * level is one of its children.
 */
using System.Collections;
using System.Collections.Generic;

using Assets.Scripts.Service;

using UnityEngine;
using UnityEngine.SceneManagement;

using TMPro;

namespace Assets.Scripts.UI.Widgets {
  public class LevelSelectScreen : MonoBehaviour {
    public GameObject LevelInfoPanel;
    public TextMeshProUGUI LevelTitleText;
    public TextMeshProUGUI LevelDescriptionText;
    public GameObject LoadingScreen;

    private Dictionary<string, LevelDefinition> mLevels = new Dictionary<string, LevelDefinition>();

    private void Awake() {
      var children = GetComponentsInChildren<LevelDefinition>();
      foreach (var child in children) {
        child.SetOwner(this);
        // Dictionary.Add throws when two levels share a scene name.
        mLevels.Add(child.SceneNameToLoad, child);
      }

      LevelInfoPanel.SetActive(false);
    }

    /// <summary>
    /// Start runs after every child's Awake has set its owner, so auto-loading the saved level can
    /// use the filled map.
    /// </summary>
    private void Start() {
      if (GlobalGameData.Instance != null) {
        string prevLevelName = GlobalGameData.Instance.CurrentSaveMetaData.CurrentlyActiveLevelName;
        // Empty names and names not in the map do nothing, so the screen stays up.
        if (!string.IsNullOrEmpty(prevLevelName) && mLevels.ContainsKey(prevLevelName)) {
          OnLevelStartClicked(mLevels[prevLevelName]);
        }
      }
    }

    public void OnLevelHighlighted(LevelDefinition level) {
      if (level != null) {
        LevelTitleText.text = level.LocalizedName;
        LevelDescriptionText.text = level.LocalizedDescription;

        LevelInfoPanel.SetActive(true);
        LevelInfoPanel.transform.localPosition = level.LevelInfoPosition;
      } else {
        // A null level, sent on pointer exit, hides the panel.
        LevelInfoPanel.SetActive(false);
      }
    }

    public void OnLevelStartClicked(LevelDefinition level) {
      if (level != null) {
        // The loading screen is shown before the load starts. No code here hides it again.
        LoadingScreen.SetActive(true);
        StartCoroutine(LoadLevelAsync(level.SceneNameToLoad));
      }
    }

    IEnumerator LoadLevelAsync(string levelName) {
      var asyncLoad = SceneManager.LoadSceneAsync(levelName);

      while (!asyncLoad.isDone) {
        yield return null;
      }
    }
  }
}
