/*
 * Drives one clue token on the board. Hover and click go to the resolving manager for soft and
 * full selection. Dragging stretches a three-layer string from the token toward the cursor and
 * makes this token the manager's clue1. After LinkClues, Update resizes the string each frame to
 * the distance to otherClue, and touching otherClue's collider reports MatchResult. LinkAnimation
 * moves the token and calls OnSuccess when the move ends, while WrongAnimation sends it back to
 * its recorded position and turns interaction back on.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;
using ELRENOR;
using static ELRENOR.GameEventSystem;

public class ClueUI : ELRENORMono, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{

	private MindResolvingManager mindResolvingManager;

	public RectTransform clueString;
	public RectTransform clueStringShadow;
	public RectTransform clueStringLight;
	public RectTransform clueRect;
	[SerializeField] private RectTransform uiFolder;

	/// <summary>
	/// Partner token for a link; it must be assigned before LinkClues, because Update and the
	/// trigger check read it while linking.
	/// </summary>
	[HideInInspector]public ClueUI otherClue;

	[HideInInspector]public bool onDrag;
	/// <summary>
	/// Set when a drag starts while dragging is not allowed, so OnDrag ignores the whole gesture;
	/// OnEndDrag clears it.
	/// </summary>
	private bool cantDrag;
	private bool isLinking;

    [SerializeField] private Transform stringTransform;
    [SerializeField] private Transform shadowTransform;
    [SerializeField] private Transform lightTransform;
    /// <summary>
    /// Resting y of the light strip, captured in InitData; SetStringRight blends from it toward the
    /// string's y.
    /// </summary>
    private float stringLightYPos;
    private float stringYPos;
    private float differenceYPos;

	/// <summary>
	/// Recorded on the first LinkAnimation and used by WrongAnimation as the return target;
	/// Vector2.zero means not yet recorded.
	/// </summary>
	private Vector2 initialPosition;

	public Image clueImage;
	public Image selfImage;

	public RectTransform circleRect;

	public Image pinImage;

	public Clue thisClue;

	[HideInInspector]public RectTransform clueImageRect;
	[HideInInspector]public Vector2 imageSizeDelta;
	[HideInInspector]public Vector2 selfSizeDelta;
	private bool initDone;
	[HideInInspector]public bool canInterract;
	[HideInInspector]public bool isResult;
    
    public GameObject glowObject;

    public TextMeshProUGUI nameZone;
    public TextMeshProUGUI newClueText;

    [HideInInspector]public Animator animator;

    private bool softSelected;
    [HideInInspector]public bool selected;

	private Tween myTween;

	private Tween selectionTween;

	private float initialAnimationSpeed;

	public CircleCollider2D selfCollider;

	void Start(){
		InitData();
	}
	public void InitData(){
        // InitWithScriptableObject calls back into InitData from inside this first pass, but
        // initDone is already true by then, so the call does not recurse.
        if (!initDone){
            canInterract = false;

            // Finds the manager anywhere under this object's root hierarchy.
            mindResolvingManager = transform.root.GetComponentInChildren<MindResolvingManager>();

            clueImageRect = clueImage.GetComponent<RectTransform>();
            stringLightYPos = clueStringLight.anchoredPosition.y;


            // Base sizes captured once; Selection and SoftSelection scale from them (1.2x and
            // 1.1x) and tween back to them.
            imageSizeDelta = clueImageRect.sizeDelta;
            selfSizeDelta = circleRect.sizeDelta;
            initDone = true;


            animator = GetComponent<Animator>();
            if (thisClue){
                InitWithScriptableObject(thisClue);
            }
        }
        
    }

    public void SetAnimationSpeed(){
    	// Random idle speed between 0.3 and 0.8 so tokens animate out of step. Until this runs,
    	// initialAnimationSpeed is 0, and Selection(false) then leaves size and sprite unchanged.
    	initialAnimationSpeed = Random.Range(0.3f, 0.8f);
		animator.speed = initialAnimationSpeed;
		if (!isResult){
			canInterract = true;
		}
    }

	public void InitWithScriptableObject(Clue pClue){
        gameObject.name = pClue.name;
        thisClue = pClue;
		clueImage.overrideSprite = pClue.clueSprite;
		clueImage.preserveAspect = true;
		InitData();
	}
    void Update()
    {
		if (isLinking){
			// Keeps the string on the shadow's position as the token moves, then sizes it to the
			// distance to the partner's string, measured in the string's own space.
			stringTransform.position = shadowTransform.position;
			Vector2 localOtherClue = clueString.InverseTransformPoint(otherClue.clueString.position);
			SetStringSizeDelta(localOtherClue.magnitude);
			// When the tokens are 10 units apart or closer, the link ends: the string collapses
			// and both pins are hidden.
			if (clueString.rect.width <= 10f){
				isLinking = false;
				SetStringSizeDelta(0);
				pinImage.enabled = false;
				otherClue.pinImage.enabled = false;
			}
		}
    }

	private void OnTriggerEnter2D(Collider2D collision) {
		if (isLinking){
			// Only contact with the current partner during a link counts; the manager decides the
			// result.
			if (collision.gameObject == otherClue.gameObject){
				mindResolvingManager.MatchResult();
			}
		}
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
		// A drag needs the manager to accept clicks, no link in place, the selection screen closed
		// and this token interactive. Otherwise the whole gesture is flagged as blocked.
		if (mindResolvingManager.canClick && !mindResolvingManager.isLinked && canInterract && !mindResolvingManager.isInSelectionScreen){
			Events.miniGameTutorialInput.Invoke();
			onDrag = true;
			SetStringParent(transform.parent);
			Selection(true);
		}
		else{
			cantDrag = true;
		}
    }

    public void OnDrag(PointerEventData eventData)
    {
		if (!cantDrag && canInterract){
			// The string's width becomes the cursor's distance in the string's local space, and
			// the offset from the string's origin sets its direction; a cursor 300 units to the
			// right at unit scale gives width 300 pointing right.
			Vector2 localMousePosition = clueString.InverseTransformPoint(Input.mousePosition);
			SetStringRight(Input.mousePosition - clueString.position);
			SetStringSizeDelta(localMousePosition.magnitude);
			if (mindResolvingManager.clue1 != this){
				mindResolvingManager.clue1 = this;
			}
		}
    }

    public void OnEndDrag(PointerEventData eventData)
    {
		// Both flags reset at the end of every drag, so a blocked gesture does not block the next
		// one.
		onDrag = false;
		cantDrag = false;
    }

	////Link Management////

	public void CancelLink(){
		// Puts the string back under uiFolder, aims it along the token's right axis and collapses
		// it to zero width.
		Selection(false);
		SetStringParent(uiFolder);
		SetStringRight(transform.right);
		SetStringSizeDelta(0);
	}

	public void LinkClues(){
		// Aims the string at the partner at full length, then sets isLinking so Update keeps
		// resizing it.
		Vector2 localOtherClue = clueString.InverseTransformPoint(otherClue.clueString.position);
		SetStringSizeDelta(localOtherClue.magnitude);
		SetStringRight(otherClue.transform.position - transform.position);
		SetStringParent(transform.parent);
		isLinking = true;


	}

	public void ResetPosition(){
		// Does nothing while this token is being dragged, so the live string stays in place.
		if (!onDrag){
			SetStringParent(uiFolder);
			SetStringRight(transform.right);
			SetStringSizeDelta(0);
			Selection(false);
		}
	}

	public void LinkAnimation(Vector3 position, bool success){
		if (initialPosition == Vector2.zero){
			initialPosition = clueRect.anchoredPosition;
		}
		canInterract = false;
		// The previous move tween is killed first so two position tweens never compete for
		// clueRect.
		myTween.Kill();
		myTween = clueRect.DOAnchorPos(position, 0.5f).SetEase(Ease.InOutCubic);
		// OnSuccess runs when the move ends whatever the outcome; only a success also fades the
		// picture out.
		myTween.OnComplete(()=>{
			mindResolvingManager.OnSuccess();
		});
		if (success){
			clueImage.DOFade(0, 0.5f); 
		}
	}

	/// <summary>
	/// fade is the target alpha, so 0 hides and 1 shows; clueImage changes only when allImages is
	/// true.
	/// </summary>
	public void Fade(int fade, bool allImages){
		if (allImages){
			clueImage.DOFade(fade, 0.5f);
		}
		selfImage.DOFade(fade, 0.5f);
	}
	public void WrongAnimation(){
		ResetPosition();
		isLinking = false;
		// The animator stays off while the punch and the return tween play; SetCanInterract turns
		// it back on when the return ends.
		animator.speed = 0;
		animator.enabled = false;
		myTween.Kill();
		myTween = clueRect.DOAnchorPos(initialPosition, 0.5f).SetEase(Ease.OutCubic);
		transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 10);
		myTween.OnComplete(()=>{
			SetCanInterract(true);
		});  
	}

	private void SetCanInterract(bool check){
		canInterract = check;
		if (check){
			animator.enabled = true; 
			animator.speed = initialAnimationSpeed;
		}
	}

	////Display Management////

	

    public void SetPinFront(){
		// Making the string group the last sibling draws it above the other siblings.
		stringTransform.SetAsLastSibling();
	}


	private void SetStringRight(Vector2 direction){
		direction = direction.normalized;
		clueString.right = direction;
		clueStringShadow.right = direction;
		clueStringLight.right = direction;
		// The light strip's y moves with how vertical the string is: stringLightYPos 4, string y 0
		// and direction (0.6, 0.8) give 4 + (0 - 4) * 0.8 = 0.8.
		clueStringLight.anchoredPosition = new Vector2(clueStringLight.anchoredPosition.x, stringLightYPos + (clueString.anchoredPosition.y - stringLightYPos)  * Mathf.Abs(direction.y));	  
	}

	private void SetStringParent(Transform parent){
		stringTransform.SetParent(parent);
	}

	private void SetStringSizeDelta(float size){
		// Only the widths change; each height is kept from its current rect.
		clueString.sizeDelta = new Vector2(size, clueString.rect.height);
		clueStringShadow.sizeDelta = new Vector2(size, clueStringShadow.rect.height);
		clueStringLight.sizeDelta = new Vector2(size, clueStringLight.rect.height);	
	}

	public void Selection(bool _selected){
		// Pending tweens on both rects are killed first so selection and hover tweens never stack.
		clueImageRect.DOKill();
		selectionTween.Kill();
		selected = _selected;
		if (_selected){
			animator.speed = 0;
			selectionTween = circleRect.DOSizeDelta(selfSizeDelta*1.2f, 0.5f).SetEase(Ease.OutElastic);
			clueImageRect.DOSizeDelta(imageSizeDelta*1.2f, 0.5f).SetEase(Ease.OutElastic);
			selfImage.overrideSprite = mindResolvingManager.selectedClue;

			pinImage.enabled = true;
		}
		else{
            
            if (initialAnimationSpeed > 0){
                animator.speed = initialAnimationSpeed;
			
			    selectionTween = circleRect.DOSizeDelta(selfSizeDelta, 0.2f);
			    clueImageRect.DOSizeDelta(imageSizeDelta, 0.2f);
			    selfImage.overrideSprite = mindResolvingManager.unselectedClue;
			    pinImage.enabled = false;
            }
		}
	}

	public void SoftSelection(bool check){
		// Hover uses 1.1x while full selection uses 1.2x; glowObject may be absent.
		clueImageRect.DOKill();
		selectionTween.Kill();	
		softSelected = check;
        if (glowObject){
    		glowObject.SetActive(check);
        }
		if (check){
			selectionTween = circleRect.DOSizeDelta(selfSizeDelta*1.1f, 0.5f).SetEase(Ease.OutElastic);
			clueImageRect.DOSizeDelta(imageSizeDelta*1.1f, 0.5f).SetEase(Ease.OutElastic);
		}
		else{
			selectionTween = circleRect.DOSizeDelta(selfSizeDelta, 0.2f);
			clueImageRect.DOSizeDelta(imageSizeDelta, 0.2f);
		}
	}

	public void DestroyElements(){
		// The string may have been reparented away from the token, so its parts are destroyed
		// explicitly.
		Destroy(clueString.gameObject);
		Destroy(clueStringShadow.gameObject);
		Destroy(clueStringLight.gameObject);
		Destroy(pinImage.gameObject);
	}

    ////Interraction Management////


    public void OnPointerClick(PointerEventData eventData)
    {
		// Every pointer handler does nothing while the token is not interactive.
		if (!canInterract){
			return;
		}
		if (!selected){
			mindResolvingManager.SelectClue(this);
		}
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
		if (!canInterract){
			return;
		}
		// Hover applies only to a token that is neither hovered nor selected.
		if (!softSelected && !selected){
			mindResolvingManager.SoftSelectClue(this, true);
		}
    }

    public void OnPointerExit(PointerEventData eventData)
    {
		if (!canInterract){
			return;
		}
		if (softSelected && !selected){
			mindResolvingManager.SoftSelectClue(this, false);
		}
		
    }

    public void OnPointerUp(PointerEventData eventData)
    {
		if (!canInterract){
			return;
		}
		// Releasing the pointer over an interactive token asks the manager to handle a drop.
		mindResolvingManager.DropOnOtherClue();
    }
}
