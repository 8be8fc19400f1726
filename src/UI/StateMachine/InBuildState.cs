using Assets.Scripts.Components;
using Assets.Scripts.Components.PlaceableObject;
using Assets.Scripts.Service;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.StateMachine
{
    /// <summary>
    /// Build placement: the ObjectPlacer's ghost follows the mouse under the grid projector, R
    /// rotates it, a left click places it, and Escape or a right click cancels. Either way the UI
    /// returns to IN_WORLD.
    /// </summary>
    public class InBuildState : BaseState, UIService.IEscStackElement
    {
        private ObjectPlacer mObjectPlacer;

        public override StateType StateType
        {
            get
            {
                return StateType.IN_BUILD;
            }
        }

        public override void OnEnter()
        {
            Services.UI.GridProjector.SetActive(true);
            // UIService handles Escape before the state's Update, so the cancel comes through
            // the Esc stack.
            Services.UI.PushEscStack(this);
        }

        public override void OnExit()
        {
            Services.UI.RemoveFromStack(this);
            if (mObjectPlacer != null)
            {
                mObjectPlacer.CancelPlacement();
                mObjectPlacer = null;
            }
            Services.UI.GridProjector.SetActive(false);
        }

        /// <summary>
        /// A placement already in progress (another build button clicked) is replaced.
        /// </summary>
        public void StartObjectPlacement(PlaceableObjectComponent placeable)
        {
            if (mObjectPlacer != null)
            {
                mObjectPlacer.CancelPlacement();
            }
            mObjectPlacer = new ObjectPlacer(placeable);
            mObjectPlacer.BeginPlacement();
        }

        public void OnEsc()
        {
            Services.UI.TransitionToState(StateType.IN_WORLD);
        }

        public override void Update()
        {
            mObjectPlacer.Update();
            MoveGridProjector();

            if (Input.GetKeyDown(KeyCode.R))
            {
                mObjectPlacer.Rotate(1);
            }

            if (Input.GetMouseButtonDown(Utils.MouseButtons.Right))
            {
                Services.UI.TransitionToState(StateType.IN_WORLD);
            }
            // Clicks on the UI (such as the build button that started this) place nothing.
            else if (Input.GetMouseButtonDown(Utils.MouseButtons.Left)
                && !EventSystem.current.IsPointerOverGameObject()
                && mObjectPlacer.FinalizePlacement())
            {
                // The placed object replaced the ghost, so there is nothing to cancel on exit.
                mObjectPlacer = null;
                Services.UI.TransitionToState(StateType.IN_WORLD);
            }
        }

        /// <summary>
        /// Keeps the projector BuildStateGridOffset above the terrain point under the mouse,
        /// snapped to the same 2-unit grid as the ObjectPlacer.
        /// </summary>
        private void MoveGridProjector()
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100.0f,
                Utils.LayersMasks.Terrain))
            {
                Vector3 point = hit.point;
                Services.UI.GridProjector.transform.position = new Vector3(
                    Mathf.RoundToInt(point.x / 2) * 2,
                    point.y + Services.UI.BuildStateGridOffset,
                    Mathf.RoundToInt(point.z / 2) * 2);
            }
        }
    }
}
