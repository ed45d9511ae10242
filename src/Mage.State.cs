/*
 * Holds the per-mage state of the partial Mage class as public fields with starting values such as
 * 500 health, turn speed 0.02, frame threshold 3, fire threshold 200 and attack range 100; these
 * are separate from the gameplay mage fields that setMages writes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DragonForce
{
    public partial class Mage
    {
        // ENEMIES

        public Vector3 deathSpeed;
        public Vector3 deathDirection;
        public Quaternion quatPos;
        public Matrix mageMatrix = Matrix.Identity;
        public Vector2 convertedPosition;
        public int health = 500;
        public float rotation;
        public float rotation2;
        public float speed;
        public float elevation;
        public float turnSpeed = 0.02f;
        public int frame;
        public int frameTimer = 0;
        public int frameThreshold = 3;
        public int level = 1;
        public int fireTimer = 0;
        public int fireThreshold = 200;
        public int attackRange = 100;
        public Color color = Color.White;
        public bool isDead = false;

    }
}
