/*
 * Test states declared from NotStarted to Exited; NotStarted is the zero default.
 */
using UnityEngine;

namespace Assets.Scripts.AutoTest
{
	public enum TestStatus
	{
		NotStarted,
		SettingUp,
		Running,
		Done,
		TearingDown,
		Exited
	}
}
