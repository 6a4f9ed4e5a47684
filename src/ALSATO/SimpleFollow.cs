/*
 * Moves this object to its anchor every frame, in edit mode as well, either on all axes or on one
 * axis with the other two pinned to stored values. It then adds an offset, either as given or
 * rotated by the anchor's rotation.
 */
using UnityEngine;

namespace ALSATO
{
[ExecuteInEditMode]
public class SimpleFollow : MonoBehaviour
{
	public enum AxisFollow
	{
		All,
		X,
		Y,
		Z
	}

	public Transform anchor;

	public Vector3 offset;

	[Tooltip("Should the offset be dependant on the anchor rotation ?")]
	public bool rotationOffset;

	public AxisFollow axisFollow;

	/// <summary>
	/// Supplies the coordinates of the two axes that are not followed in the X, Y and Z modes; the
	/// result is applied as a world position.
	/// </summary>
	public Vector3 localPosOnLockedAxis;
	
	void Update ()
	{
		if (anchor)
		{
			Vector3 newPosition = transform.localPosition;
			Vector3 anchorPosition = anchor.position;

			switch (axisFollow)
			{
				case AxisFollow.All:
					newPosition = anchor.position;
					break;
				case AxisFollow.X:
					newPosition.x = anchorPosition.x;
					newPosition.y = localPosOnLockedAxis.y;
					newPosition.z = localPosOnLockedAxis.z;
					break;
				case AxisFollow.Y:
					newPosition.x = localPosOnLockedAxis.x;
					newPosition.y = anchorPosition.y;
					newPosition.z = localPosOnLockedAxis.z;
					break;
				case AxisFollow.Z:
					newPosition.x = localPosOnLockedAxis.x;
					newPosition.y = localPosOnLockedAxis.y;
					newPosition.z = anchorPosition.z;
					break;
			}

			// Apply Offset
			newPosition += rotationOffset? anchor.rotation * offset : offset;
			
			// Example: anchor at (2,0,0), mode X, locked axes (0,1,5) and an offset of (0,0,1)
			// with no rotation give (2,1,6).
			transform.position = newPosition;
		}
	}
}
}
