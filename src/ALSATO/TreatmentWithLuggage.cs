/*
 * A Treatment subclass that adds no members of its own.
 */
namespace ALSATO
{
	public class TreatmentWithLuggage : Treatment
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
