/*
 * Keeps at most one highlighted object and draws an outline around its renderers, coloured by how
 * its faction regards the player's faction. Setting a new object first clears the previous
 * outline. The UI is told about every change, and a delayed global event announces it.
 */
using Assets.Scripts.Components;
using static Assets.Scripts.Service.Utils;
using cakeslice;
using UnityEngine;

namespace Assets.Scripts.Service
{
	[DisallowMultipleComponent]
	public class HighlightService : MonoBehaviour, IService
	{
		public OutlineEffect mOutLineEffectCamera;

		private GameObject mHighlightedObject;

		public GameObject HighlightedObject
		{
			get { return mHighlightedObject; }
		}

		public void ServiceInit()
		{
		}

		public void ServiceStart()
		{
		}

		public GameObject GetHighlightedObject()
		{
			return mHighlightedObject;
		}

		public void SetHighlighted(GameObject newHighlighted)
		{
			// Selecting the object that is already highlighted only notifies the UI again; the
			// outline does not change and no event is raised.
			if (newHighlighted == mHighlightedObject)
			{
				Services.UI.OnHighlighted(mHighlightedObject);
				return;
			}

			RemoveHighlight();

			mHighlightedObject = newHighlighted;
			FactionManager.FactionReaction reaction = Services.Factions.GetFactionReaction(mHighlightedObject, Services.Factions.PlayerFactionType);
			// HOSTILE, NEUTRAL and FRIENDLY (-1, 0, 1) become colour indices 0, 1 and 2.
			int outlineColorIndex = ((int)reaction) + 1;
			Renderer[] renderers = mHighlightedObject.GetComponentsInChildren<Renderer>();

			foreach ( Renderer r in renderers)
			{
				// exclude particles for now
				if (r is ParticleSystemRenderer) 
				{
					continue;
				}

				if (r is SpriteRenderer)
				{
					continue;
				}

				if (r.gameObject.layer == Layers.IgnoreRaycast)
				{
					continue;
				}

				// An Outline component is added only once and afterwards just enabled or disabled,
				// so repeated highlighting reuses it.
				cakeslice.Outline outline = r.gameObject.GetComponent<cakeslice.Outline>();
				if (outline == null)
				{
					outline = r.gameObject.AddComponent<cakeslice.Outline>();
				}

				outline.enabled = true;
				outline.color = outlineColorIndex;
			}

			Services.UI.OnHighlighted(mHighlightedObject);
			Services.EventsManager.TriggerDelayedEvent(Events.GlobalEventType.kHighlightedObjectChanged);
		}

		public void SetOutlineSize(float size)
		{
			mOutLineEffectCamera.lineThickness = size;
		}
		public void RemoveHighlight()
		{
			// Outlines are disabled, not removed; the UI notice and the event go out even when
			// nothing was highlighted.
			if (mHighlightedObject != null)
			{
				foreach (Outline outline in mHighlightedObject.GetComponentsInChildren<Outline>())
				{
					outline.enabled = false;
				}
			}

			mHighlightedObject = null;
			Services.UI.OnHighlighted(null);
			Services.EventsManager.TriggerDelayedEvent(Events.GlobalEventType.kHighlightedObjectChanged);
		}
	}
}
