/*
 * Radial menu button for one interaction. It shows the interaction's icon and optional overlay and
 * shows a tooltip on hover. A click is passed to the parent InteractionMenuWidget. Deactivate
 * hides the button and clears its state so the widget can reuse it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Assets.Scripts.Components.Autonomy;
using Assets.Scripts.Service;

namespace Assets.Scripts.UI.Widgets {
  public class InteractionMenuItem : Button {
    
    private Image mIcon;
    private Image mOverlay;

    private string mTooltip;

    private InteractionDefData mDefData;
    private InteractionMenuWidget mMenu;
    private int mTooltipId;

    protected override void Awake() {
      base.Awake();

      // The prefab needs children named Icon and Overlay, each with an Image.
      mIcon = transform.Find("Icon").GetComponent<Image>();
      mOverlay = transform.Find("Overlay").GetComponent<Image>();
      onClick.AddListener(OnClick);
      mMenu = GetComponentInParent<InteractionMenuWidget>();
    }

    public override void OnPointerEnter(PointerEventData eventData) {
      base.OnPointerEnter(eventData);
      // The id returned by Show is kept so that the same tooltip is hidden on exit or
      // deactivation.
      mTooltipId = Services.UI.Tooltip.Show(mTooltip, transform.position);
    }

    public override void OnPointerExit(PointerEventData eventData) {
      base.OnPointerExit(eventData);
      Services.UI.Tooltip.Hide(mTooltipId);
      mTooltipId = 0;
    }

    public void SetInteraction(InteractionDefData defData) {
      mDefData = defData;

      Sprite icon = mDefData.Def.GetIcon(defData.Data);
      mTooltip = mDefData.Def.GetLocalizedName(defData.Data);

      // Interactions without an icon fall back to the tuning's unknown icon and log a warning.
      if (icon == null) {
        Debug.LogWarning("Interaction " + mTooltip + " does not have an interaction icon!");
        icon = GlobalGameData.Tuning.UnknownInteractionIcon;
      }

      mIcon.sprite = icon;

      // With no overlay in the tuning, the overlay stays as Deactivate left it: no sprite and a
      // clear colour.
      if (mDefData.Def.Tuning.Overlay) {
        mOverlay.sprite = mDefData.Def.Tuning.Overlay;
        mOverlay.color = Color.white;
      }

      gameObject.SetActive(true);
    }

    public void OnClick() {
      // A button that is hidden or has been cleared ignores clicks.
      if (mDefData != null) {
        mMenu.OnInteractionSelected(mDefData);
      }
    }

    public void Deactivate() {
      gameObject.SetActive(false);

      mDefData = null;
      mIcon.sprite = null;
      mOverlay.sprite = null;
      mOverlay.color = Color.clear;
      mTooltip = string.Empty;

      Services.UI.Tooltip.Hide(mTooltipId);
      mTooltipId = 0;
    }
  }
}
