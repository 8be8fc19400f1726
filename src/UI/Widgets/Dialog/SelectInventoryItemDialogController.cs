/*
 * Base for dialogs that pick an item from the player's inventory. Subclasses give the title, act
 * on the chosen item and may narrow the list with IsValid. The inventory item type passed to the
 * constructor also limits which items are listed.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Service;

namespace Assets.Scripts.UI.Widgets.Dialog {
  public abstract class SelectInventoryItemDialogController : SelectItemDialog.IController {
    public SelectInventoryItemDialogController(InventoryItemType itemTypeRestriction) {
      mItemTypeRestriction = itemTypeRestriction;
    }

    protected virtual bool IsValid(CatalogData item) {
      return true;
    }

    /// <summary>
    /// Remembers the dialog so that ForceClose can reach it later. Each inventory entry's key is
    /// its catalog data and its value is its count. Every accepted entry is added as an
    /// interactable row whose tag is that catalog data, so OnItemChosen receives a CatalogData.
    /// </summary>
    public virtual void PopulateDialog(SelectItemDialog dialog) {
      mDialog = dialog;

      var canonicals = Services.InventoryManager.GetCanonicalsInInventory(mItemTypeRestriction);      
      foreach (var canonical in canonicals) {
        var canonicalData = canonical.Key;
        if (!IsValid(canonicalData)) {
          continue;
        }

        var inventoryObject = canonicalData.GetComponent<InventoryObjectComponent>();

        mDialog.AddItem(inventoryObject.Icon,
                        canonicalData.LocalizedName,
                        canonicalData.LocalizedDescription,
                        canonical.Value,
                        canonicalData,
                        true);
      }

      // Preselects a row so that Accept is usable at once whenever at least one item was listed.
      dialog.SelectFirstInteractableItem();
    }

    /// <summary>
    /// The controller is detached before Close, so Close does not call back into this controller
    /// with a CLOSE option.
    /// </summary>
    public void ForceClose() {
      if (mDialog != null) {
        mDialog.SetController(null);
        mDialog.Close();
        mDialog = null;
      }
    }

    /// <summary>
    /// Returning true makes the dialog close after any option, including Accept.
    /// </summary>
    public virtual bool OnOptionButtonClicked(SelectItemDialog dialog, SelectItemDialog.Option option) {
      return true;
    }

    public string GetItemColumnTitle() {
      return "Item";
    }

    public string GetCountColumnTitle() {
      return "Count";
    }

    public abstract void OnItemChosen(SelectItemDialog dialog, object tag);
    public abstract string GetTitle();

    private SelectItemDialog mDialog;
    private InventoryItemType mItemTypeRestriction;    
  }

} // namespace Assets.Scripts.UI.Widgets.Dialog
