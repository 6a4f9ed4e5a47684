/*
 * A HeroService subclass that adds no members of its own.
 */
namespace ALSATO
{
	public class Treatment : HeroService
	{
		#region Public Attributes

		#endregion
		#region Public Properties

		#endregion
		#region Protected Members

		#endregion
		#region Private Members

		#endregion
	}

}
