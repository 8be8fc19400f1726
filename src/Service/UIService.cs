/*
 * Owns the in-game UI. ServiceInit instantiates the main and debug canvases and looks up their
 * widgets. ServiceStart enters the in-world control state. Each Update pauses camera movement
 * while a keyboard consumer is active, applies the restored camera once, shows the selected debug
 * channel, counts clicks for double-click detection, and then either handles Escape or runs the
 * current state. Camera position, rotation, target and zoom are saved through the persisted fields
 * and applied after a restore.
 */
using System.Collections.Generic;
using Assets.Scripts.Service.Events;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Helpers;
using Assets.Scripts.UI.StateMachine;
using Assets.Scripts.UI.Widgets;
using Assets.Scripts.UI.Widgets.Dialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class UIService : MonoBehaviour, IService, IPersistable, ISaveListener
    {
        /// <summary>
        /// Elements that want the Escape key. The most recently pushed element is handled first.
        /// </summary>
        public interface IEscStackElement
        {
            void OnEsc();
        }

        public enum DebuggerMessageType
        {
            NONE,
            MOUSE_OVER_OBJECT,
            TOOLTIP,
            OBJECT_PLACEMENT,
        }

        public Canvas CanvasPrefab;
        public Canvas DebugCanvasPrefab;
        public GameObject SelectItemDialogPrefab;
        public GameObject RouteDestinationArrow;
        public GameObject SelectionRectangle;
        public GameObject DefaultTerrainObject;
        public StrateCamC CameraMovementScript;
        /// <summary>
        /// Selects which debug channel's text Update shows.
        /// </summary>
        public DebuggerMessageType CurrentlyDisplayedDebuggerMessage;
        public Vector3 InitialCameraPosition;
        public GameObject GridProjector;

        public bool WallsUp = true;
        public float DoubleClickTimeWindowInSecs = 0.3f;
        public bool ClearDebuggerTextPerUpdate = true;
        public float BuildStateGridOffset = 32;

        private BaseState mCurrentState;
        private List<IEscStackElement> mEscStack = new List<IEscStackElement>();

        private int mClickCount;
        private float mDoubleClickTimer;

        private InteractionMenuWidget mInteractionMenu;
        private TextMeshProUGUI mDebugTextBox;

        /// <summary>
        /// Text collected for each channel by AddDebugText.
        /// </summary>
        private Dictionary<DebuggerMessageType, string> mStoredDebuggerMessages = new Dictionary<DebuggerMessageType, string>();

        private TooltipDrawer mTooltipUIObject;
        private NameDisplayWidget mNameDisplayWidget;
        private EscapeMenu mEscapeMenu;
        private GameOverScreen mGameOverScreen;
        private SelectItemDialog mSelectItemDialog;

        [PersistedField]
        private SerializedVector mCameraPosition;
        [PersistedField]
        private SerializedVector mCameraRotation;
        [PersistedField]
        private SerializedVector mCameraTarget;
        [PersistedField]
        private float mCameraZoom;
        /// <summary>
        /// Stays false until the first Update has run its camera restore step.
        /// </summary>
        private bool mCameraUpdated = false;

        private Canvas mDebugCanvasInstance;
        private Canvas mUICanvasInstance;

        public InteractionMenuWidget InteractionMenu { get { return this.mInteractionMenu; } }
        public TooltipDrawer Tooltip { get { return this.mTooltipUIObject; } }

        public float UICanvasScaleFactor { get { return this.mUICanvasInstance.scaleFactor; } }
        public float UICanvasWidth { get { return this.mUICanvasInstance.GetComponent<RectTransform>().rect.width; } }

        public void ServiceInit()
        {
            // Tooltip, the interaction menu and the dialogs are null until this has run. Every
            // direct child of the debug canvas starts inactive.
            mUICanvasInstance = Instantiate(this.CanvasPrefab);
            this.mDebugCanvasInstance = Instantiate(this.DebugCanvasPrefab);

            this.mInteractionMenu = Object.FindObjectOfType<InteractionMenuWidget>();

            Transform debugCanvasTransform = this.mDebugCanvasInstance.transform;
            foreach(Transform child in debugCanvasTransform)
            {
                child.gameObject.SetActive(false);
            }

            // Children are found by name, so a renamed MousePointDebugger, EscapeMenu or
            // GameOverScreen child makes the lookup return null and the chained call throw.
            this.mDebugTextBox = this.mDebugCanvasInstance.transform.Find("MousePointDebugger").GetComponentInChildren<TextMeshProUGUI>();
            this.mTooltipUIObject = this.mUICanvasInstance.GetComponentInChildren<TooltipDrawer>();
            this.mNameDisplayWidget = this.mUICanvasInstance.GetComponentInChildren<NameDisplayWidget>();
            this.mSelectItemDialog = this.mUICanvasInstance.GetComponentInChildren<SelectItemDialog>();
            this.mEscapeMenu = this.mUICanvasInstance.transform.Find("EscapeMenu").GetComponent<EscapeMenu>();
            this.mGameOverScreen = this.mUICanvasInstance.transform.Find("GameOverScreen").GetComponent<GameOverScreen>();
            // This overwrites the dialog found in the canvas, so the dialog actually used is the
            // copy instantiated from SelectItemDialogPrefab.
            mSelectItemDialog = Object.Instantiate(SelectItemDialogPrefab, mUICanvasInstance.transform).GetComponentInChildren<SelectItemDialog>();
            MoveCameraToTarget();
        }

        public void ServiceStart()
        {
            // The game always begins in the in-world RTS control state.
            this.mCurrentState = new InWorldStateRTSControls();
            this.mCurrentState.OnEnter();
            this.mSelectItemDialog.Close();
            this.GridProjector.SetActive(false);

            // Only input fields that exist at this moment get a KeyboardInputConsumer. Fields
            // created later are not covered.
            InputField[] inputFields = GameObject.FindObjectsOfType<InputField>();
            foreach (InputField inputField in inputFields)
            {
                if (inputField.GetComponent<KeyboardInputConsumer>() == null)
                {
                    inputField.gameObject.AddComponent<KeyboardInputConsumer>();
                }
            }
        }

        public void PushEscStack(IEscStackElement element)
        {
            // Inserting at index 0 makes the front of the list the top of the stack.
            this.mEscStack.Insert(0, element);
        }

        public void RemoveFromStack(IEscStackElement element)
        {
            this.mEscStack.Remove(element);
        }

        /// <summary>
        /// Asking for the current state type does nothing. For any type other than the two handled
        /// here, OnExit is called, and then OnEnter is called on that same state object.
        /// </summary>
        public void TransitionToState(StateType stateType)
        {
            if (this.mCurrentState.StateType != stateType)
            {
                this.mCurrentState.OnExit();
                switch (stateType)
                {
                    case StateType.IN_WORLD:
                        this.mCurrentState = new InWorldStateRTSControls();
                        break;
                    case StateType.IN_BUILD:
                        this.mCurrentState = new InBuildState();
                        break;
                }
                this.mCurrentState.OnEnter();
            }
        }

        public BaseState GetCurrentState()
        {
            return this.mCurrentState;
        }

        /// <summary>
        /// True only when exactly two left clicks have landed with no gap longer than
        /// DoubleClickTimeWindowInSecs between them.
        /// </summary>
        public bool IsDoubleClicking()
        {
            return this.mClickCount == 2;
        }

        // After we do double click logic, call this to zero out click count, preventing triple+ click logic preventing // weirdness,
        public void ConsumeDoubleClick()
        {
            this.mClickCount = 0;
        }

        [ContextMenu("Move Camera")]
        public void MoveCameraToTarget()
        {
            if (CameraMovementScript.objectToFollow == null)
            {
                Debug.Log("Cannot move camera because target to follow is not set in camera follow script");
                return;
            }
           
            Transform cameraTransform = CameraMovementScript.gameObject.transform;
            cameraTransform.position = CameraMovementScript.objectToFollow.transform.position + this.InitialCameraPosition;
            cameraTransform.LookAt(CameraMovementScript.objectToFollow.transform);
        }

        void Update()
        {
            // While any keyboard request is active, camera movement is disabled and the rest of
            // Update is skipped, including Escape handling and the state update.
            if (KeyboardInputConsumer.kKeyboardConsumeRequests > 0)
            {
                CameraMovementScript.enabled = false;
                return;
            }
            else
            {
                CameraMovementScript.enabled = true;
            }

            if (!mCameraUpdated)
            {
                if (Services.Persistence.IsRestore)
                {
                    Transform camTransform = CameraMovementScript.gameObject.transform;
                    camTransform.position = mCameraPosition.GetUnityVector();
                    camTransform.eulerAngles = mCameraRotation.GetUnityVector();
                    CameraMovementScript.cameraTarget = mCameraTarget.GetUnityVector();
                    CameraMovementScript.currentCameraDistance = mCameraZoom;
                }
                mCameraUpdated = true;
            }

            string msg;
            // Text is shown only for the chosen channel. Clearing every channel after each frame
            // means the callers must add their text again every frame.
            if (this.mStoredDebuggerMessages.TryGetValue(this.CurrentlyDisplayedDebuggerMessage, out msg))
            {
                this.mDebugTextBox.text = msg;
            }

            if(ClearDebuggerTextPerUpdate)
            {
                this.mStoredDebuggerMessages.Clear();
            }

            // The timer is checked before the click is counted. Example with a 0.3s window: clicks
            // at 0s and 0.2s make the count 2. A third click 0.35s after that one first resets the
            // count to 0 and then raises it to 1.
            this.mDoubleClickTimer += Time.deltaTime;
            if (this.mDoubleClickTimer > this.DoubleClickTimeWindowInSecs)
            {
                this.mClickCount = 0;
            }

            if (Input.GetMouseButtonDown(Utils.MouseButtons.Left))
            {
                this.mClickCount++;
                this.mDoubleClickTimer = 0;
            }

            // Escape pops the top stack element and calls its OnEsc. If the stack is empty, it
            // toggles the escape menu instead. In a frame where Escape is pressed, the state's
            // Update is skipped.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (this.mEscStack.Count > 0)
                {
                    IEscStackElement element = this.mEscStack[0];
                    this.mEscStack.RemoveAt(0);
                    element.OnEsc();
                }
                else
                {
                    this.mEscapeMenu.gameObject.SetActive(!this.mEscapeMenu.gameObject.activeInHierarchy);
                }
            }
            else if (mCurrentState != null)
            {
                mCurrentState.Update();
            }
        }

        public void ToggleWallsUp(bool isChecked)
        {
            WallsUp = isChecked;
            Services.EventsManager.TriggerEvent(GlobalEventType.kBuildingWallsUpChanged, null);
        }

        public void OnHighlighted(GameObject obj)
        {
            this.mNameDisplayWidget.SetDisplayObject(obj);
        }

        public void ShowDialog(SelectItemDialog.IController controller)
        {
            mSelectItemDialog.SetController(controller);
            mSelectItemDialog.Show();
        }

        /// <summary>
        /// Appends the text with TextMeshPro's line-break tag. For example, adding "a" and then "b"
        /// to the same channel stores "a&lt;br&gt;b&lt;br&gt;".
        /// </summary>
        public void AddDebugText(DebuggerMessageType messageType, string str)
        {
            string text;
            if (!this.mStoredDebuggerMessages.TryGetValue(messageType, out text))
            {
                text = string.Empty;
            }

            text += str + "<br>";
            this.mStoredDebuggerMessages[messageType] = text;
        }

        public void RequestCameraZoomToTarget(GameObject target)
        {
            this.CameraMovementScript.GoTo(target.transform.position);
        }

        /// <summary>
        /// Copies the live camera values into the persisted fields so that they are current when
        /// the save is written.
        /// </summary>
        public void OnBeforeSave()
        {
            Transform camTransform = CameraMovementScript.gameObject.transform;
            mCameraPosition = new SerializedVector(camTransform.position);
            mCameraRotation = new SerializedVector(camTransform.eulerAngles);
            mCameraTarget = new SerializedVector(CameraMovementScript.cameraTarget);
            mCameraZoom = CameraMovementScript.currentCameraDistance;
        }

        public void TriggerGameOver(string reason)
        {
            mGameOverScreen.StartGameOverSequence(reason);
        }
    }
}
