/*
 * Lets the player pick a profession token from the inventory and turns an accepted pick into a
 * queued profession change for one character. The base class is given the PROFESSION_TOKEN type.
 * OnItemChosen stores the chosen row's token, replacing any earlier choice, and
 * OnOptionButtonClicked reads it on ACCEPT. The interaction is built from the shared tuning, with
 * the character as both actor and target, at user-directed priority.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Interactions;
using Assets.Scripts.Interactions.Definitions;
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.UI.Widgets.Dialog {
  /// <summary>
  /// Lists the profession tokens in the inventory; accepting one queues the tuned ChangeProfession
  /// interaction, with that token, on the character.
  /// </summary>
  public class SelectProfessionTokenDialogController : SelectInventoryItemDialogController {
    private readonly GameObject mCharacter;
    private ProfessionTokenItemComponent mToken;

    public SelectProfessionTokenDialogController(GameObject character) : base(InventoryItemType.PROFESSION_TOKEN) {
      mCharacter = character;
    }

    public override string GetTitle() {
      return "Change Profession";
    }

    public override void OnItemChosen(SelectItemDialog dialog, object tag) {
      mToken = ((CatalogData)tag).GetComponent<ProfessionTokenItemComponent>();
    }

    public override bool OnOptionButtonClicked(SelectItemDialog dialog, SelectItemDialog.Option option) {
      // Nothing is queued when no row has been chosen yet or the character is gone. The method
      // still returns true for every option, accepted or not.
      if (option == SelectItemDialog.Option.ACCEPT && mToken != null && mCharacter != null) {
        var data = new InteractionData(mCharacter, mCharacter, Interaction.InteractionPriority.USER_DIRECTED);
        var interaction = (ChangeProfession.ChangeProfessionInteraction)GlobalGameData.Tuning.ChangeProfession.CreateAndSetupInstance(data);
        interaction.TokenType = mToken;
        mCharacter.GetComponent<InteractionQueueComponent>().Add(interaction);
      }
      return true;
    }
  }
}
