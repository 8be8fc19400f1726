/*
 * A level button on the level select screen. It holds the level's text, the scene to load and
 * where the info panel should sit. Hovering shows or hides the info through the owning
 * LevelSelectScreen, and clicking asks it to load the scene. While IsNew is set, the button's
 * outline alpha pulses up and down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Widgets {
  public class LevelDefinition : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    public int LevelId;
    public string LocalizedName;
    public string LocalizedDescription;
    public string SceneNameToLoad;
    public int[] PrerequisiteLevelIds;
    public bool IsNew = true;

    public Vector3 LevelInfoPosition;

    public float GlowSpeedMultiplier;

    private LevelSelectScreen mOwner;

    private Outline mUIOutline;
    private float mGlowPercentage = 0f;

    private void Awake() {
      // The object needs both a Button and an Outline component.
      GetComponent<Button>().onClick.AddListener(OnSelect);
      mUIOutline = GetComponent<Outline>();
    }

    private void Update() {
      if (IsNew) {
        // Unscaled time keeps the glow moving even while Time.timeScale is zero.
        mGlowPercentage += Time.unscaledDeltaTime * GlowSpeedMultiplier;

        // Going out of range flips the direction and the clamp pins the value at the edge.
        // Example: with a multiplier of 2, 0.9 plus 0.2 becomes 1.1, the multiplier flips to -2,
        // the value clamps to 1, and then it falls.
        if (mGlowPercentage > 1f || mGlowPercentage < 0f) {
          GlowSpeedMultiplier = -GlowSpeedMultiplier;
        }

        mGlowPercentage = Mathf.Clamp01(mGlowPercentage);
      } else {
        mGlowPercentage = 0f;
      }

      var color = mUIOutline.effectColor;
      color.a = mGlowPercentage;
      mUIOutline.effectColor = color;
    }

    public void SetOwner(LevelSelectScreen owner) {
      mOwner = owner;
    }

    #region Pointer Enter/Exit Events
    /// <summary>
    /// The owner must be set by SetOwner before any pointer event.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
      mOwner.OnLevelHighlighted(this);
    }

    public void OnPointerExit(PointerEventData eventData) {
      mOwner.OnLevelHighlighted(null);
    }

    public void OnSelect() {
      mOwner.OnLevelStartClicked(this);
    }
  }
  #endregion
}
