/*
 * Scene component that holds a reference to an interrogation node canvas.
 */
using NodeEditorFramework;
using UnityEngine;

public class InterrogationDataContainer : MonoBehaviour
{
  [SerializeField] public InterrogationCanvas interrogationCanvas;
}
