/*
 * A 2D polygon given by its outline points, triangulated by ear cutting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ALSATO
{
    public class Polygon
    {
        public Vector2[] Points { get; protected set; }

        protected Polygon()
        {
        }

        public Polygon(Vector2[] points)
        {
            Points = points;
        }

        // Orders the outline so that its convex corners turn the way the ear test accepts: counter-clockwise
        // with y up (clockwise on a y-down screen), i.e. a positive shoelace area.
        public void OrientPolygonClockwise()
        {
            float area = 0;
            for (int i = 0, j = Points.Length - 1; i < Points.Length; j = i++)
            {
                area += Points[j].x * Points[i].y - Points[i].x * Points[j].y;
            }
            if (area < 0)
            {
                Points = Points.Reverse().ToArray();
            }
        }

        // Cuts the first ear (three consecutive corners holding no other corner) into a triangle and removes
        // its middle corner. A degenerate outline with no ear loses its first corner.
        public void RemoveEar(List<Triangle> triangles)
        {
            int count = Points.Length, b = 1;
            for (int a = 0; a < count; a++)
            {
                if (IsEar(a, (a + 1) % count, (a + 2) % count))
                {
                    b = (a + 1) % count;
                    break;
                }
            }
            triangles.Add(new Triangle(Points[(b + count - 1) % count], Points[b], Points[(b + 1) % count]));
            Points = Points.Where((p, i) => i != b).ToArray();
        }

        bool IsEar(int a, int b, int c)
        {
            Vector2 pa = Points[a], pb = Points[b], pc = Points[c];
            if (ProjectedNavmesh.GetAngle(pa.x, pa.y, pb.x, pb.y, pc.x, pc.y) > 0)
            {
                return false;
            }
            var ear = new Triangle(pa, pb, pc);
            for (int i = 0; i < Points.Length; i++)
            {
                if (i != a && i != b && i != c && ear.PointInPolygon(Points[i].x, Points[i].y))
                {
                    return false;
                }
            }
            return true;
        }

        // Even-odd rule: a ray from the point towards +x crosses the outline an odd number of times when inside.
        public bool PointInPolygon(float x, float y)
        {
            bool inside = false;
            for (int i = 0, j = Points.Length - 1; i < Points.Length; j = i++)
            {
                Vector2 pi = Points[i], pj = Points[j];
                if ((pi.y < y) != (pj.y < y) && x < (pj.x - pi.x) * (y - pi.y) / (pj.y - pi.y) + pi.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
