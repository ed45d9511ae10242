using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DragonForce
{
    /// <summary>
    /// Plain data record for one archer; Game1 fills every field when the archer is created, in the
    /// initial tower population or in a later spawn.
    /// </summary>
    public partial class Archer
    {
        /// <summary>
        /// Equal to the serial of the tower that created it; nothing else links the archer to that
        /// tower.
        /// </summary>
        public int serial; // what tower spawned this?
        public Vector3 position; // absolute world position of archer
        public Vector3 target; // who is the archer attacking?
        public float timer; // when nothing to shoot, do "sightseeing"
        public float fireballTimer; // this determines when an arrow is spawned
        public bool isSeeing, isWaiting;
        public BoundingSphere sourceSphere;
    }
}
