/*
 * Handler receives a GlobalEventType with Unity BaseEventData; extending IEventSystemHandler lets
 * Unity's ExecuteEvents target it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Service.Events
{
	public interface IGlobalEventHandler : IEventSystemHandler
	{
		void OnEvent(GlobalEventType eventType, BaseEventData eventData);
	}
}
