/*
 * Field-only record for a textured point sprite with a 3D position, a speed vector, a life counter
 * and flash settings; origin defaults to (150, 150), scale to 10 and colorDirection to 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DragonForce
{
    public class PointSprite
    {

        public Texture2D texture;
        public Vector3 position;
        public Vector2 origin = new Vector2(150, 150);
        public Vector3 convertedPosition;
        public Vector3 speed;
        public float direction;
        public float rotation;
        public float scale = 10;
        public int life;
        public Color color = Color.White;
        public int type;
        public int distance = 0;
        public int colorDirection = 1;
        public int flashSpeed;

    }
}
