/*
 * Implementers supply a route destination point and whether it should be displayed.
 */
using UnityEngine;

namespace Assets.Scripts.Interactions
{
	public interface IDisplayRouteDestination
	{
		Vector3 GetRouteDestination();
		bool ShouldDisplayRouteDestination();
	}
}
