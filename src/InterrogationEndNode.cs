using ALSATO;
using NodeEditorFramework;
using ELRENOR;
using UnityEngine;

[Node(false, "Interrogation/EndNode")]
public class InterrogationEndNode : BaseInterrogationNode
{
    private const string ID = "InterrogationEndNode";
    public override string GetID => ID;

    [ConnectionKnob("From", Direction.In, "InterrogationForward", ConnectionCount.Single)]
    public ConnectionKnob inputKnob;

    public override ConnectionPort OutputPort(int index = -1)
    {
        //There shouldn't be any output port in this scenario and even if it happens to be looked for.
        return null;
    }
}
