/*
 * Edit-mode singleton holding references for previewing stagings and characters; it declares only
 * fields.
 */
using ALSATO;
using NodeEditorFramework.Utilities;
using ELRENOR;
using UnityEngine;


[ExecuteInEditMode]
public class InterrogationPreviewer : Singleton<InterrogationPreviewer>
{
    private GameObject stagingPreviewRoot;
    private InterrogationManager manager;
    private Character[] characterPreviews;
}
