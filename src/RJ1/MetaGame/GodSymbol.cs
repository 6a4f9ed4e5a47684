/*
 * Drives one god's symbol on the meta-game ring, whose colour and effects follow the linked perk's
 * level. InitWith must run first: it links the button, clones the material so colour changes stay
 * on this symbol, and finds the perk by name. It then applies the colour and the permanent effect.
 * A click rotates the ring to the symbol and then requests the perk's info, while a godPerkUpdated
 * for this perk, received while enabled, plays the upgrade sequence.
 */
using System.Collections;
using DG.Tweening;
using ALSATO;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace RJ1.MetaGame
{
  internal class GodSymbol : ELRENORMono
  {
    private static readonly int colorID = Shader.PropertyToID("_Color");
    public float updatePopupDelay = 1;
    private Color[] colorPerLevel;
    public GodButton button;
    public float centerAngle;

    [ContextMenuItem("Add Fx Transform as child", nameof(AddFxTransform))]
    public Transform fxTransform;

    /// <summary>
    /// Strips the fixed prefix, so an object named Symbol_Hera yields Hera; symbol names must start
    /// with that prefix.
    /// </summary>
    public string godName => name.Remove(0, "Symbol_".Length);

    private UnityEngine.UI.Button myButton;

    public GodPerk Perk { get; private set; }

    private Ring ring;
    private MeshRenderer renderer;
    private float updateColorDuration;
    private MetaGameController controller;

    private GameObject permanentFx;
    private GameObject upgradeFx;

    /// <summary>
    /// Context-menu helper that replaces all children with one effect anchor at the mesh bounds
    /// centre, facing outward along its local offset from the symbol's origin.
    /// </summary>
    private void AddFxTransform()
    {
      renderer = GetComponent<MeshRenderer>();
      var bounds = renderer.bounds;
      var myTransform = transform;
      myTransform.DestroyAllChildren();
      var fxRoot = new GameObject(godName + "Fx");
      fxTransform = fxRoot.transform;
      fxTransform.SetParent(myTransform, false);
      fxTransform.Reset();
      fxTransform.position = bounds.center;
      // <Fx will be spawned on the direction of the most significant axis of the symbol>
      fxTransform.forward = myTransform.TransformVector(fxTransform.localPosition.normalized);
    }

    private void SetColor()
    {
      renderer = renderer ? renderer : renderer.GetComponent<MeshRenderer>();
      renderer.material.SetColor(colorID, GetTargetColor());
    }

    private Color GetTargetColor()
    {
      // Levels past the end of the colour table reuse its last colour.
      var index = Mathf.Clamp(Perk.Level, 0, colorPerLevel.Length - 1);
      return colorPerLevel[index];
    }

    private void OnButtonClicked()
    {
      System.Action onFinish = () => GameEventSystem.Events.godPerkInfoRequested.Invoke(Perk);
      ring.WantToRotateTo(this, new TweenCallback(onFinish));
    }

    public void InitWith(MetaGameController metaGameController)
    {
      controller = metaGameController;
      ring = GetComponentInParent<Ring>();
      myButton = button.GetComponent<UnityEngine.UI.Button>();
      myButton.onClick.AddListener(OnButtonClicked);
      renderer = GetComponent<MeshRenderer>();
      renderer.material = Object.Instantiate(renderer.material);
      var bounds = renderer.bounds;
      centerAngle = ring.ComputePositionAngle(bounds.center);
      Perk = controller.System.GetPerk(godName);
      colorPerLevel = metaGameController.colorPerLevel;
      updateColorDuration = metaGameController.UpdateSymbolColorDuration;
      SetColor();
      SetPermanentFx();
    }

    private void OnEnable()
    {
      using (var _ = GameEventSystem.Context(this))
        _.godPerkUpdated.AddListener(OnPerkUpdated);
    }

    private void OnDisable()
    {
      GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void SetPermanentFx()
    {
      SetFx(ref permanentFx, controller.permanentFxPerLevelPrefab);
    }

    private void SetFx(ref GameObject fx, GameObject[] fxs)
    {
      if (fx)
      {
        Object.Destroy(fx);
        fx = null;
      }

      // Any previous instance has already been destroyed. Level 0 shows no effect and level n uses
      // prefab n-1, so a level beyond the array, such as level 3 with two prefabs, leaves none.
      if (Perk.Level <= 0) return;

      var index = Perk.Level - 1;
      if (index < fxs.Length) fx = Object.Instantiate(fxs[index], fxTransform, false);
    }

    private void OnPerkUpdated(GodPerk perk)
    {
      if (perk != Perk)
        return;

      StartCoroutine(Upgrade());
    }

    private IEnumerator Upgrade()
    {
      SetPermanentFx();
      SetUpgradeFx();
      var startColor = renderer.material.GetColor(colorID);
      var targetColor = GetTargetColor();
      // Unscaled time lets the fade run even while the game's time scale is zero. Afterwards
      // SetColor snaps to the exact target, and godPerkUpdateFxFinished is raised after a realtime
      // delay.
      for (var time = 0f; time < updateColorDuration; time += Time.unscaledDeltaTime)
      {
        renderer.material.SetColor(colorID, Color.Lerp(startColor, targetColor, time / updateColorDuration));
        yield return null;
      }

      SetColor();
      yield return new WaitForSecondsRealtime(updatePopupDelay);
      GameEventSystem.Events.godPerkUpdateFxFinished.Invoke(Perk);
    }

    private void SetUpgradeFx()
    {
      SetFx(ref upgradeFx, controller.upgradeFxPerLevelPrefab);
    }
  }
}
