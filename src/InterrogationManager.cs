/*
 * Runs an interrogation at play time: it reads the setup node of the canvas held by the scene's
 * InterrogationDataContainer, instantiates the stagings and characters it lists, then walks the
 * node graph one speech node at a time. StartInterrogationCanvas performs the setup and plays the
 * node after the setup node. After that, PlayNextNode advances with a choice index or -1, and
 * while a line is still being revealed a call with -1 only asks the text coroutine to finish. Each
 * speech node activates its staging, places and animates characters, shows a localized subtitle,
 * sets up choices, syncs effects and emits its event. Reaching an end node marks the level result
 * finished and saves it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ALSATO;
using ELRENOR;
using ELRENOR.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class InterrogationManager : Singleton<InterrogationManager>
{

    private ALSATO.Level level;
    
    public InterrogationDataContainer InterrogationDataContainer
    {
        get
        {
            if (!_interrogationDataContainer)
            {
                _interrogationDataContainer = FindObjectOfType<InterrogationDataContainer>();
            }
            return _interrogationDataContainer;
        }
    }
    private InterrogationDataContainer _interrogationDataContainer;

    [SerializeField]
    private Canvas GUICanvas;

    public InterrogationCanvas InterrogationCanvas => InterrogationDataContainer.interrogationCanvas;

    private InterrogationSetupNode _setupNode;
    
    /// <summary>
    /// Cached after the first successful lookup; while the canvas or its setup node is missing,
    /// every access logs a warning and looks again.
    /// </summary>
    private InterrogationSetupNode SetupNode
    {
        get
        {
            if (_setupNode == null)
            {
                InterrogationCanvas ic = InterrogationCanvas;
                if (ic)
                {
                    _setupNode = ic.GetSetupNode();
                }
                else
                {
                    Debug.LogWarning("Interrogation Canvas has not been set in Interrogation Manager");
                }
                if (ic && !_setupNode)
                {
                    Debug.LogWarning("Interrogation Canvas has no setup node");
                }
            }
            return _setupNode;
        }
    }
    
    [SerializeField]
    public TextMeshProUGUI subtitleText;
    
    [SerializeField]
    private bool animateTextApparition;
    
    [SerializeField]
    [ConditionalHideFunction("ShouldAnimateText",true)]
    private int timePerCharacter;
    
    [SerializeField]
    [ConditionalHideFunction("ShouldAnimateText",true)]
    private int extraPauseOnFullStop;
    
    private Coroutine textAnimationCoroutine;

    [SerializeField] private InterrogationChoiceManager choiceManager;

    /// <summary>
    /// Creates the root that holds staging instances the first time, resets the UI to a hidden,
    /// empty state, and subscribes to game events; each subscription is tied to this object so
    /// OnDisable can remove them all at once.
    /// </summary>
    private void OnEnable()
    {
        if (!stagingRoot)
        {
            stagingRoot = new GameObject();
            stagingRoot.transform.SetParent(transform,false);
            stagingRoot.name = "stagingRoot";
            stagingRoot.transform.position = Vector3.zero;
        } 
        
        GUICanvas.enabled = false;
        stagingRoot.DestroyAllChildren();
        // DontSave keeps the staging instances built at run time out of saved scenes.
        stagingRoot.hideFlags = HideFlags.DontSave;
        subtitleText.text = "";
        // Tracking starts empty on every enable; keys are effect prefabs listed by speech nodes
        // and values the instances spawned for them.
        playingVFX = new Dictionary<InterrogationVFX, InterrogationVFX>();

        GameEventSystem.Events.levelLoaded.AddListener(OnLevelLoaded, this);
        GameEventSystem.Events.startInterrogationRequested.AddListener(OnInterrogationRequested,this);
        GameEventSystem.Events.closeInterrogationRequested.AddListener(OnInterrogationCloseRequested, this);
        GameEventSystem.Events.levelFinished.AddListener(CloseInterrogation, this);
        GameEventSystem.Events.cluePopupOpened.AddListener(OnCluePopupOpened, this);
        GameEventSystem.Events.cluePopupClosed.AddListener(CluePopupClosed, this);
    }

    private void OnCluePopupOpened()
    {
        // While paused, PlayNextNode returns at once, so clicks made during the popup do nothing.
        pauseNodes = true;
        subtitleCanvasGroup.DOFade(0,0.3f);
    }

    private void CluePopupClosed()
    {
        pauseNodes = false;
        subtitleCanvasGroup.DOFade(1, 0.3f);
        // Resuming goes through PlayNextNode with -1: if the subtitle is still animating this only
        // requests a skip, otherwise the node following the current one plays.
        PlayNextNode();
    }


    private void OnInterrogationCloseRequested()
    {
        CloseInterrogation();
    }

    /// <summary>
    /// Restores the character outlines hidden during setup and destroys the staging instances; the
    /// character instances themselves stay where they are and the subtitle text is not cleared.
    /// </summary>
    private void CloseInterrogation()
    {
        GUICanvas.enabled = false;
        if (characterInstances != null)
        {
            foreach (Character character in characterInstances)
            {
                if (character)
                {
                    character.ShowOutline(true);
                }
                
            }
        }

        if (stagingInstances != null)
        {
            foreach (InterrogationStaging stagingInstance in stagingInstances)
            {
                Destroy(stagingInstance.gameObject);
            }
        }

        stagingInstances = null;

        if (textAnimationCoroutine != null)
        {
            StopCoroutine(textAnimationCoroutine);
            textAnimationCoroutine = null;
        }
        // Cleared so a skip requested before closing does not cut short the first line of the next
        // interrogation.
        requestSkipTextAnimation = false;
    }

    private void OnInterrogationRequested()
    {
        StartInterrogationCanvas();
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnLevelLoaded(ALSATO.Level loadedLevel)
    {
        level = loadedLevel;
    }

    /// <summary>
    /// The node after the setup node is played only if it is a speech node; otherwise nothing plays
    /// and the loading screen is not asked to close.
    /// </summary>
    public void StartInterrogationCanvas()
    {
        GUICanvas.enabled = true;
        if (InterrogationCanvas)
        {
            // Setup has to run before any speech node plays, because PlaySpeechNode indexes
            // stagingInstances and searches characterInstances built here.
            DoSetup(SetupNode);
            Debug.Log("Parsing canvas");
            if (InterrogationCanvas.GetNextNode(SetupNode) is InterrogationSpeechNode firstNode)
            {
                PlaySpeechNode(firstNode);
                GameEventSystem.Events.requestCloseLoadingScreen.Invoke();
            }    
        }
        else
        {
            Debug.LogWarning("No interrogation canvas has been set");
        }
    }

    /// <summary>
    /// Logs fromNode, then each node reached by following default next links, with one recursive
    /// call per node.
    /// </summary>
    private void ParseCanvas(BaseInterrogationNode fromNode)
    {
        Debug.Log(fromNode.ToString());
        BaseInterrogationNode nextNode = InterrogationCanvas.GetNextNode(fromNode);

        if (nextNode)
        {
            ParseCanvas(nextNode);
        }
    }

    [SerializeField] 
    private InterrogationCharactersPitch charactersPitch;
    
    [SerializeField]
    private CanvasGroup subtitleCanvasGroup;

    private List<Character> characterInstances;
    private List<InterrogationSetupNode.charactersInStaging> charactersInStagings;
    private List<InterrogationStaging> stagingInstances;
    private InterrogationSpeechNode currentSpeechNode;
    /// <summary>
    /// Maps the screen ratio to a factor that scales each staging camera's field of view.
    /// </summary>
    [SerializeField] private AnimationCurve FOVMultiplierForRatio;

    /// <summary>
    /// Staging instances keep the order of the setup node's list, so a speech node's staging index
    /// selects both the instance and the matching charactersInStaging entry. Each distinct
    /// character yields one instance parented under this manager, with its outline hidden and no
    /// look-at target until it is placed on a staging.
    /// </summary>
    private void DoSetup(InterrogationSetupNode setupNode)
    {
        charactersInStagings = setupNode.GetAllCharactersInStaging();
        stagingInstances = new List<InterrogationStaging>();
        //First instantiate all the stagings and get the references, as they will be used extensively from now on
        //in the canvas to adjust the cameras
        foreach (InterrogationSetupNode.charactersInStaging charactersInStaging in charactersInStagings)
        {
            GameObject stagingInstance =
                Instantiate(charactersInStaging.staging.gameObject);
            stagingInstance.transform.SetParent(stagingRoot.transform, false);
            stagingInstance.name = charactersInStaging.staging.name;
            stagingInstance.SetActive(false);
            InterrogationStaging stagingReference = stagingInstance.GetComponent<InterrogationStaging>();
            // The factor scales the new copy's camera; for example a 60 degree field of view with
            // a factor of 1.2 ends at 72 degrees.
            stagingReference.ApplyFOVMultplier(GetFOVMultiplier());
            stagingInstances.Add(stagingReference);
        }
        
        //Instantiate all the character instances and get the references
        characterInstances = new List<Character>();
        foreach (Character character in setupNode.GetAllCharacters())
        {
            GameObject characterInstance = Character.LoadCharacter(character.gameObject,transform);
            Character characterReference = characterInstance.GetComponent<Character>();
            characterReference.lookAtTarget = null;
            characterInstances.Add(characterReference);
            characterReference.ShowOutline(false);
            characterInstance.transform.localScale = Vector3.one;
        }
    }

    [SerializeField]
    private CanvasGroup mouthGroup;
    [SerializeField]
    private CanvasGroup eyesGroup;

    private GameObject stagingRoot;

    private Dictionary<InterrogationVFX, InterrogationVFX> playingVFX;
    /// <summary>
    /// Set by PlayNextNode when the player advances during a line; the text coroutine reads it to
    /// reveal the rest at once.
    /// </summary>
    public bool requestSkipTextAnimation;
    private bool pauseNodes;
    [SerializeField]
    private bool noMouth;

    /// <summary>
    /// index is handed to the canvas's GetNextNode together with the current speech node; -1 is the
    /// call without a choice. With -1 and a line still animating, the call only requests a skip, so
    /// a first click completes the text and a second one advances. A choice index skips that check
    /// and advances even while the text is still appearing.
    /// </summary>
    public void PlayNextNode(int index = -1)
    {
        if(pauseNodes)
            return;
        
        if (textAnimationCoroutine != null && index == -1)
        {
            Debug.Log("Text is displaying");
            requestSkipTextAnimation = true;
            return;
        }
        
        BaseInterrogationNode nextNode = InterrogationCanvas.GetNextNode(currentSpeechNode, index);
        // The running text coroutine is stopped only when there is a node to move to, so with no
        // next node the current line keeps animating.
        if (nextNode && textAnimationCoroutine != null)
            StopCoroutine(textAnimationCoroutine);
            
        if (nextNode is InterrogationSpeechNode node)
        {
            PlaySpeechNode(node);
        }
        else if (nextNode is InterrogationEndNode finish)
        {
            // An existing result is updated; a missing one is created and announced as a first
            // completion, then marked finished and saved either way.
            ScoreSystem.LevelResult levelResult;
            if (ScoreSystem.HasLevelResult(level))
            {
                levelResult = ScoreSystem.GetLevelResult(level);
            }
            else
            {
                levelResult = new ScoreSystem.LevelResult();
                GameEventSystem.Events.levelCompletedForTheFirstTime.Invoke(level);
            }
            levelResult.finished = true;
            
            if (MusicManager.Instance)
            {
                MusicManager.Instance.Stop(true);
            }

            ScoreSystem.SaveLevelResult(level, levelResult);
            GameEventSystem.Events.onInterrogationEndNode.Invoke();
        }
    }

    public Character currentCharacter;

    private Character character;
    private void PlaySpeechNode(InterrogationSpeechNode speechNode)
    {
        
        
        //Select the correct speech node
        InterrogationMultipleNode multipleNode = speechNode as InterrogationMultipleNode;
        currentSpeechNode = speechNode;
        // The index picks both the staging instance and its cast entry, since DoSetup built both
        // lists in the same order.
        int stagingIndex = speechNode.GetStagingIndex();

        InterrogationStaging newStaging = stagingInstances[stagingIndex];
        newStaging.gameObject.SetActive(true);
        
        //Place the animated character in the correct position and choose the correct animation among the options
        for (int i = 0; i < newStaging.NumberOfPositions(); i++)
        {
            Character stageCharacter =
                characterInstances.Find(c => c.name == charactersInStagings[stagingIndex].characters[i].name);
            
            if (i == 0)//first character represents the speaking one
            {
                currentCharacter = stageCharacter;
            }

            // Reparenting takes the instance away from its previous staging, so a character shared
            // by several stagings is moved, not duplicated.
            stageCharacter.transform.SetParent(newStaging.GetTransformAt(i));
            stageCharacter.transform.localPosition = Vector3.zero;
            stageCharacter.transform.localRotation = Quaternion.identity;
            stageCharacter.lookAtTarget = null;

            List<InterrogationSpeechNode.interrogationAnimation> characterAnimations = speechNode.GetCharacterAnimations();
            if (characterAnimations != null && characterAnimations.Count > 0)
            {
                // Animation entries are matched to positions by index; when noMouth is set and the
                // entry has no-mouth clips, those replace the regular clips.
                stageCharacter.ChangeCinematicAnimation(noMouth && characterAnimations[i].clipsNoMouth.Count > 0 ? characterAnimations[i].clipsNoMouth : characterAnimations[i].clips, true);
            }
            

        }
        //Turn off other stagings
        foreach (InterrogationStaging staging in stagingInstances)
        {
            if (staging != newStaging)
            {
                staging.gameObject.SetActive(false);
            }
        }

        // maxVisibleCharacters is reset to show the whole line; the coroutine started next lowers
        // it to reveal the text progressively.
        subtitleText.text = speechNode.textToDisplay.Localize();
        subtitleText.maxVisibleCharacters = int.MaxValue;

        if (ShouldAnimateText())
        {
            // ShouldAnimateText reads currentSpeechNode, assigned above, so this node's own flag
            // decides.
            this.StopAndStartCoroutine(ref textAnimationCoroutine, AnimateTextCoroutine(speechNode));
        }

        if (multipleNode)
        {
            choiceManager.InitWithChoices(multipleNode.GetAllChoicesTexts());
        }
        else
        {
            choiceManager.HideAll();
        }
        // Effects and the node's event are handled after text and choices for every speech node
        // played.
        CheckVFX();
        
        CheckEvent();
    }

    /// <summary>
    /// Both the manager's setting and the current node's flag must be on; with no current node
    /// nothing animates.
    /// </summary>
    public bool ShouldAnimateText()
    {
        if (!currentSpeechNode)
        {
            return false;
        }
        return (animateTextApparition && currentSpeechNode.animateTextApparition);
    }

    /// <summary>
    /// Reveals one more character per step and waits timePerCharacter milliseconds. The character
    /// shown on the previous step, at index visibleCount - 2, decides the extras: after '.', '?' or
    /// '!' an extra extraPauseOnFullStop wait comes first, otherwise the mouth moves. A voice sound
    /// plays on the first step and after each space. For "Hi. Yo", the step showing "Hi. " adds the
    /// extra pause because index 2 is '.', and the step showing "Hi. Y" plays a sound because index
    /// 3 is a space.
    /// </summary>
    private IEnumerator AnimateTextCoroutine(InterrogationSpeechNode speechNode)
    {
        Debug.Log("AnimateTextCoroutine = "+subtitleText.text.InBlue());
        int totalVisibleCharacters = subtitleText.text.Length;
        int visibleCount = 0; 

        bool shouldPlaySound = true;
        
        bool thinking = false;
        
        // The voice pitch comes from the first animation entry's character; with a null list this
        // is null, and with an empty list FirstOrDefault gives a default entry whose character is
        // null.
        character = speechNode.GetCharacterAnimations()?.FirstOrDefault().character;
        
        // Lines opening with '(' count as thoughts and get neither mouth movement nor voice
        // sounds.
        if (subtitleText.text.StartsWith("("))
        {
            thinking = true;
        }
        
        while(visibleCount <= totalVisibleCharacters)
        {
            visibleCount++;

            // A skip shows the full line, plays one voice sound unless thinking, and leaves the
            // loop.
            if (requestSkipTextAnimation)
            {
                subtitleText.maxVisibleCharacters = totalVisibleCharacters;
                if (!thinking)
                {
                    SFXSingletonPlayer.Instance.Play(charactersPitch.GetCharacterPitch(character),ScriptableObjectSingleton<SoundParameters>.Instance.customerAMG);
                }
                break;
            }
            
            if (visibleCount > 1) //mouth animation
            {
                if (subtitleText.text[visibleCount - 2] == '.' || 
                    subtitleText.text[visibleCount - 2] == '?' || 
                    subtitleText.text[visibleCount - 2] == '!' ) 
                {
                    yield return new WaitForMilliseconds(extraPauseOnFullStop);
                }
                else 
                {
                    // No mouth movement is started on the step for the last character.
                    if (!thinking && visibleCount <= totalVisibleCharacters - 1)
                    {
                        currentCharacter.EnableMouthMovement(50);
                    }
                }

                if (!thinking && subtitleText.text[visibleCount - 2] == ' ')
                {
                    shouldPlaySound = true;
                }
            }

            subtitleText.maxVisibleCharacters = visibleCount;
            
            if (!thinking & shouldPlaySound)
            {
                SFXSingletonPlayer.Instance.Play(charactersPitch.GetCharacterPitch(character),ScriptableObjectSingleton<SoundParameters>.Instance.customerAMG);
                shouldPlaySound = false;
            }

            yield return new WaitForMilliseconds(timePerCharacter);
        }

        // Clearing the handle and the skip flag lets the next PlayNextNode call advance instead of
        // requesting another skip.
        StopCoroutine(textAnimationCoroutine);
        textAnimationCoroutine = null;
        requestSkipTextAnimation = false;
    }

    /// <summary>
    /// The event fires only when the node names one, and Init runs before every Emit.
    /// </summary>
    private void CheckEvent()
    {
        if (currentSpeechNode.singleEvent.eventName != String.Empty)
        {
            currentSpeechNode.singleEvent.Init();
            currentSpeechNode.singleEvent.Emit();
        }
    }
    

    /// <summary>
    /// Keeps playingVFX in step with the current node: effects it no longer lists are stopped and
    /// dropped, and listed ones not yet playing are spawned. An effect listed by consecutive nodes
    /// keeps running across them instead of restarting.
    /// </summary>
    private void CheckVFX()
    {
       List<InterrogationVFX> vfxToRemove = new List<InterrogationVFX>();

       foreach (var vfx in playingVFX.Keys)
       {
           // Removals are collected first because the dictionary cannot be changed while its keys
           // are being enumerated.
           if (!currentSpeechNode.Vfxs.Contains(vfx))
           {
               playingVFX[vfx].StopVFX();
               vfxToRemove.Add(vfx);
           }
       }

       foreach (var vfx in vfxToRemove)
       {
           playingVFX.Remove(vfx);
       }

       foreach (var vfx in currentSpeechNode.Vfxs)
       {
           if (!playingVFX.ContainsKey(vfx))
           {
               switch (vfx.ParentType)
               {
                   // Scene-parented effects are neither spawned nor tracked here, so they are
                   // checked again on every node.
                   case InterrogationVFX.eParentType.scene:
                       break;
                   case InterrogationVFX.eParentType.canvas:
                   {
                       // The spawned copy goes under the GUI canvas and is stored against its
                       // prefab, so later membership checks against the node's list use the
                       // prefab.
                       Transform view = Instantiate(vfx).transform;
                       view.SetParent(GUICanvas.transform, false);

                       InterrogationVFX viewVFX = view.GetComponent<InterrogationVFX>();
                       viewVFX.StartVFX();
                       
                       playingVFX.Add(vfx, viewVFX);
                       break;
                   }
                   default:
                       // Any value other than the two declared ones raises an exception.
                       throw new ArgumentOutOfRangeException();
               }
           }
       }
    }

    /// <summary>
    /// Evaluates the curve at the current screen ratio; DoSetup applies the result to each staging
    /// camera.
    /// </summary>
    public float GetFOVMultiplier()
    {
        float screenRatio = ScreenHelpers.GetRealScreenRatio();
        return FOVMultiplierForRatio.Evaluate(screenRatio);
    }
}
