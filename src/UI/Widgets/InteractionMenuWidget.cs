/*
 * Radial menu of interaction buttons around a point. Start builds a fixed ring of buttons and
 * hides them. ShowInteractions fills the buttons in order up to their number and moves the menu to
 * the given position. Picking a button queues that interaction and hides the menu.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Components.Autonomy;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Events;

namespace Assets.Scripts.UI.Widgets {
  
  [DisallowMultipleComponent]
  public class InteractionMenuWidget : MonoBehaviour {
    public GameObject ButtonPrefab;
    public int MaxInteractionsVisible = 8;
    public float InitialXOffset = -60;

    private InteractionMenuItem[] mSpawnedButtons;

    private void Start() {
      GenerateButtons();
      // Hide runs after GenerateButtons because it does nothing while the button array is null.
      Hide();
    }

    public void GenerateButtons() {
      mSpawnedButtons = new InteractionMenuItem[MaxInteractionsVisible];

      // The base direction only has a y component, so the default of -60 points straight down in
      // local space.
      Vector3 direction = new Vector3(0, InitialXOffset, 0);
      float dirFlip = 0;
      float spacing = 360f / MaxInteractionsVisible;

      for (int i = 0; i < MaxInteractionsVisible; ++i) {
        GameObject go = Instantiate(ButtonPrefab, transform);
        // Buttons are stored in reverse, so slot 0 gets the last one, at 180 degrees, which is
        // straight up with the default offset.
        mSpawnedButtons[MaxInteractionsVisible - i - 1] = go.GetComponent<InteractionMenuItem>();

        // With the default 8 buttons, spacing is 45 and the angles come out as 0, 45, -45, 90,
        // -90, 135, -135, 180. Each angle alternates sides and then widens.
        Quaternion q = Quaternion.Euler(0, 0, dirFlip * spacing);
        go.transform.localPosition = q * direction;
        dirFlip = -dirFlip;

        if (i % 2 == 0) {
          dirFlip++;
        }
      }
    }

    public void ShowInteractions(List<InteractionDefData> interactions, Vector3 showLocation) {
      // Hide clears the buttons left over from the previous show, so any unused slots stay hidden.
      Hide();

      int i = 0;
      foreach (InteractionDefData data in interactions) {
        // Interactions beyond the number of buttons are dropped.
        if (i >= mSpawnedButtons.Length) {
          break;
        }

        mSpawnedButtons[i].SetInteraction(data);
        i++;
      }

      gameObject.transform.position = showLocation;
    }

    public void Hide() {
      if (mSpawnedButtons != null) {
        for (int i = 0; i < mSpawnedButtons.Length; ++i) {
          mSpawnedButtons[i].Deactivate();
        }
      }
    }

    public void OnInteractionSelected(InteractionDefData defData) {
      if (defData != null) {
        defData.QueueInteractionOnData();
      }

      Hide();
    }
  }
}
