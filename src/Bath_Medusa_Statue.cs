/*
 * On enable, removes the statue's LevelVisibility component and activates the statue.
 */
using ALSATO;
using UnityEngine;

public class Bath_Medusa_Statue : MonoBehaviour
{
    [SerializeField] private GameObject statue;

    private void OnEnable()
    {
        Destroy(statue.GetComponent<LevelVisibility>());
        statue.SetActive(true);
    }
}
