/*
 * When this molecule enters a trigger with a MoleculeDestination of the same elementId, it reports
 * a correct answer to the window found on enable. It then shows the final molecule, hides its
 * shadow and destroys the moving part.
 */
using UnityEngine;
using ALSATO.MiniGames.Molecules;

public class Molecule : MonoBehaviour
{
	public int elementId;

	[SerializeField]
	private Transform molecule;
	[SerializeField]
	private GameObject moleculeToShow;
	[SerializeField]
	private GameObject moleculeShadow;
	[SerializeField]
	public GameObject glow;

	private MoleculesMinigameWindow moleculeWindow;

	private void OnEnable(){
		moleculeWindow = FindObjectOfType<MoleculesMinigameWindow>();
	}

	private void OnTriggerEnter(Collider other){
		var destination = other.GetComponent<MoleculeDestination>();
		if (destination && destination.elementId == elementId){
			moleculeWindow.OnGameCorrect();
				
			moleculeToShow.SetActive(true);
			moleculeShadow.SetActive(false);

			Destroy(molecule.gameObject);
		}
	}
}
