/*
 * Dialog contract with two calls, Show and Close, neither taking arguments.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Widgets
{
	public interface IDialog
	{
		void Show();

		void Close();
	}
}
