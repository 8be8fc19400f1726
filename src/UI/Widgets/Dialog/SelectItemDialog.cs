/*
 * Modal list dialog whose behaviour comes from an IController. The caller sets a controller and
 * then calls Show. Show fills in the titles, activates the dialog, asks the controller to add rows
 * and pushes the dialog onto the Esc stack. Row objects are pooled under the scroll content panel:
 * ClearItems hides them and AddItem reuses them in order before it creates new ones. A click on an
 * option button first reports each selected visible row to the controller. If the controller then
 * returns true, the dialog closes.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Assets.Scripts.Service;

namespace Assets.Scripts.UI.Widgets.Dialog {
  public class SelectItemDialog : MonoBehaviour, IDialog, UIService.IEscStackElement {
    public interface IController {
      string GetTitle();
      void OnItemChosen(SelectItemDialog dialog, object tag);
      void PopulateDialog(SelectItemDialog dialog);
      bool OnOptionButtonClicked(SelectItemDialog dialog, Option option);
      string GetItemColumnTitle();
      string GetCountColumnTitle();
    }

    public enum Option {
      CLOSE = 0,
      ACCEPT = 1,
      DELETE = 10
    }

    [Serializable]
    public class ButtonOptionPair {
      public Option OptionType;
      public Button LinkedButton;
    }

    public TextMeshProUGUI Title;
    public TextMeshProUGUI ItemColumnTitleLabel;
    public TextMeshProUGUI CountColumnTitleLabel;

    public ItemDialogRow ItemRowPrefab;
    public GameObject ScrollViewContentPanel;
    public ButtonOptionPair[] OptionButtons;

    /// <summary>
    /// This is the last ACCEPT-typed button in OptionButtons. It is disabled whenever the list is
    /// cleared and enabled once a row is selected.
    /// </summary>
    private Button mAcceptButton;

    /// <summary>
    /// Counts the rows in use since the last ClearItems. It is also the index of the next pooled
    /// child to reuse.
    /// </summary>
    private int mItemCount = 0;
    private IController mController;

    private void Awake() {
      for (int i = 0; i < OptionButtons.Length; i++) {
        var option = OptionButtons[i];
        // The option is declared inside the loop, so each listener captures its own pair rather
        // than the last one.
        option.LinkedButton.onClick.AddListener(() => { OnOptionButtonClicked(option.OptionType); });
        if (option.OptionType == Option.ACCEPT) {
          mAcceptButton = option.LinkedButton;
        }
      }
    }

    public void SetController(IController controller) {
      // Replacing an attached controller with another logs an error, but the new controller is
      // still set.
      if (mController != null && controller != null) {
        Debug.LogError("Attempting to set new controller on select item dialog when old controller is still attached");
      }
      mController = controller;
    }

    public void Close() {
      if (mController != null) {
        // The controller hears a CLOSE option here, but its return value is ignored because the
        // dialog closes anyway.
        mController.OnOptionButtonClicked(this, Option.CLOSE);
        mController = null;
      }

      ClearItems();

      gameObject.SetActive(false);
      if (Services.UI != null) {
        Services.UI.RemoveFromStack(this);
      }
    }

    /// <summary>
    /// A controller must already be set, since its methods are called without a null check.
    /// </summary>
    public void Show() {
      ClearItems();

      Title.text = mController.GetTitle();
      ItemColumnTitleLabel.text = mController.GetItemColumnTitle();
      CountColumnTitleLabel.text = mController.GetCountColumnTitle();

      // The dialog is activated before PopulateDialog, so newly created rows run Awake and get
      // their background image before the first row is selected.
      gameObject.SetActive(true);
      mController.PopulateDialog(this);
      if (Services.UI != null) {
        Services.UI.PushEscStack(this);
      }
    }

    public void ClearItems() {
      // Rows are only hidden, not destroyed, so later AddItem calls can reuse them.
      foreach (Transform child in ScrollViewContentPanel.transform) {
        child.gameObject.SetActive(false);
      }
      mItemCount = 0;

      if (mAcceptButton != null) {
        mAcceptButton.interactable = false;
      }
    }      

    public void AddIconlessItem(string iconPath, string name, string description, object tag, bool interactable = true) {
      AddItem(null, name, description, 0, tag, interactable);
    }

    public void AddItem(Sprite icon, string name, string description, int count, object tag, bool interactable = true) {
      mItemCount++;

      ItemDialogRow itemRow;
      var trans = ScrollViewContentPanel.transform;
      // Example: after a clear with 3 pooled children, the first call makes mItemCount 1 and
      // reuses child 0. The fourth call finds only 3 children and creates a new row.
      if (trans.childCount < mItemCount) {
        itemRow = GameObject.Instantiate(ItemRowPrefab, trans);
      } else {
        itemRow = trans.GetChild(mItemCount - 1).GetComponent<ItemDialogRow>();
      }

      itemRow.SetOwner(this);
      // A reused row shows no icon left from its previous item.
      itemRow.Icon.sprite = icon;
      itemRow.Icon.enabled = icon != null;
      itemRow.NameText.text = name;
      itemRow.DescriptionText.text = description;
      // A count of zero or less leaves the count column blank.
      itemRow.CountText.text = count > 0 ? count.ToString() : string.Empty;
      itemRow.ItemTag = tag;
      itemRow.Button.interactable = interactable;
      itemRow.gameObject.SetActive(true);
    }

    public void SelectFirstInteractableItem() {
      if (ScrollViewContentPanel.transform.childCount <= 0) {
        return;
      }

      foreach (Transform child in ScrollViewContentPanel.transform) {
        var itemRow = child.GetComponent<ItemDialogRow>();
        // Hidden pooled rows and non-interactable rows are skipped. Only the first match is
        // selected.
        if (child.gameObject.activeSelf && itemRow != null && itemRow.Button.interactable) {
          itemRow.OnSelect();
          break;
        }
      }
    }

    public void OnItemSelected(ItemDialogRow row) {
      if (mAcceptButton != null) {
        mAcceptButton.interactable = true;
      }

      // Every other row is deselected, hidden pooled rows included.
      foreach (Transform child in ScrollViewContentPanel.transform) {
        var itemRow = child.GetComponent<ItemDialogRow>();
        if (itemRow != null && itemRow != row) {
          itemRow.Deselect();
        }
      }
    }

    public void OnOptionButtonClicked(Option option) {
      if (mController != null) {

        // select our item row; hidden pooled rows are not shown, so not chosen
        foreach (Transform child in ScrollViewContentPanel.transform) {
          var itemRow = child.GetComponent<ItemDialogRow>();
          if (itemRow != null && child.gameObject.activeSelf && itemRow.IsSelected) {
            mController.OnItemChosen(this, itemRow.ItemTag);
          }
        }

        if (mController.OnOptionButtonClicked(this, option)) {
          // The controller is cleared before Close so that Close does not also send it a CLOSE
          // option.
          mController = null;
          Close();
        }
      }
    }

    #region UIEscStack handler
    public void OnEsc() {
      Close();
    }
    #endregion
  }

} // namespace Assets.Scripts.UI.Widgets.Dialog
