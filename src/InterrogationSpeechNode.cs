/*
 * Common base of nodes that speak a line: it holds the text, the staging chosen by index,
 * per-position character animations, the effects to keep running and an event to emit while the
 * node plays, plus the input knob linking it from the previous node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodeEditorFramework;
using ELRENOR;
using Character = ALSATO.Character;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class InterrogationSpeechNode : BaseInterrogationNode
{
    [ConnectionKnob("From", Direction.In, "InterrogationForward", ConnectionCount.Single)]
    public ConnectionKnob inputKnob;

    /// <summary>
    /// Read by position: entry i animates the character placed at staging position i.
    /// </summary>
    [SerializeField] protected List<interrogationAnimation> characterAnimations;

    public List<AnimationClip> currentClips;

    [SerializeField]
    [HideInInspector]
    protected int selectedSetup;

    protected InterrogationSetupNode.charactersInStaging selectedStaging;

    public string textToDisplay = "";

    [SerializeField]
    public bool animateTextApparition = true;

    [Serializable]
    public struct interrogationAnimation
    {
        public Character character;
        public List<AnimationClip> clips;
        public List<AnimationClip> clipsNoMouth;
    }

    [SerializeField]
    public List<InterrogationVFX> Vfxs;
    
    [SerializeField]
    public EventSource singleEvent;

 

    public List<interrogationAnimation> GetCharacterAnimations()
    {
        return characterAnimations;
    }

    public string SelectedStagingName()
    {
        // Resolves the name through the parent canvas's setup node, so selectedSetup must fall
        // inside that node's staging list.
        return GetParentCanvas().GetSetupNode().GetStagingNames()[selectedSetup];
    }

    public int GetStagingIndex()
    {
        return selectedSetup;
    }

    protected override void OnCreate()
    {
        // Each new node starts with an empty effect list, so the manager can test membership
        // without a null check.
        Vfxs = new List<InterrogationVFX>();
        base.OnCreate();
    }
}
