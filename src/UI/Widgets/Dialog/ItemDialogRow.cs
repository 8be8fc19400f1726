/*
 * One selectable row in a SelectItemDialog list, showing an icon, name, description and count.
 * Clicking the row marks it selected, tints its background and tells the owning dialog, which
 * deselects every other row.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets.Dialog {

  public class ItemDialogRow : MonoBehaviour {
    public Image Icon;
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI DescriptionText;
    public TextMeshProUGUI CountText;
    public Button Button;

    public Color SelectedColor;
    public Color UnSelectedColor;

    public object ItemTag;

    public bool IsSelected {
      get { return mIsSelected; }
    }

    private SelectItemDialog mDialog;
    private Image mBackgroundImage;
    bool mIsSelected;

    /// <summary>
    /// The background tint goes to the Image on this same object, so the row prefab needs one.
    /// </summary>
    void Awake() {
      Button.onClick.AddListener(OnSelect);
      mBackgroundImage = GetComponent<Image>();
    }

    public void SetOwner(SelectItemDialog dialog) {
      mDialog = dialog;
    }

  /// <summary>
  /// A pooled row that is hidden and shown again gets back the tint that matches the selection flag
  /// it kept.
  /// </summary>
  void OnEnable()
  {
    mBackgroundImage.color = mIsSelected ? SelectedColor : UnSelectedColor;
  }

  public void OnSelect()
  {
    mIsSelected = true;

    // The owner dialog is only told about the selection when a background image was found.
    if (mBackgroundImage != null)
    {
      mBackgroundImage.color = SelectedColor;

      mDialog.OnItemSelected(this);
    }
  }

  public void Deselect()
  {
    mIsSelected = false;
    mBackgroundImage.color = UnSelectedColor;
  }
}

}  // namespace Assets.Scripts.UI.Widgets.Dialog
