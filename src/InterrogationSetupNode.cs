/*
 * Start node of an interrogation graph: it stores the stagings and, for each one, the characters
 * standing in it, plus node colors. The manager reads these lists to instantiate every staging and
 * character before the first speech node, and speech nodes refer to stagings by index into them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NodeEditorFramework;
using ELRENOR;
using Character = ALSATO.Character;
using Object = UnityEngine.Object;

[Node(false, "Interrogation/SetupNode")]
public class InterrogationSetupNode : BaseInterrogationNode
{
    private const string ID = "InterrogationSetupNode";
    public override string GetID => ID;

    [SerializeField] private List<InterrogationStaging> stagings;

    [Serializable]
    public class charactersInStaging
    {
        public InterrogationStaging staging;
        public List<Character> characters;
        /// <summary>
        /// Colors for simple and multiple nodes tied to this staging; the defaults are a light and
        /// a darker grey.
        /// </summary>
        public Color simpleNodeColor = new Color(.75f,.75f,.75f,1f);
        public Color multipleNodeColor = new Color(.5f,.5f,.5f,1f);
    }

    [SerializeField]
    [HideInInspector]
    private List<charactersInStaging> charactersInStagings;

    /// <summary>
    /// Serialized lists can come back null, so they are created empty before the character list is
    /// rebuilt.
    /// </summary>
    private void OnEnable()
    {
        if (charactersInStagings == null)
        {
            charactersInStagings = new List<charactersInStaging>();
        }

        if (stagings == null)
        {
            stagings = new List<InterrogationStaging>();
        }
        characters = new List<Character>();
        ListCharacters();
    }

    private List<Character> characters;

    public charactersInStaging GetCharactersInStaging(string stagingName)
    {
        // Matches by the staging object's name; returns null when nothing matches, and the first
        // match wins if names repeat.
        return charactersInStagings.Find(c => c.staging.name == stagingName);
    }

    public List<charactersInStaging> GetAllCharactersInStaging()
    {
        return charactersInStagings;
    }

    [ConnectionKnob("To", Direction.Out, "InterrogationForward", ConnectionCount.Multi)]
    public ConnectionKnob outputKnob;
    public InterrogationStaging[] GetStagings()
    {
        return stagings.ToArray();
    }
    
    /// <summary>
    /// Names keep the order of stagings; SelectedStagingName indexes this array with the same
    /// selectedSetup the manager uses for charactersInStagings.
    /// </summary>
    public string[] GetStagingNames()
    {
        string[] stagingNames = new string[stagings.Count];
        for (int i = 0; i < stagings.Count; i++)
        {
            stagingNames[i] = stagings[i].name;
        }

        return stagingNames;
    }

    /// <summary>
    /// Collects distinct characters across all stagings in first-seen order, so a character
    /// appearing in two stagings is listed once and gets one instance in the manager.
    /// </summary>
    private void ListCharacters()
    {
        characters.Clear();
        
        foreach (var charactersInStaging in charactersInStagings)
        {
            foreach (var character in charactersInStaging.characters)
            {
                if (!characters.Contains(character))
                {
                    characters.Add(character);
                }
            }
            
        }
    }

    public List<Character> GetAllCharacters()
    {
        // Rebuilt on every call so edits to the staging lists show up; callers receive the shared
        // list, not a copy.
        ListCharacters();
        return characters;
    }
    
    public override ConnectionPort OutputPort(int index = -1)
    {
        if (index != -1)
            Debug.LogWarning("Calling next knob with an index value in InterrogationSetupNode");

        return outputKnob;
    }

    public override string ToString()
    {
        return "Setup node";
    }
}
