using Assets.Scripts.Components;
using Assets.Scripts.Components.Autonomy;
using Assets.Scripts.Interactions;
using Assets.Scripts.Service;
using Assets.Scripts.UI.Widgets;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.StateMachine
{
	/// <summary>
	/// In-world input state: hover highlighting and tooltips, right-click interactions, click,
	/// double-click, drag-box and tab selection of characters.
	/// </summary>
	public class InWorldStateRTSControls : BaseState
	{
		/// <summary>
		/// Length of the outline pulse after an interaction is issued, in the same ticks as
		/// ReadTimeTicksElapsed.
		/// </summary>
		private static float sAnimationTime = 100;
		private const float kDefaultOutlineThickness = 3.0f;

		// drag selection of characters
		private Vector3 mLeftMouseButtonStartPoint = Vector3.zero;
		/// <summary>
		/// Frames the left button has been held since it went down; -1 means no drag is in
		/// progress, and a box is only drawn once this passes 1.
		/// </summary>
		private int mDraggedFrames = -1;

		private InteractionMenuWidget mInteractionMenu;
		private DoubleClickDetectorC mDoubleClickDetector;
		private Vector3 mRightButtonDownPoint = Vector3.zero;
		private List<InteractionDefData> mPassingInteractionData;
		private MultiSelectRectangleDrawer mSelectionDrawer;
		private long mStartAnimationTime;
		private int mTooltipId;
		private GameObject mCurrentMouseOverGameObject;
		private int mRightDownHitInstanceId;

		private int mCurrentTabSelectIndex;
		private float mLastTabSelectionActivationTime;

		private CursorMode mCursorMode;

		public override StateType StateType
		{
			get
			{
				return StateType.IN_WORLD;
			}
		}

		public override void OnEnter()
		{
			this.mInteractionMenu = Services.UI.InteractionMenu;
			this.mSelectionDrawer = Services.UI.SelectionRectangle
				.GetComponent<MultiSelectRectangleDrawer>();
			this.mSelectionDrawer.ResetAndHide();
		}

		public override void OnExit()
		{
			if (this.mInteractionMenu != null)
			{
				this.mInteractionMenu.Hide();
				this.mInteractionMenu = null;
			}
		}

		/// <summary>
		/// Merges the interactions every selected character passes on the target into one entry per
		/// definition. The first character's data becomes the entry and the rest go into
		/// AdditionalData. Returns empty when nothing is selected, or when the target has no
		/// provider and is not terrain.
		/// </summary>
		private static IEnumerable<InteractionDefData> GetPassingInteractions(GameObject target,
			Vector3 hitPoint)
		{
			var interactions = new Dictionary<InteractionDefinition, InteractionDefData>();
			if (Services.CharacterManager.HasAnyCharacterSelected())
			{
				var interactionProviderComponent = InteractionProviderComponent
					.GetInteractionProvider(target);
				if (interactionProviderComponent != null)
				{
					// Interactions are built against the provider's object, which may differ from
					// the collider that was hit.
					target = interactionProviderComponent.gameObject;
					foreach (var character in Services.CharacterManager.GetSelectedCharactersList())
					{
						var interactionData = new InteractionData(character,
							target, Interaction.InteractionPriority.USER_DIRECTED,
							hitPoint);
						List<InteractionDefinition> interactableOnTarget = interactionProviderComponent
							.GetPassingInteractions(interactionData);
						foreach (var definition in interactableOnTarget)
						{
							InteractionDefData data;
							if (interactions.TryGetValue(definition, out data))
							{
								if (data.AdditionalData == null)
									data.AdditionalData = new List<InteractionData>();
								data.AdditionalData.Add(interactionData);
							}
							else
							{
								interactions.Add(definition, new InteractionDefData(definition, interactionData));
							}
						}
					}
				}
				else if (target.tag.Equals(Utils.Tags.Terrain))
				{
					foreach (var character in Services.CharacterManager.GetSelectedCharactersList())
					{
						var interactionData = new InteractionData(character,
							target, Interaction.InteractionPriority.USER_DIRECTED,
							hitPoint);
						var goHere = GlobalGameData.Tuning.GoHere;
						if (goHere.ComprehensiveTest(interactionData))
						{
							InteractionDefData data;
							if (interactions.TryGetValue(goHere, out data))
							{
								if (data.AdditionalData == null)
									data.AdditionalData = new List<InteractionData>();
								data.AdditionalData.Add(interactionData);
							}
							else
							{
								interactions.Add(goHere, new InteractionDefData(goHere, interactionData));
							}
						}
					}
				}
			}
			return interactions.Values;
		}

		/// <summary>
		/// Returns true when the object is selectable or has interactions, so the caller knows
		/// whether to treat this as a mouse exit.
		/// </summary>
		private bool OnMouseOver(GameObject hitObject, Vector3 hitPoint)
		{
			this.mCurrentMouseOverGameObject = hitObject;
			// first test if they can hit the character, and if so, proceed
			// to try to highlight them
			this.mPassingInteractionData = new List<InteractionDefData>(
				GetPassingInteractions(hitObject, hitPoint));
			bool hasPassingInteractions = this.mPassingInteractionData.Count > 0;
			// only change mouse over states if this one can be hit
			if (hasPassingInteractions)
			{
				// Highlight and place the tooltip on the provider object rather than the child
				// collider under the cursor.
				hitObject = this.mPassingInteractionData[0].Data.Target;
			}
			bool canBeSelected = Services.CharacterManager.CanBeSelected(
				Utils.GetObjectIdNoAdd(hitObject));
			if (canBeSelected || hasPassingInteractions)
			{
				if (!hitObject .tag.Equals( Utils.Tags.Terrain))
				{
					Services.HighlightService.SetHighlighted(hitObject);
				}
				else
					Services.HighlightService.RemoveHighlight();
				if (this.mPassingInteractionData.Count == 1)
				{
					Cursor.SetCursor(this.mPassingInteractionData[0].Def.GetCursor(this.mPassingInteractionData[0].Data),
						Vector2.zero, this.mCursorMode);
					// A tooltip is only shown when none is up; the caller resets mTooltipId to 0
					// before calling, so each new target gets a fresh one.
					if (this.mTooltipId == 0)
					{
						string interactionName = this.mPassingInteractionData[0].Def.GetLocalizedName(
							this.mPassingInteractionData[0].Data);
						this.mTooltipId = Services.UI.Tooltip.Show($"Right Click: {interactionName}",
							GetTooltipPosition(hitObject));
					}
				}
				else
				{
					Cursor.SetCursor(hasPassingInteractions
						? GlobalGameData.Tuning.MouseCursorInteractable
						: GlobalGameData.Tuning.MouseCursorSelectable,
						Vector2.zero, this.mCursorMode);
					if (this.mTooltipId == 0)
					{
						this.mTooltipId = hasPassingInteractions
							? Services.UI.Tooltip.Show("Right Click For Available Actions",
								GetTooltipPosition(hitObject))
							: Services.UI.Tooltip.Show("Left Click to Select Character",
								GetTooltipPosition(hitObject));
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Uses the mouse x, but keeps y no higher than two pixels below the target's screen point.
		/// </summary>
		private Vector3 GetTooltipPosition(GameObject target)
		{
			Vector3 mousePos = Input.mousePosition;
			Vector3 targetScreenPos = Utils.GetGameObjectUIScreenPosition(target, Vector3.zero);
			// put the tooltip below the height of th e target
			targetScreenPos.y -= 2;
			// clamp to the smallest y value
			if (mousePos.y > targetScreenPos.y)
				mousePos.y = targetScreenPos.y;
			return mousePos;
		}

		public void OnMouseExit()
		{
			this.mCurrentMouseOverGameObject = null;
			Services.HighlightService.RemoveHighlight();
			Cursor.SetCursor(null, Vector2.zero, this.mCursorMode); // set the cursor back to default
			if (this.mTooltipId != 0)
			{
				Services.UI.Tooltip.Hide(this.mTooltipId);
			}
			this.mTooltipId = 0;
		}

		/// <summary>
		/// Only acts when exactly one interaction applies; with several there is no menu here to
		/// choose from, so nothing is queued.
		/// </summary>
		public static void QueuePassingInteractionOnSelectedCharacters(GameObject hitObject,
			Vector3 hitPoint)
		{
			var passingInteractions = new List<InteractionDefData>(GetPassingInteractions(hitObject, hitPoint));
			if (passingInteractions.Count == 1)
			{
				passingInteractions[0].QueueInteractionOnData();
			}
		}

		public override void Update()
		{
			// calculate the time passed since the start of animation
			long timeNow = Services.DateTime.ReadTimeTicksElapsed;
			long timeSinceEntering = timeNow - this.mStartAnimationTime;
			// For the first sAnimationTime ticks after an interaction, the outline grows from one
			// pixel above the default and then drops back. For example, 50 ticks in gives 3 + 1 +
			// 0.5 = 4.5.
			if (timeSinceEntering < sAnimationTime)
			{
				// if we're in the acitve animation part, use that time to
				// update the object's highlight outline
				float progress = timeSinceEntering / sAnimationTime;
				Services.HighlightService.SetOutlineSize(kDefaultOutlineThickness + 1f + progress);
			}
			else
			{
				Services.HighlightService.SetOutlineSize(kDefaultOutlineThickness);
			}

			// check that the raycast hit something
			RaycastHit raycast;
			var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (!Physics.Raycast(ray, out raycast, 100,
				Utils.LayersMasks.GameObject | Utils.LayersMasks.Terrain))
			{
				Services.UI.AddDebugText(UIService.DebuggerMessageType.MOUSE_OVER_OBJECT,
					"Mouse Raycast hit NOTHING");
				// A drag released here ends, with no spot to select up to.
				if (this.mDraggedFrames > 1 && Input.GetMouseButtonUp(Utils.MouseButtons.Left))
				{
					this.mDraggedFrames = -1;
					this.mSelectionDrawer.ResetAndHide();
				}
				OnMouseExit();
				return;
			}
			bool rightButtonDown = Input.GetMouseButtonDown(Utils.MouseButtons.Right);
			bool rightButtonUp = Input.GetMouseButtonUp(Utils.MouseButtons.Right);
			bool leftButtonDown = Input.GetMouseButtonDown(Utils.MouseButtons.Left);
			bool leftButtonUp = Input.GetMouseButtonUp(Utils.MouseButtons.Left);
			bool tabPressed = Input.GetKey(KeyCode.Tab);
			bool shiftHeld = Input.GetKey(KeyCode.LeftShift)
			              || Input.GetKey(KeyCode.RightShift);

			// if the pointer is over a UI element, just update the mouse over
			// state
			if (EventSystem.current.IsPointerOverGameObject())
			{
				if (this.mDraggedFrames > 1)
				{
					TryDrawRectangleSelection(raycast.point, leftButtonUp, shiftHeld);
				}
				OnMouseExit();
				return;
			}

			Services.UI.AddDebugText(UIService.DebuggerMessageType.MOUSE_OVER_OBJECT,
				"Mouse Raycast hit " + raycast.collider);
			// sort the data that we'll use for any click action
			// get the game object that was hit
			var tag = raycast.collider.tag;
			// Terrain is exempt from the fog check, so move orders still work into fogged ground.
			var terrainHit = tag.Equals("Terrain");
			if (Services.FogOfWar.IsInCompleteFog(raycast.point) && !terrainHit)
			{
				if (this.mDraggedFrames > 1)
				{
					TryDrawRectangleSelection(raycast.point, leftButtonUp, shiftHeld);
				}
				OnMouseExit();
				return;
			}
			// All terrain hits map to one shared object, so the terrain tag check is what forces a
			// re-evaluation on every frame.
			var hitObject = terrainHit
				? Services.UI.DefaultTerrainObject
				: raycast.collider.gameObject;
			var debugStrBuilder = new StringBuilder();
			debugStrBuilder.AppendLine("Object Name: " + hitObject.name);
			debugStrBuilder.AppendLine("Hit Tag: " + tag);

			// Terrain is re-evaluated every frame because GoHere depends on the exact hit point,
			// not just the object.
			if (this.mCurrentMouseOverGameObject != hitObject || terrainHit)
			{
				if (this.mTooltipId != 0)
				{
					Services.UI.Tooltip.Hide(this.mTooltipId);
				}
				this.mTooltipId = 0;
				var selectableOrInteractable = OnMouseOver(hitObject, raycast.point);
				if (!selectableOrInteractable)
				{
					OnMouseExit();
				}
			}
			if (leftButtonDown)
			{
				this.mLeftMouseButtonStartPoint = raycast.point;
				this.mDraggedFrames = 0;
			}
			else if (this.mDraggedFrames >= 0 && !leftButtonUp)
			{
				this.mDraggedFrames++;
			}
			else if (leftButtonUp && this.mDraggedFrames <= 1)
			{
				// A quick click is not a drag.
				this.mDraggedFrames = -1;
			}
			// if the right button down, save the location of the raycast point
			if (rightButtonDown)
			{
				this.mRightButtonDownPoint = raycast.point;
				// Remembered so the release only acts if it lands on the same object.
				this.mRightDownHitInstanceId = hitObject == null ? 0 : hitObject.GetInstanceID();
			}
			// right button + have passing interactions should only be performed if we're
			// still over the interactable object,
			bool hasPassingInteractions = this.mPassingInteractionData.Count > 0;
			if (rightButtonUp && hasPassingInteractions)
			{
				// check that the mouse hasn't moved too far (try to avoid little movements)
				var mouseMoveDist = Vector3.Distance(this.mRightButtonDownPoint, raycast.point);
				// The release must be within 0.2 world units of the press, so a camera drag with
				// the right button does not also issue an order.
				if (mouseMoveDist <= 0.2 && hitObject.GetInstanceID() == this.mRightDownHitInstanceId)
				{
					// if there's only one passing interaction, just queue it
					if (this.mPassingInteractionData.Count == 1)
					{
						this.mPassingInteractionData[0].QueueInteractionOnData();
					}
					else
					{
						Services.UI.InteractionMenu.ShowInteractions(
							this.mPassingInteractionData, Input.mousePosition);
					}

					this.mStartAnimationTime = timeNow;
					Services.HighlightService.SetOutlineSize(kDefaultOutlineThickness + 1f);
				}
			}
			else if (leftButtonDown)
			{
				// hide the interaction menu in the event it's up
				// it also has a timer on it to hide itself
				this.mInteractionMenu.Hide();
				// else, check if the hit object was a character and handle everything with that
				long hitObjectId =
					hitObject == null
						? 0
						: Utils.GetObjectIdNoAdd(hitObject);
				if (Services.CharacterManager.CanBeSelected(hitObjectId))
				{
					// Clicking a character cancels any drag that this same press started.
					this.mDraggedFrames = -1;
					this.mLeftMouseButtonStartPoint = Vector3.zero;
					this.mSelectionDrawer.ResetAndHide();
					if (!shiftHeld)
					{
						Services.CharacterManager.ClearSelectedList();
					}
					bool charExists = Services.CharacterManager.AddToSelectedList(hitObjectId);
					if (charExists
					    && Services.UI.IsDoubleClicking())
					{
						Services.UI.ConsumeDoubleClick();
						GameObject obj = Services.CharacterManager.GetCharacter(hitObjectId);
						Components.Professions.ProfessionType profession = obj
							.GetComponent<ProfessionComponent>()
							.CurrentProfessionType;
						Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
						foreach (long characterId in Services.CharacterManager.GetSelectableCharacterIds())
						{
							if (characterId == hitObjectId)
								continue;
							GameObject character = Services.CharacterManager.GetCharacter(characterId);
							Collider characterCollider = character.GetComponent<Collider>();
							if (!GeometryUtility.TestPlanesAABB(planes, characterCollider.bounds))
								continue;
							ProfessionComponent professionComponent =
								character.GetComponent<ProfessionComponent>();
							if (professionComponent.CurrentProfessionType != profession)
								continue;
							Services.CharacterManager.AddToSelectedList(characterId);
						}
					}
				}
			}
			else if (this.mDraggedFrames > 1)
			{
				TryDrawRectangleSelection(raycast.point, leftButtonUp, shiftHeld);
			}

			var time = Time.realtimeSinceStartup;
			// if we're currently pressing tab
			if (tabPressed)
			{
				// check our included between presses to avoid tab spam. For current implementation
				// this is set to a full second so that the mouse will move over where the Character
				// did before we move on to the next one
				var timeSincePress = time - this.mLastTabSelectionActivationTime;
				// At most one tab step per second while Tab is held; releasing Tab resets the
				// timer, so the next press acts at once.
				if (timeSincePress > 1)
				{
					this.mLastTabSelectionActivationTime = time;
					// enough time has elapsed to get more characters
					List<long> characterIds = Services.CharacterManager.GetSelectableCharacterIds();
					if (characterIds.Count > 1)
					{
						// wrap index
						if (this.mCurrentTabSelectIndex >= characterIds.Count)
						{
							this.mCurrentTabSelectIndex = 0;
						}
						Services.CharacterManager.ClearSelectedList();
						long currentSelectedCharacterId = characterIds[this.mCurrentTabSelectIndex];
						bool charExists = Services.CharacterManager
							.AddToSelectedList(currentSelectedCharacterId);
						if (charExists)
						{
							Services.UI.RequestCameraZoomToTarget(
								Services.CharacterManager.GetCharacter(currentSelectedCharacterId));
							// only increment if the character actually exists
							this.mCurrentTabSelectIndex++;
						}
					}
				}
			}
			else
			{
				this.mLastTabSelectionActivationTime = 0;
			}
		}

		private void TryDrawRectangleSelection(Vector3 worldHitPoint, bool leftButtonUp,
			bool shiftHeld)
		{
			this.mSelectionDrawer.DrawRectangleRelativeToCamera(
				this.mLeftMouseButtonStartPoint, worldHitPoint);
			if (leftButtonUp)
			{
				this.mDraggedFrames = -1;
				this.mLeftMouseButtonStartPoint = Vector3.zero;
				// if the drawn rectangle has a large enough start point
				// go ahead and try to sweep up stuff

				Vector2 size = this.mSelectionDrawer.GetSize();
				// The box is 5 units tall, so characters on slightly uneven ground still overlap
				// it.
				var scale = new Vector3(size.x, 5f, size.y);
				var center = this.mSelectionDrawer.GetCenter();
				// Releases smaller than a 1-unit squared size are treated as clicks and select
				// nothing.
				if (size.sqrMagnitude > 1)
				{
					var halfExtents = scale / 2f;
					// first clear the selected list if you haven't already
					bool clearedList = false;
					var overlaps = Physics.OverlapBox(center, halfExtents,
						this.mSelectionDrawer.transform.rotation, Utils.LayersMasks.GameObject);
					for (int i = 0; i < overlaps.Length; i++)
					{
						Collider hit = overlaps[i];
						long objId = Utils.GetObjectIdNoAdd(hit.gameObject);
						if (!Services.CharacterManager.CanBeSelected(objId)) continue;
						// Without Shift the old selection is cleared once, and only when a
						// selectable character is actually found.
						if (!clearedList)
						{
							if (!shiftHeld)
							{
								clearedList = true;
								Services.CharacterManager.ClearSelectedList();
							}
						}
						Services.CharacterManager.AddToSelectedList(objId);
					}
				}
				this.mSelectionDrawer.ResetAndHide();
			}
		}
	}
}
