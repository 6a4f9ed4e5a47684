/*
 * Builds a mesh from a 2D polygon given as local vertices. The polygon is split into triangles by
 * ear cutting, and each vertex is passed through the PlaneProj singleton's ScreenToNavmesh and
 * stored back in local space. The result replaces the MeshFilter's mesh. When the object has no
 * NavMeshSurface, the flat polygon is thickened into a closed slab of the serialized height, with
 * top, bottom and side faces. IsUnder tests whether a point lies inside the same polygon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using ELRENOR;

namespace ALSATO
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    [ExecuteInEditMode]
    public class ProjectedNavmesh : MonoBehaviour
    {
        // This code implements ear cutting triangulation

        [SerializeField] private float height = 0.5f;
        /// <summary>
        /// Polygon outline in local 2D coordinates, in drawing order; consecutive entries, plus
        /// last to first, form the edges.
        /// </summary>
        [SerializeField] private List<Vector2> vertices;

        /// <summary>
        /// Even-odd ray casting: every polygon edge that straddles the point's y and lies at or
        /// right of it flips the result, so an odd count of crossings means inside.
        /// </summary>
        public bool IsUnder(Vector2 point)
        {
            int polyCorners = vertices.Count;
            bool oddNodes = false;
            // j trails i by one, starting at the last corner, so the pair (j, i) walks every edge
            // including the closing one.
            int i, j = polyCorners - 1;

            // Convert point in the object's local coordintase
            point = transform.InverseTransformPoint(point);
            
            // An empty vertex list skips the loop and reports false.
            for (i = 0; i < polyCorners; i++) {
                var polyCorneri = vertices[i];
                var polyCornerj = vertices[j];
                
                // The half-open test (< on one end, >= on the other) counts a vertex lying exactly
                // on the ray's y only once across its two edges.
                if ((polyCorneri.y < point.y && polyCornerj.y >= point.y
                                        || polyCorneri.y >= point.y && polyCornerj.y < point.y)) {
                    // Computes the x where the edge crosses the horizontal line through the point.
                    // The division is safe because the straddle test rules out edges with equal y
                    // at both ends.
                    oddNodes ^= (point.x <= (polyCornerj.x - polyCorneri.x) * (point.y - polyCorneri.y) / (polyCornerj.y - polyCorneri.y) + polyCorneri.x);
                }
                j = i;
            }

            return oddNodes;
        }

        /// <summary>
        /// Vertex i is the top of the slab and vertex i + n is the bottom, where n is the outline
        /// count; without a slab only the first n are used.
        /// </summary>
        public void GenerateNavMesh(LDSharedSettings ldSharedSettings, GameObject fitToThisGameObject)
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            // A NavMeshSurface on the object means only the flat walkable surface is built;
            // otherwise a solid slab is built.
            bool create2DCollider = !GetComponent<NavMeshSurface>();
           
            //create our navmesh in local coordinates
            Vector2[] vectors2 = vertices.ToArray();
            // An outline of n points yields n - 2 triangles.
            var triangles = Triangulate(vectors2);
            foreach (var t in triangles)
            {
                // Triangle corners are matched to outline indices by exact Vector2 equality, which
                // works because triangulation copies the input points unchanged.
                if (!t.SetIndices(vectors2))
                {
                    Debug.LogError("Not all points were found");
                }
            }
            
            int vectorsCount = vertices.Count;
            int trianglesPoints;
            if (create2DCollider) 
            {
                vectorsCount *= 2;
                // Top and bottom take 3 indices per triangle each, and each of the n edges adds a
                // quad of 6 indices. For a square: 4 vertices become 8, and (2 + 4) * 6 = 36
                // indices, that is 12 for the caps plus 24 for the walls.
                trianglesPoints = (triangles.Count + vertices.Count) * 6;
            }
            else
            {
                trianglesPoints = triangles.Count * 3;
            }
            
            var vectors3 = new Vector3[vectorsCount];
            var trianglesArray = new int[trianglesPoints];
            
            var proj = Singleton<PlaneProj>.Instance;
            if (proj)
            {
                // Local 2D vertex to world, projected by PlaneProj, then back to local so the mesh
                // follows the object's transform.
                for (int i = 0; i < vertices.Count; i++)
                {
                    var projectedVertex = proj.ScreenToNavmesh(transform.TransformPoint(vertices[i]));
                    if (create2DCollider)
                    {
                        // Raises the top to half the height above the projected point, so the step
                        // below leaves the bottom half the height beneath it.
                        projectedVertex.y += height*0.5f;
                    }
                    vectors3[i] = transform.InverseTransformPoint(projectedVertex);
                    
                    if (create2DCollider) 
                    {
                        projectedVertex.y -= height;
                        vectors3[i + vertices.Count] = transform.InverseTransformPoint(projectedVertex);
                    }
                }
            }
            
            var trianglesCount = 0;
            foreach (var t in triangles)
            {
                // Top faces take the order A, C, B and bottom faces A, B, C; the reversed winding
                // makes the two caps face opposite ways.
                trianglesArray[trianglesCount++] = t.A;
                trianglesArray[trianglesCount++] = t.C;
                trianglesArray[trianglesCount++] = t.B;

                if (create2DCollider)
                {
                    trianglesArray[trianglesCount++] = t.A + vertices.Count;
                    trianglesArray[trianglesCount++] = t.B + vertices.Count;
                    trianglesArray[trianglesCount++] = t.C + vertices.Count;
                }
            }

            if (create2DCollider)
            {
                // Create Faces
                int count = vertices.Count - 1;
                // For each edge i to i+1, two triangles join top i, top i+1, bottom i+1 and bottom
                // i into a wall quad.
                for (var i = 0; i < count; i++)
                {
                    trianglesArray[trianglesCount++] = i;
                    trianglesArray[trianglesCount++] = i + 1;
                    trianglesArray[trianglesCount++] = i + 1 + vertices.Count;
                        
                    trianglesArray[trianglesCount++] = i;
                    trianglesArray[trianglesCount++] = i + 1 + vertices.Count;
                    trianglesArray[trianglesCount++] = i + vertices.Count;
                }

                // Connect extremities
                trianglesArray[trianglesCount++] = count;
                // Closes the wall between the last vertex (count) and vertex 0. With 4 vertices
                // this adds 3, 0, 4 and 3, 4, 7.
                trianglesArray[trianglesCount++] = 0;
                trianglesArray[trianglesCount++] = vertices.Count;

                trianglesArray[trianglesCount++] = count;
                trianglesArray[trianglesCount++] = vertices.Count;
                trianglesArray[trianglesCount++] = count + vertices.Count;
                
            }

            var m = new Mesh {vertices = vectors3, triangles = trianglesArray};
            // Normals and bounds are recomputed after the vertices and triangles are assigned, so
            // lighting and culling match the new geometry.
            m.RecalculateNormals();
            m.RecalculateBounds();
            filter.sharedMesh = m;
            filter.mesh = m;



        }

        /// <summary>
        /// Tries each consecutive triple, wrapping with modulo, and returns on the first one that
        /// forms an ear.
        /// </summary>
        private void FindEar(ref int A, ref int B, ref int C, Vector2[] Points)
        {
            int Count = Points.Length;
            for (A = 0; A < Count; A++)
            {
                B = (A + 1) % Count;
                C = (B + 1) % Count;
                if (FormsEar(Points, A, B, C)) return;
            }
        }

        /// <summary>
        /// Dot product of B→A and B→C.
        /// </summary>
        private static float DotProduct(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
        {
            float Ux = Ax - Bx, Uy = Ay - By;
            float Vx = Cx - Bx, Vy = Cy - By;
            return Ux * Vx + Uy * Vy;
        }

        /// <summary>
        /// Z component of the cross product of B→A and B→C; its sign gives the turn direction at B.
        /// </summary>
        public static float CrossProductLength(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
        {
            float Ux = Ax - Bx, Uy = Ay - By;
            float Vx = Cx - Bx, Vy = Cy - By;
            return Ux * Vy - Uy * Vx;
        }

        /// <summary>
        /// Signed angle at B from atan2(cross, dot). For A = (1,0), B = (0,0), C = (0,1): cross = 1
        /// and dot = 0, giving +π/2.
        /// </summary>
        public static float GetAngle(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
        {
            float DotProduct = ProjectedNavmesh.DotProduct(Ax, Ay, Bx, By, Cx, Cy);
            float length = ProjectedNavmesh.CrossProductLength(Ax, Ay, Bx, By, Cx, Cy);
            return (float) Math.Atan2(length, DotProduct);
        }

        private static bool FormsEar(Vector2[] points, int A, int B, int C)
        {
            float angle = GetAngle(points[A].x, points[A].y, points[B].x, points[B].y, points[C].x, points[C].y);
            // A positive angle turns the wrong way for an ear and is rejected.
            if (angle > 0) return false;
	    
            var anEar = new Triangle(points[A], points[B], points[C]);
            // The candidate is also rejected if any other outline vertex lies inside it, because
            // cutting it would cross the outline.
            for (var index = 0; index < points.Length; index++)
            {
                if (index == A || index == B || index == C) continue;
                if (anEar.PointInPolygon(points[index].x, points[index].y))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Each ear removes its middle vertex B, so the outline shrinks by one point per call.
        /// </summary>
        private void RemoveEar(List<Triangle> triangles, ref Vector2[] Points)
        {
            int A = 0, B = 0, C = 0;
            FindEar(ref A, ref B, ref C, Points);
            
            // store our triangle
            triangles.Add(new Triangle(Points[A], Points[B], Points[C]));
            
            RemoveVector2romArray(B, ref Points);
        }

        /// <summary>
        /// Removes one element by copying around it. Removing index 1 from [p0, p1, p2, p3] gives
        /// [p0, p2, p3].
        /// </summary>
        private void RemoveVector2romArray(int target, ref Vector2[] Points)
        {
            var tempArray = new Vector2[Points.Length - 1];
            Array.Copy(Points, 0, tempArray, 0, target); // copy all elements up to the removed element
            Array.Copy(Points, target + 1, tempArray, target, Points.Length - target - 1); // copy all elements from after the removed element                 
            Points = tempArray;
        }

        public List<Triangle> Triangulate(Vector2[] Points)
        {
            // Works on a copy so the caller's array keeps its order and length.
            var vertexArray = new Vector2[Points.Length];
            Array.Copy(Points, vertexArray, Points.Length);
            var polygon = new Polygon(vertexArray);

            polygon.OrientPolygonClockwise();
            var triangles = new List<Triangle>();

            // Needs at least three points; each pass cuts one ear until a single triangle is left.
            while (polygon.Points.Length > 3)
            {
                polygon.RemoveEar(triangles);
            }

            // last remaining triangle
            triangles.Add(new Triangle(polygon.Points[0], polygon.Points[1], polygon.Points[2]));

            return triangles;
        }
    }
}
