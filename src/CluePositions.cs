/*
 * Holds an inspector-assigned array of Transforms, public to other components.
 */
using UnityEngine;

public class CluePositions : MonoBehaviour
{
    public Transform[] cluePositions;
}
