/*
 * Initializes the anchor points of the components of its object (every AnchorReference or AnchorPoint field)
 * from the object's present screen position.
 */
using System.Reflection;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class Anchor : MonoBehaviour
    {
        void Awake()
        {
            // Done in Awake, so the points are set before any component's Start reads them.
            InitAnchorPoints();
        }

        public void InitAnchorPoints()
        {
            var proj = Singleton<PlaneProj>.Instance;
            // Without a PlaneProj, the world position itself is used as the screen position.
            Vector3 screen = proj ? proj.WorldToScreen(transform.position) : transform.position;
            // DeclaredOnly with the walk up BaseType lets private fields of base classes be found,
            // each once, stopping at MonoBehaviour.
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
            {
                for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(fields))
                    {
                        // Values of any other type turn null under "as" and are skipped; points
                        // held inside lists or other objects are not reached.
                        object value = field.GetValue(component);
                        (value as AnchorReference)?.Initialize(screen, proj);
                        (value as AnchorPoint)?.Initialize(screen, proj);
                    }
                }
            }
        }
    }
}
