/*
 * Field-only record for a 2D screen effect: position, an origin defaulting to (512, 512), scale
 * 1.5, type 1, and life, timer and rotation values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DragonForce
{
    public class ScreenFX
    {
        // screen effect placement

        public Vector2 position;
        public Vector2 origin = new Vector2(512, 512);

        public float scale = 1.5f;
        public Color color = Color.White;
        public int type = 1;
        public float rotation;


        // more

        public int life;

        public int timer = 0;

        public float bloodSpeed;

        public float rotationSpeed;

        public int rotationDirection;

    }
}
