using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DragonForce
{
    /// <summary>
    /// Plain data record for one mage, with the same fields as Archer; Game1 fills them at creation
    /// or spawn.
    /// </summary>
    public partial class Mage
    {
        /// <summary>
        /// Equal to the serial of the tower that created it; nothing else links the mage to that
        /// tower.
        /// </summary>
        public int serial; // what tower spawned this?
        public Vector3 position; // absolute world position of mage
        public Vector3 target; // who is the mage attacking?
        public float timer; // when nothing to shoot, do "sightseeing"
        public float fireballTimer; // this determines when a spell is spawned
        public bool isSeeing, isWaiting;
        public BoundingSphere sourceSphere;
    }
}
