/*
 * A three-point polygon that can also map its corners to indices in an outline array. The navmesh
 * builder uses those indices to fill the mesh's index buffer.
 */
using UnityEngine;

namespace ALSATO
{
    public class Triangle : Polygon
    {
        public Triangle(Vector2 p0, Vector2 p1, Vector2 p2)
        { 
            Points = new[] { p0, p1, p2}; 
        }
        public int A;
        public int B;
        public int C;

        /// <summary>
        /// One linear scan by exact equality. A point that matches corner 0 is never tested against
        /// corners 1 or 2. Returns true as soon as all three are found; otherwise returns false,
        /// and any unmatched index keeps its earlier value.
        /// </summary>
        public bool SetIndices(Vector2[] points)
        {
            var foundA = false;
            var foundB = false;
            var foundC = false;

            for (int i = 0; i < points.Length; i++)
            {
                var p = points[i];
                if (p == Points[0])
                {
                    A = i;
                    foundA = true;
                }
                else if (p == Points[1])
                {
                    B = i;
                    foundB = true;
                }
                else if (p == Points[2])
                {
                    C = i;
                    foundC = true;
                }

                if (foundA && foundB && foundC)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
