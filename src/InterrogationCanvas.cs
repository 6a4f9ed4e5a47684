/*
 * Defines the node-editor canvas type for interrogation graphs. It looks up the setup node once
 * and caches it. It marks interrogation nodes as needing a save when they change, and clears that
 * flag on ordinary saves. For traversal, it resolves the node connected to a given output port. A
 * static display mode, switched by two editor context-menu entries, is shared by all canvases.
 */
using System.Linq;
using NodeEditorFramework;
using UnityEngine;

[NodeCanvasType("Interrogation Canvas")]
public class InterrogationCanvas : NodeCanvas
{
	public string Name = "Interrogation";
	
	public override string canvasName {  get { return "Interrogation"; } }


	#region SetupNode
	private InterrogationSetupNode _setupNode;

	public InterrogationSetupNode GetSetupNode()
	{
		// The search runs again whenever the cached reference is null or a destroyed Unity object,
		// since the check uses Unity object truthiness.
		if (!_setupNode)
			_setupNode = (InterrogationSetupNode)nodes.FirstOrDefault(x => x is InterrogationSetupNode);

		return _setupNode;
	}
	#endregion

	public enum eDisplayMode { all, dialogsOnly };

	public static eDisplayMode DisplayMode = eDisplayMode.all;

	public override void OnBeforeSavingCanvas(string path = "")
	{
		// Saves to a path containing LastSession keep the needsSaving flags. Any other path, or an
		// empty one, marks the nodes clean.
		if (string.IsNullOrEmpty(path) || !path.Contains("LastSession"))
		{
			foreach (Node node in nodes)
			{
				var interrogationNode = node as BaseInterrogationNode;

				if (interrogationNode)
				{
					interrogationNode.needsSaving = false;
				}
			}
		}

		base.OnBeforeSavingCanvas(path);
	}

	#region Canvas Functions

	// Called when a node was changed internally (For Code-Nodes as reference to the changes).
	public void OnNodeChange(Node node)
	{
		var interrogationNode = node as BaseInterrogationNode;
		if (interrogationNode)
		{
			interrogationNode.needsSaving = true;
		}
		base.OnNodeChange(node);
	}
	#endregion

	#region Node Traversal Functions

	public BaseInterrogationNode GetNextNode(BaseInterrogationNode fromNode, int index = -1)
	{
		// index defaults to -1; how that value is handled is up to the node's OutputPort.
		ConnectionPort nextKnob = fromNode.OutputPort(index);

		if (nextKnob)
		{
			BaseInterrogationNode nextNode = fromNode.getTargetNode(nextKnob);

			if (nextNode)
			{
				return nextNode;
			}
			else
			{
				Debug.Log("nextNode is null");
			}
		}
		else
		{
			Debug.Log("nextKnob is null");
		}
		// Returns null both when the port is missing and when nothing is connected to it, so
		// callers must check the result.
		return null;
	}

	#endregion

	#region ContextEntryFunctions

#pragma warning disable
	[ContextEntry(ContextType.Editor, "View/All")]
	static void ViewAll(NodeEditorInputInfo inputInfo)
	{
		DisplayMode = eDisplayMode.all;
	}

	[ContextEntry(ContextType.Editor, "View/Dialog only")]
	static void ViewDialogOnly(NodeEditorInputInfo inputInfo)
	{
		DisplayMode = eDisplayMode.dialogsOnly;
	}

#pragma warning disable
	#endregion
}
