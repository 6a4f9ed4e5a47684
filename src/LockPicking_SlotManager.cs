/*
 * Gives every slot in the scene a random z rotation. Angles within 40 degrees of -90 are rejected,
 * as are angles within 40 degrees of any angle already placed. After more than 50 such checks, the
 * current candidate is accepted as it is.
 */
using UnityEngine;
using System.Collections.Generic;

public class LockPicking_SlotManager : MonoBehaviour
{
    private LockPicking_Slot[] slots;
    private float angle;
    [SerializeField]
    private List<float> angles = new List<float>();

    private void OnEnable() {
        slots = FindObjectsOfType<LockPicking_Slot>();
        angles.Clear();
        foreach (var item in slots) {

            bool validAngle = false;
            int i = 0;
            while (!validAngle) {
                // Integer overload, so candidates are whole degrees from -180 to 179.
                angle = Random.Range(-180, 180);

                if (Mathf.Abs(angle + 90) > 40) {
                    validAngle = true;
                    foreach (var angle in angles) {
                        if (AngleDistance(angle) < 40) validAngle = false;
                    }

                    i++;
                    if (i > 50) break;
                }
            }
            angles.Add(angle);
            item.transform.rotation = Quaternion.Euler(0, 0, angle);
        }

    }

    private float AngleDistance(float _angle) {
        // Compares against the current candidate field and wraps across ±180; for example, 170 and
        // -170 give 20.
        float _angle2 = angle;

        if (Mathf.Abs(_angle - _angle2) > 180) {
            if (_angle2 > 0) {
                _angle2 -= 360;
            }
            else {
                _angle2 += 360;
            }
        }
        return Mathf.Abs(_angle - _angle2);
    }
}
