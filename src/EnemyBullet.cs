/*
 * Field-only record for an enemy projectile: orientation values, world and converted positions,
 * sprite drawing settings, and travel fields whose defaults are distance 0, range 100, speed 0.8
 * and no acceleration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DragonForce
{
    public class EnemyBullet
    {
        // bullet directional stuff

        public int serial;

        public Quaternion quatPos;

        public Vector3 position;

        public Vector3 convertedPosition;
        public float scale = 0.05f;
        public Color color = Color.White;
        public float rotation;
        public Vector2 origin;

        public float rotX;

        public float rotY;

        public float rotZ;

        public float direction;

        public float modelSize = 10f;

        public Texture2D texture;
        public int type;
        public int fadeSpeed;
        public int damage;
        /// <summary>
        /// Starts as the identity matrix, so the transform is usable before anything assigns one.
        /// </summary>
        public Matrix bulletPosition = Matrix.Identity;

        // real bullet stuff

        public float acceleration = 0.0f;

        public int distance = 0;

        public int range = 100;

        public float speed = 0.8f;

        public bool hasPassedBy = false;
    }
}
