/*
 * Achievements window that starts hidden, opens and closes through animator triggers, and scrolls
 * its list to the first completed but unclaimed achievement. Opening broadcasts the menu-opened
 * event that makes slots refresh, and it jumps the scroll at once. While the window is enabled,
 * each artefact collection starts a delayed, tweened scroll instead. Any mouse press stops the
 * running scroll coroutines.
 */
using DG.Tweening;
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class AchievementsPopup : ELRENORMono
{
    private ScrollRect scroll;
    private Animator animator;
    [SerializeField] GameObject notificationAchievements;

    private ArtefactsContainer container;

    public override IEnumerator Init(){
        container = FindObjectOfType<ArtefactsContainer>();
        scroll = GetComponentInChildren<ScrollRect> ();
        animator = GetComponent<Animator> ();

        // It waits one frame before hiding, so the window and its children get their first frame
        // while active.
        yield return null ;

        gameObject.SetActive (false);
    }

    private void OnEnable() {
        GameEventSystem.Events.onArtefactsCollected.AddListener (LaunchScroll, this);
    }

    private void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents (this);
    }

    public void Open() {
        animator.SetTrigger ("open");
        GameEventSystem.Events.onAchievementsMenuOpened.Invoke ();

        StartCoroutine (ScrollToNextAchievement (immediate : true));
    }

    public void Close() {
        GameEventSystem.Events.onAchievementsMenuClosed.Invoke ();
        animator.SetTrigger ("close");
    }

    public void DisableWindow() {
        gameObject.SetActive (false);
    }

    private void LaunchScroll() {
        StartCoroutine (ScrollToNextAchievement (immediate : false));
    }

    void Update() {
        if (Input.GetMouseButtonDown (0)) {
            StopAllCoroutines ();
        }
    }

    private IEnumerator ScrollToNextAchievement(bool immediate) {
        if (!immediate)
            yield return new WaitForSeconds (.5f);
        for (int i = 0; i < container.slots.Length; i++) {
            AchievementSlot slot = container.slots[i];
            if (slot.achievementDefinition.Completed && !PlayerData.HasKey (slot.achievementDefinition.titleLocaId)) {
                // Maps a slot index to a normalized position, with 1 at the top, a small per-index
                // correction and an offset; slot 10 of 30 gives 1 - 0.333 - 0.033 + 0.04 ≈ 0.673,
                // clamped to 0..1.
                float value = Mathf.Clamp (1 - (float)i/container.slots.Length - 0.0033333334f * i + 0.04f, 0, 1);
                if (immediate)
                    scroll.verticalNormalizedPosition = value;
                else
                    scroll.DOVerticalNormalizedPos (value, .5f);
                // Only the first unclaimed completed slot is scrolled to.
                break;
            }
        }
    }
}
