/*
 * A condition a customer must meet to be offered a service (Service.requiredConstraint): an asset compared by
 * reference.
 */
using UnityEngine;

namespace ALSATO
{
    public class CustomerConstraint : ScriptableObject
    {
    }
}
