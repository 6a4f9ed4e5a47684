/*
 * Abstract GameButton base for service buttons; it adds no members of its own.
 */
namespace ALSATO
{
	using ELRENOR;

	public abstract class ServiceButton : GameButton
	{
		#region Public Methods
		#endregion
		#region Protected Members
		#endregion
		#region Private Members
		#endregion
	}
}
