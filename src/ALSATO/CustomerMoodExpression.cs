/*
 * Shows a customer's mood on its face: the angry expression once the mood is dead, the happy one while it is golden,
 * the neutral one otherwise. Mini-games disable it on their clones.
 */
using UnityEngine;

namespace ALSATO
{
    public class CustomerMoodExpression : MonoBehaviour
    {
        [SerializeField]
        private FacialExpression happy;
        [SerializeField]
        private FacialExpression neutral;
        [SerializeField]
        private FacialExpression angry;

        private Customer customer;
        private Character character;
        private FacialExpression shown;

        private void OnEnable()
        {
            customer = GetComponent<Customer>();
            character = GetComponent<Character>();
            shown = null;
        }

        private void Update()
        {
            if (!customer || !character || customer.mood == null)
            {
                return;
            }

            FacialExpression wanted = customer.mood.IsDead() ? angry : customer.mood.IsGolden() ? happy : neutral;
            if (wanted && wanted != shown)
            {
                shown = wanted;
                character.BlendInFacialExpression(wanted);
            }
        }
    }
}
