/*
 * On enable, copies its bodyType into every ColdReading_ElementPosition found on itself or its
 * children.
 */
using UnityEngine;
using ALSATO;

public class ColdReading_BodyType : MonoBehaviour
{
    public CharacterBodyType bodyType;

    void OnEnable()
    {
        foreach (ColdReading_ElementPosition element in GetComponentsInChildren<ColdReading_ElementPosition>())
        {
            element.bodyType = bodyType;
        }
    }
}
