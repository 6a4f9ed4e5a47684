/*
 * Speech node with a single output knob: any choice index is ignored with a warning and the same
 * knob is returned, and ToString gives the node's raw, unlocalized text.
 */
using UnityEngine;
using NodeEditorFramework;
using ELRENOR;
using UnityEngine.Serialization;

[Node(false, "Interrogation/InterrogationNode")]
public class InterrogationNode : InterrogationSpeechNode
{
    private const string ID = "InterrogationNode";
    public override string GetID => ID;
    
    /// <summary>
    /// Multi allows several links, though getTargetNode follows just the first.
    /// </summary>
    [ConnectionKnob("To", Direction.Out, "InterrogationForward", ConnectionCount.Multi)]
    public ConnectionKnob outputKnob;
    
    public override string ToString()
    {
        return textToDisplay;
    }

    public override ConnectionPort OutputPort(int index = -1)
    {
        if (index != -1)
            Debug.LogWarning("Calling next knob with an index value in InterrogationNode");

        return outputKnob;
    }

   [SerializeField]
   [HideInInspector]
   private bool refreshStaging;
}
