/*
 * On Awake, creates one child row from StatPrefab for each entry in StatsToDisplay and keeps the
 * rows in mStatsRow, in the same order; no values are written into them here.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Stats;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets
{
	public class StatDisplayWidget : MonoBehaviour
	{
		public StatisticComponent.StatType[] StatsToDisplay;
		public GameObject StatPrefab;

		private GameObject[] mStatsRow;

		private void Awake()
		{
			mStatsRow = new GameObject[StatsToDisplay.Length];
			for (int i = 0; i < mStatsRow.Length; i++)
			{
				mStatsRow[i] = Instantiate(StatPrefab, transform);
			}
		}
	}
}
