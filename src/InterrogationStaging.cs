/*
 * Scene setup for one shot: a camera whose field of view can be scaled for the screen, and an
 * ordered list of slots where characters stand. The manager parents characters to these slots by
 * index, and the preview method fills every slot with a fresh copy of the given characters.
 */
using System.Collections.Generic;
using ALSATO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RDG;
using System.Linq;
using ELRENOR;
using Debug = UnityEngine.Debug;

public class InterrogationStaging : ELRENORMono
{
    [SerializeField]
    private Camera camera;

    [SerializeField]
    private List<GameObject> characterPositions;

    public int NumberOfPositions()
    {
        // Zero when the list is unassigned.
        return characterPositions?.Count ?? 0;
    }

    public Transform GetTransformAt(int index)
    {
        return characterPositions[index].transform;
    }

    /// <summary>
    /// Multiplies the current value, so calling it twice on one instance applies the factor twice.
    /// </summary>
    public void ApplyFOVMultplier(float fovMutliplier)
    {
        camera.fieldOfView *= fovMutliplier;
    }
    public Character[] InstantiateCharactersPreview(Character[] characters)
    {
        // Preview needs exactly one character per slot; on a mismatch it logs and returns null.
        if (characters.Count() != NumberOfPositions())
        {
            Debug.LogWarning("Cannot preview characters as the number of characters is different from the number of positions");
            return null;
        }

        Character[] characterInstances = new Character[characters.Count()];
            
            
        for (int i = 0; i < characterPositions.Count; i++)
        {
            GameObject characterInstance = Instantiate(characters[i].gameObject);
            // DontSave keeps the preview copies out of saved scenes.
            characterInstance.hideFlags = HideFlags.DontSave;
            characterInstance.name = characters[i].gameObject.name;
            characterInstance.transform.SetParent(characterPositions[i].transform);
            characterInstance.transform.localPosition = Vector3.zero;
            characterInstance.transform.localRotation = Quaternion.identity;
            characterInstance.transform.localScale = Vector3.one;
            characterInstances[i] = characterInstance.GetComponent<Character>();
        }

        return characterInstances;
    }
}
