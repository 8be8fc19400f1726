/*
 * Shows a selection ring and health bar over the object that owns the headline. It listens for
 * selection, focus and highlight changes, and each event recomputes visibility: the display shows
 * when the object is selected or highlighted, with the ring only when selected. While visible,
 * OnUpdate colors the ring and health fill each frame by the object's faction reaction toward the
 * player. It also sizes the bar from the health motive.
 */
using Assets.Scripts.Components.Headlines;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    public class SelectionDisplayComponent : HeadlineComponent, IGlobalEventHandler
    {
        public SpriteRenderer SelectionSprite;
        public Sprite FocusedSpriteImage;
        public Sprite SelectedSpriteImage;

        public SpriteRenderer HealthFG;
        public SpriteRenderer HealthBG;
        public float HealthSegmentWidth = 0.14f;
        public float HealthSegmentHeight = 0.32f;
        public float TwoHealthPixelWidth = 0.02f;

        void Start()
        {
            Services.EventsManager.AddListener(GlobalEventType.kCharacterSelectChanged, gameObject);
            Services.EventsManager.AddListener(GlobalEventType.kSelectedFocusCharacterChanged, gameObject);
            Services.EventsManager.AddListener(GlobalEventType.kHighlightedObjectChanged, gameObject);
            // The first call syncs the display with the selection state at startup; OnEvent reads
            // neither argument.
            OnEvent(GlobalEventType.kCharacterSelectChanged, null);
        }

        private GameObject RepresentativeObject
        {
            // The headline instance is a direct child of the represented object, because
            // HeadlineManagerComponent instantiates it under its own transform.
            get { return transform.parent.gameObject; }
        }

        public override void SetVisible(bool isVisible)
        {
            base.SetVisible(isVisible);
        }

        private void ChooseAndSetSelectionColor()
        {
            long objectId = Utils.GetObjectId(RepresentativeObject);
            var reaction = Services.Factions.GetFactionReaction(Services.Factions.PlayerFactionType, Services.Factions.GetFaction(RepresentativeObject));
            Color color = Color.white;

            // Any other reaction keeps the ring and health fill white.
            switch (reaction)
            {
                case FactionManager.FactionReaction.FRIENDLY:
                    color = GlobalGameData.Tuning.FriendlyFactionColor;
                    break;
                case FactionManager.FactionReaction.NEUTRAL:
                    color = GlobalGameData.Tuning.NeutralFactionColor;
                    break;
                case FactionManager.FactionReaction.HOSTILE:
                    color = GlobalGameData.Tuning.HostileFactionColor;
                    break;
            }

            // The focused character gets the focused sprite; other selected characters get the
            // selected sprite.
            SelectionSprite.sprite = Services.CharacterManager.IsFocus(objectId) ? FocusedSpriteImage : SelectedSpriteImage;
            SelectionSprite.color = color;
            HealthFG.color = color;
        }



        public void OnEvent(GlobalEventType eventType, BaseEventData eventData)
        {
            // All three event types are handled the same way, by recomputing from the current
            // selection and highlight state.
            bool isSelected = Services.CharacterManager.IsSelected(Utils.GetObjectId(RepresentativeObject));
            bool isHighlighted = (Services.HighlightService.HighlightedObject == RepresentativeObject);

            // A highlighted but unselected object shows only the health bar, without the ring.
            SelectionSprite.gameObject.SetActive(isSelected);
            if (!isSelected && !isHighlighted)
            {
                SetVisible(false);
            }
            else
            {
                SetVisible(true);
            }
        }

        protected override void OnUpdate()
        {
            if (IsVisible)
            {
                ChooseAndSetSelectionColor();

                MotiveComponent motives = RepresentativeObject.GetComponent<MotiveComponent>();
                if (motives != null)
                {
                    var healthMotive = motives.GetMotiveData(Motives.Motive.HEALTH);
                    if (healthMotive != null)
                    {
                        // Do HP capping - assumes that each full DisplayBar health segment has a value of 10.
                        int numFullSegments = Mathf.CeilToInt(healthMotive.MaxValueWithOverride / 10.0f);
                        // For a max health of 35, ceil(3.5) gives 4 segments, so the bar is 4 *
                        // 0.14 + 0.02 = 0.58 wide with default tuning.
                        float fullBarWidth = (numFullSegments * HealthSegmentWidth + TwoHealthPixelWidth);
                        HealthBG.size = new Vector2(fullBarWidth, HealthSegmentHeight);

                        // Now set current HP
                        float healthPercent = healthMotive.Value / healthMotive.MaxValueWithOverride;
                        // At 14 of 35 health, 0.4 of the 0.56 inner width plus 0.02 gives 0.244.
                        // At zero health the fill still keeps the TwoHealthPixelWidth sliver.
                        float fillBarWidth = ((fullBarWidth - TwoHealthPixelWidth) * healthPercent) + TwoHealthPixelWidth;

                        HealthFG.size = new Vector2(fillBarWidth, HealthSegmentHeight);
                        float halfWidth = fullBarWidth / 2.0f;
                        // The offset 0.122 - 0.29 = -0.168 puts the fill's left edge at -0.29, the
                        // same as the background's, when both sprites are pivoted at their centre.
                        // The small z offset separates the fill from the background in depth.
                        HealthFG.transform.localPosition = new Vector3((fillBarWidth / 2.0f) - halfWidth, 0.0f, +0.01f);
                    }
                }
            }

        }

    }
}
