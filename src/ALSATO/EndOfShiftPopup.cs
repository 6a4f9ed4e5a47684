/*
 * Result screen for a shift that locks its continue and restart buttons until the opening
 * finishes. It grants one diamond the first time the objective is completed and coins for each
 * newly beaten star. After the base score fill, it plays the mouse reward if a mouse was found,
 * waits 0.7 seconds, then plays the objective reward if the objective was completed.
 */
namespace ALSATO
{
	using System.Collections;
	using ELRENOR;
	using UnityEngine;
	using UnityEngine.UI;

	public class EndOfShiftPopup : ResultScreenPopup
	{
		[SerializeField]
		private GameObject mouseReward;

		[SerializeField]
		private GameObject challengeReward;
		
		[SerializeField]
		private Button continueButton;

		[SerializeField]
		private Button restartButton;

		public override void OnOpening()
		{
			// Disabled before base.OnOpening so the player cannot leave while the popup is
			// opening; OnOpened enables them again.
			restartButton.enabled = false;
			continueButton.enabled = false;
			base.OnOpening();
		}

		public override void OnOpened()
		{
			restartButton.enabled = true;
			continueButton.enabled = true;
			base.OnOpened();
		}

		public override void Initialize()
		{
			base.Initialize();

			//only give diamond if we reached the objective now even though we had not reached it yet before
			if(!hadCompletedObjective && ScoreSystem.Instance.HasCompletedObjective)
			{
				Currency.Earn(Currency.eCurrency.diamond, 1);
			}
			 GiveMoneyToPlayerPerStar(ScoreSystem.Instance.GetStarsReached() - bestPreviousStars);
		}

		protected override IEnumerator FillScore()
		{
			yield return base.FillScore();
			if(ScoreSystem.Instance.HasFoundMouse)
			{
				Animator animator = mouseReward.GetComponent<Animator>();
				// The reward animation starts only by enabling this Animator. Without an Animator
				// component, both the animation and its sound are skipped.
				if(animator)
				{
					animator.enabled = ScoreSystem.Instance.HasFoundMouse;
					SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.mousePopsSFX, ScriptableObjectSingleton<SoundParameters>.Instance.resultScreenAMG);	
				}
			}
			yield return new WaitForSeconds(0.7f);

			if(ScoreSystem.Instance.HasCompletedObjective)
			{
				Animator animator = challengeReward.GetComponent<Animator>();
				if(animator)
				{
					animator.enabled = ScoreSystem.Instance.HasCompletedObjective;
					SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<SoundParameters>.Instance.resultObjectiveReached, ScriptableObjectSingleton<SoundParameters>.Instance.resultScreenAMG);	
				}
			}
		}

		protected void GiveMoneyToPlayerPerStar(int nbStars)
		{
			if(nbStars < 1)
			{
				return;
			}

			Currency.GetAvailableAmount(Currency.eCurrency.coin);
			// For example, 2 new stars with moneyForEachStarReached at 50 earns 100 coins.
			int coinToEarn = nbStars * ScriptableObjectSingleton<GameParameters>.Instance.moneyForEachStarReached;
			Currency.Earn(Currency.eCurrency.coin, coinToEarn);
		}
	}
}
