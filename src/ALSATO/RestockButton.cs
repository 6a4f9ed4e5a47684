/*
 * A restocker: the hero's work on it refills the item buttons of its restock.
 */
using ALSATO.StateParams;
using ELRENOR;
using ELRENOR.Core;

namespace ALSATO
{
    public class RestockButton : GameButton
    {
        public Restock restock = new Restock();

        protected override void OnEnable()
        {
            base.OnEnable();
            // Restock is a plain serializable object, so it gets its owning button here.
            restock.parentButton = this;
        }

        public override void OnClicked()
        {
            base.OnClicked();
            GameEventSystem.Events.restockClicked.Invoke(this);
        }

        protected override void OnWorkFinished(GameButton button)
        {
            // Work-finished notices reach every button, so only this button's own work triggers a
            // refill.
            if (button != this) return;
            // The owner is set again before executing so that the restock announced to listeners
            // names this button.
            restock.parentButton = this;
            restock.Execute();
        }

        public override BaseParam[] CreateStateParams()
        {
            return new BaseParam[] { new WorkStateParam<RestockButton>(this) { timedAnimation = workAnimation } };
        }
    }
}
