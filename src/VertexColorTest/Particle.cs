/*
 * Holds one particle's position, velocity and remaining life, and advances it one step per update
 * call, returning true once its life has run out.
 */
namespace VertexColorTest
{
	using Microsoft.DirectX;
	public class Particle
	{
		private Vector3 position;
	    private Vector3 velocity;
	    /// <summary>
	    /// Life counter; it drops by one per update, so from 256 the particle expires on the 256th
	    /// call.
	    /// </summary>
	    private float ttl = 256.0f;

        public Particle(Vector3 pos, Vector3 dir)
        {
            position = pos;
            velocity = dir;
        }

        public Vector3 Position
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
            }

        }

        public Vector3 Velocity
        {
            get
            {
                return velocity;
            }

            set
            {
                velocity = value;
            }
        }

        public bool update()
        {
            // Each step moves the particle by a fifth of its velocity.
            position += (velocity * 0.2f);

            ttl--;
            // Expiry is only reported; further update calls still move the particle and push ttl
            // below zero.
            if (ttl <= 0.0f)
            {
                return true;
            }
            return false;
        }

        public float TTL
        {
            get
            {
                return ttl;
            }
            set
            {
                ttl = value;
            }
        }
	}
}
