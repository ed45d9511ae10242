/*
 * Holds each archer's mutable state as public fields with defaults. A new archer starts with
 * health 100, level 1, a white color and not dead. Its fire timer starts at 0, against a threshold
 * of 200.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace DragonForce
{
    // archer class
    public partial class Archer
    {
        public Vector2 convertedPosition;
        public Vector3 deathSpeed;
        public Vector3 deathDirection;

        public Quaternion quatPos;

        public Matrix archerMatrix = Matrix.Identity;
        public int health = 100;
        public int attackRange;

        public float speed;
        public float rotation;
        public float rotation2;
        public float elevation;

        public int level = 1;

        public int fireTimer = 0;
        public int fireThreshold = 200;

        public Color color = Color.White;

        public float turnSpeed = 0.02f;

        public bool isDead = false;
    }
}
