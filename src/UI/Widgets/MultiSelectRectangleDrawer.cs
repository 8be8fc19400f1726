/*
 * Draws a multi-select rectangle flat on the ground, aligned with the camera's heading. The two
 * corner points are transformed by the inverse of a matrix holding only the camera's yaw, so their
 * x and z follow the camera's right and forward axes. The smaller and larger values then give the
 * sides. The sprite is sized from those sides and positioned back through the same matrix. The
 * top-left corner and the world-space center are stored for the getters to return after a draw;
 * ResetAndHide only disables the renderer.
 */
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.UI.Widgets
{
	public class MultiSelectRectangleDrawer : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer m_RectangleSpriteRenderer;

		private Vector3 mTopLeft = Vector3.zero;
		private Vector3 mRotatedCenter = Vector3.zero;

		public void DrawRectangleRelativeToCamera(Vector3 point1, Vector3 point2)
		{
			float left;
			float top;
			float right;
			float bottom;

			Transform mainCameraTransform = Camera.main.transform;
			// Only yaw is used, so the rectangle stays level whatever the camera's pitch.
			Quaternion rotation = Quaternion.Euler(0,mainCameraTransform.eulerAngles.y,0);
			Matrix4x4 matrix = Matrix4x4.TRS(mainCameraTransform.position, rotation, Vector3.one);
			Matrix4x4 inversedMatrix = matrix.inverse;
			Vector3 position2Rotated = inversedMatrix * point2;
			Vector3 position1Rotated = inversedMatrix * point1;
			// Sides are sorted so the drag direction does not matter.
			if (position1Rotated.x < position2Rotated.x)
			{
				left = position1Rotated.x;
				right = position2Rotated.x;
			}
			else
			{
				left = position2Rotated.x;
				right = position1Rotated.x;
			}

			// Top is the larger z, farther along camera forward; for example, z values 2 and 7
			// give top 7 and bottom 2.
			if (position1Rotated.z > position2Rotated.z)
			{
				top = position1Rotated.z;
				bottom = position2Rotated.z;
			}
			else
			{
				top = position2Rotated.z;
				bottom = position1Rotated.z;
			}

			mTopLeft = new Vector3(left, 0.05f, top);
			
			Transform meTransform = transform;

			m_RectangleSpriteRenderer.enabled = true;
			m_RectangleSpriteRenderer.color = GlobalGameData.Tuning.FriendlyFactionColor;
			// Width along x and depth along z, never negative because of the sorting above.
			m_RectangleSpriteRenderer.size = new Vector2(right - left, top - bottom);

			// Worked example: left 1, top 7 and size (4, 5) give a center of (3, 0.5, 4.5) before
			// the matrix is applied.
			Vector3 meshCenter = new Vector3(left + (m_RectangleSpriteRenderer.size.x/2), 0.5f, top - (m_RectangleSpriteRenderer.size.y/2));
			mRotatedCenter = matrix * meshCenter;
			
			meTransform.position = matrix * mTopLeft;
			meTransform.rotation = rotation;
		}

		public Vector2 GetSize()
		{
			return m_RectangleSpriteRenderer.size;
		}

		public Vector3 GetCenter()
		{
			return mRotatedCenter;
		}

		public void ResetAndHide()
		{
			m_RectangleSpriteRenderer.enabled = false;
		}

		public Vector3 GetTopLeft()
		{
			return mTopLeft;
		}
	}
}
