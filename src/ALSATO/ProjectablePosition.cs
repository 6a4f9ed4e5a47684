/*
 * Declares a component that keeps a private PlaneProj reference.
 */
using ALSATO;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class ProjectablePosition : ELRENORMono
    {
        private PlaneProj proj;
    }
}
