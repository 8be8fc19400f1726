/*
 * Shows this element's tooltip text at its position when the pointer enters, and hides that
 * tooltip by its id when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Service
{
    public class TooltipedUIElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public string LocalizedTooltip;
        private int mTooltipId;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Resetting the id to 0 first means that, for an empty tooltip, the exit handler
            // passes 0 to Hide.
            mTooltipId = 0;
            if (!string.IsNullOrEmpty(LocalizedTooltip))
            {
                mTooltipId = Services.UI.Tooltip.Show(LocalizedTooltip, transform.position);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Services.UI.Tooltip.Hide(mTooltipId);
        }
    }
}
