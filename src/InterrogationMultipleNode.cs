/*
 * Speech node that offers the player several options: option texts are localized for the choice
 * UI, and a choice index selects the matching dynamic output port toward the next node.
 */
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework;
using ELRENOR;
using System;
using System.Linq;

[Node(false, "Interrogation/MultipleNode")]
public class InterrogationMultipleNode : InterrogationSpeechNode
{
    private const string ID = "InterrogationMultipleNode";
    public override string GetID => ID;
    
    /// <summary>
    /// Describes an output knob of the forward connection type on the right side, titled "Next
    /// Node".
    /// </summary>
    ValueConnectionKnobAttribute dynaCreationAttribute = new ValueConnectionKnobAttribute("Next Node", Direction.Out, "InterrogationForward", NodeSide.Right);
    
    [SerializeField]
    private List<DataHolderForOption> _options;
    
    [Serializable]
    private class DataHolderForOption
    {
        public string OptionDisplay;
    }

    public string[] GetAllChoicesTexts()
    {
        // The returned texts follow the order of _options.
        string[] res = new string[_options.Count];
        for (int i = 0; i < _options.Count; i++)
        {
            res[i] = _options[i].OptionDisplay.Localize();
        }

        return res;
    }

    /// <summary>
    /// -1, the call without a choice, has no port here, so a warning is logged and null returned;
    /// other indices go straight into dynamicConnectionPorts and must be in range.
    /// </summary>
    public override ConnectionPort OutputPort(int index)
    {
        if (index == -1)
        {
            Debug.LogWarning("Received negative index in multiple choice");
            return null;
        }

        return dynamicConnectionPorts[index];
    }

    private void IssueEditorCallBacks()
    {
        // Notifies the editor about the port at the position of the last option.
        NodeEditorCallbacks.IssueOnAddConnectionPort(dynamicConnectionPorts[_options.Count - 1]);
    }

    public List<string> GetAllOptions()
    {
        return _options.Select(option => option.OptionDisplay).ToList();
    }
}
