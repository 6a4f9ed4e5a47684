/*
 * The mind-resolving board: the player links two clue tokens, by clicking one then the other or by
 * dragging a string from one onto the other. The pair is looked up in the match rules of the
 * ClueManager: on a success both tokens meet and give way to the new clue, otherwise the dragged
 * one goes back. The result sentence is shown when the tokens touch. A clue that no rule uses is a
 * result: it cannot be linked any more.
 */
using System.Linq;
using ELRENOR;
using TMPro;
using UnityEngine;

public class MindResolvingManager : ELRENORMono
{
    [HideInInspector] public bool canClick = true;
    [HideInInspector] public bool isLinked;
    [HideInInspector] public bool isInSelectionScreen;
    [HideInInspector] public ClueUI clue1;

    public Sprite selectedClue;
    public Sprite unselectedClue;

    [SerializeField] ClueUI cluePrefab;
    [SerializeField] TextMeshProUGUI resultText;

    ClueUI clue2, selected, hovered;
    MatchManager.Match? match;
    bool resultShown;
    int movesLeft;

    MatchManager Rules => Singleton<ClueManager>.Instance ? Singleton<ClueManager>.Instance.matchManager : null;

    void Start()
    {
        foreach (var clue in GetComponentsInChildren<ClueUI>())
        {
            Prepare(clue);
        }
    }

    void Prepare(ClueUI clue)
    {
        clue.InitData();
        clue.isResult = clue.thisClue && Rules && !Rules.matchs.Any(m => m.clue1 == clue.thisClue || m.clue2 == clue.thisClue);
        clue.SetAnimationSpeed();
    }

    public void SelectClue(ClueUI clue)
    {
        if (!canClick || isLinked || isInSelectionScreen)
        {
            return;
        }
        if (selected && selected != clue)
        {
            clue1 = selected;
            Link(clue);
            return;
        }
        selected = clue;
        clue.Selection(true);
    }

    public void SoftSelectClue(ClueUI clue, bool soft)
    {
        clue.SoftSelection(soft);
        hovered = soft ? clue : hovered == clue ? null : hovered;
    }

    // Called when the pointer is released over a token: ends the string dragged from clue1.
    public void DropOnOtherClue()
    {
        if (!clue1 || !clue1.onDrag || isLinked)
        {
            return;
        }
        var target = hovered && hovered != clue1 && hovered.canInterract ? hovered : null;
        if (target)
        {
            Link(target);
        }
        else
        {
            clue1.CancelLink();
            clue1 = null;
        }
    }

    void Link(ClueUI other)
    {
        isLinked = true;
        canClick = false;
        clue2 = other;
        clue1.otherClue = clue2;
        clue2.otherClue = clue1;
        var rules = Rules;
        match = rules ? rules.matchs.Cast<MatchManager.Match?>().FirstOrDefault(m => m.Value.clue1 == clue1.thisClue && m.Value.clue2 == clue2.thisClue
            || m.Value.clue1 == clue2.thisClue && m.Value.clue2 == clue1.thisClue) : null;
        bool success = match.HasValue && match.Value.result == MatchManager.Match.Result.Success;
        resultShown = false;
        clue1.SetPinFront();
        clue1.LinkClues();
        Vector2 meeting = (clue1.clueRect.anchoredPosition + clue2.clueRect.anchoredPosition) / 2;
        movesLeft = success ? 2 : 1;
        clue1.LinkAnimation(meeting, success);
        if (success)
        {
            clue2.LinkAnimation(meeting, true);
        }
    }

    // The linked tokens touched: shows the result sentence of the pair.
    public void MatchResult()
    {
        if (resultShown)
        {
            return;
        }
        resultShown = true;
        bool success = match.HasValue && match.Value.result == MatchManager.Match.Result.Success;
        string[] sentences = match.HasValue ? match.Value.resultSentence : null;
        if ((sentences == null || sentences.Length == 0) && Rules)
        {
            sentences = Rules.BasicFailSentences;
        }
        if (resultText && sentences != null && sentences.Length > 0)
        {
            resultText.text = Localization.Localize(sentences[Random.Range(0, sentences.Length)]);
        }
        if (success)
        {
            GameEventSystem.Events.onCluesLinked.Invoke();
        }
    }

    // Called when a linking move ends, whatever its result.
    public void OnSuccess()
    {
        if (--movesLeft > 0)
        {
            return;
        }
        MatchResult();
        bool success = match.HasValue && match.Value.result == MatchManager.Match.Result.Success;
        if (success)
        {
            var newClue = match.Value.newClue as Clue;
            if (newClue && cluePrefab)
            {
                var created = Instantiate(cluePrefab, clue1.transform.parent);
                created.clueRect.anchoredPosition = clue1.clueRect.anchoredPosition;
                created.InitWithScriptableObject(newClue);
                Prepare(created);
            }
            foreach (var clue in new[] { clue1, clue2 })
            {
                clue.DestroyElements();
                Destroy(clue.gameObject);
            }
        }
        else
        {
            clue1.WrongAnimation();
            clue2.ResetPosition();
        }
        clue1 = clue2 = selected = hovered = null;
        isLinked = false;
        canClick = true;
    }
}
