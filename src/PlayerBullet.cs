/*
 * Field-only record for a player projectile: drawing values, a spread vector, damage, rotation
 * speed, and travel defaults of distance 0, range 100 and speed 0.6.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DragonForce
{
    public class PlayerBullet
    {
        // bullet directional stuff

        public Vector3 position;
        public Vector3 convertedPosition;
        public float scale = 0.01f;
        public Color color = Color.White;
        public Vector2 origin;
        public float rotation;
        public Texture2D texture;
        public int fadeSpeed;
        /// <summary>
        /// has no initializer, so unlike EnemyBullet's matrix it starts as the all-zero default
        /// Matrix rather than identity
        /// </summary>
        public Matrix bulletPosition;

        // material stuff

        public int type;
        public Vector3 spread;
        public int damage;
        public float rotationSpeed;

        public int distance = 0;
        public int range = 100;

        // real bullet stuff

        public float speed = 0.6f;
        public float acceleration = 0.0f;
    }
}
