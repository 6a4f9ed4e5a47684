/*
 * An item button whose work gives a result: when the hero's work on it finishes, the result (a loot leaves from
 * this button) is executed and one item is consumed. The hero works on it only if the result can be executed.
 */
namespace ALSATO
{
    public abstract class ItemButtonWithResult : ItemButton
    {
        public abstract ServiceResult result { get; }

        public override bool CanHeroWorkOnButton(Hero hero)
        {
            return base.CanHeroWorkOnButton(hero) && (result == null || result.CanExecute());
        }

        protected override void OnWorkFinished(GameButton button)
        {
            if (button != this || !IsAvailable()) return;
            ServiceResult r = result;
            if (r != null && !r.CanExecute()) return;
            if (r is LootObject loot)
            {
                loot.parentButton = this;
                loot.origin = LootObject.eLootOrigin.productButton;
            }
            r?.Execute();
            ConsumeItem();
        }
    }
}
