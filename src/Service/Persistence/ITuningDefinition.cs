/*
 * Implementers report their asset path as a string through GetAssetPath.
 */
using UnityEngine;

namespace Assets.Scripts.Service.Persistence
{
	public interface ITuningDefinition
	{
		string GetAssetPath();
	}
}
