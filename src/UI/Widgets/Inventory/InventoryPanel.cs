/*
 * Resource bar that shows the inventory counts for chosen item types and a population-over-housing
 * figure. It registers for global events in Start and fills the item counts straight away. After
 * that, gatherable changes refresh the item cells and every other registered event refreshes the
 * population text.
 */
using System.Collections.Generic;

using Assets.Scripts.Components;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Events;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;


namespace Assets.Scripts.UI.Widgets.Inventory {
  [DisallowMultipleComponent]
  public class InventoryPanel : MonoBehaviour, IGlobalEventHandler {
    [System.Serializable]
    public struct CellData {
      /// <summary>
      /// The item type whose inventory count is written into Cell.
      /// </summary>
      public InventoryItemType ItemType;
      public TextMeshProUGUI Cell;
    }

    public List<CellData> GatherableCells;
    public TextMeshProUGUI PopulationCellCountText;

    void Start() {
      Services.EventsManager.AddListener(GlobalEventType.kGatherableChangedInInventory, gameObject);
      Services.EventsManager.AddListener(GlobalEventType.kSelectableCharacterAdded, gameObject);
      Services.EventsManager.AddListener(GlobalEventType.kSelectableCharacterRemoved, gameObject);
      Services.EventsManager.AddListener(GlobalEventType.kPopulationLimitChanged, gameObject);
      // A character leaves its faction in OnDestroy, after kSelectableCharacterRemoved was raised.
      Services.EventsManager.AddListener(GlobalEventType.kFactionMemberChanged, gameObject);

      // Only the item cells are filled here. The population text is first written when one of the
      // other registered events arrives.
      UpdateCells();
    }

    #region IGlobalEventHandler
    public void OnEvent(GlobalEventType eventType, BaseEventData eventData) {
      // When GatherableCells is null, a gatherable event falls through to the population update
      // instead.
      if (eventType == GlobalEventType.kGatherableChangedInInventory && GatherableCells != null) {
        UpdateCells();
      } else {
        UpdatePopulationText();
      }
    }
    #endregion

    void UpdateCells() {
      var inventory = Services.InventoryManager;

      for (int i = 0; i < GatherableCells.Count; i++) {
        var cell = GatherableCells[i];
        var type = cell.ItemType;
        
        cell.Cell.text = inventory.GetCount(type).ToString();
      }
    }

    void UpdatePopulationText() {
      int population = Services.Factions.GetFactionMemberCount(FactionManager.FactionType.PLAYER);
      int housing = Services.Town.PopulationLimit;
      if (PopulationCellCountText != null) {
        // Example: 5 player faction members and a limit of 8 show as "5/8".
        PopulationCellCountText.text = population + "/" + housing;
      }
    }

  }
}
