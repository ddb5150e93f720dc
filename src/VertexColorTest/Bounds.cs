/*
 * Tests whether a point lies inside an axis-aligned cube around a center point, with radius as
 * half the edge length.
 */
using Microsoft.DirectX;
namespace VertexColorTest
{
    public class Bounds
    {
        Vector3 center;
        float radius;

        public Bounds(Vector3 center, float radius) 
        {
            this.center = center;
            this.radius = radius;
        }

        public bool checkIntersection(Vector3 vect) 
        {
            
            // Every bound is strict: with center (0,0,0) and radius 1, the point (0.5,0,0) is
            // inside and (1,0,0) is outside.
            if (vect.X < (center.X + radius) && vect.X > (center.X - radius) &&
                vect.Y < (center.Y + radius) && vect.Y > (center.Y - radius) &&
                vect.Z < (center.Z + radius) && vect.Z > (center.Z - radius)) 
            {
                return true;
            }
            return false;
        }

        public Vector3 checkIntersectionTX(Vector3 vect) 
        {
            return new Vector3();
        }
    }
}
