/*
 * Holds the data for one textured effect and has no behaviour: a matrix, texture, two 3D
 * positions, origin, rotation, scale, colour and type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DragonForce
{
    public class AfterEffect
    {

        public Matrix matrixPosition;
        public Texture2D texture;
        public Vector3 position;
        public Vector2 origin;
        public Vector3 convertedPosition;
        public float rotation;
        public float scale;
        public Color color;
        public int type;

    }
}
