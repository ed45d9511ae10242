/*
 * Holds one tower's state as public fields with no behaviour of its own: bounds, placement, type,
 * health starting at 1000, occupant counts, a death flag and timer/threshold pairs.
 */
#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace DragonForce
{
	public class Tower
	{
	    public BoundingBox sourceBox;
	    
		public Vector3 position;
		public float scale;
		
		public int type;
		public int health = 1000;
		public int serial;
		
		public int occupyingArchers = 0;
		public int occupyingMages = 0;
		
		public bool isDead = false;
		
		public int dustTimer = 0;
		public int dustThreshold = 20;
		
		public int archerTowerSpawnTimer = 0;
		/// <summary>
		/// With no initializer this stays zero until assigned, unlike dustThreshold.
		/// </summary>
		public int archerTowerSpawnThreshold;
		
		public int mageTowerSpawnTimer = 0;
		public int mageTowerSpawnThreshold;
		
		public Tower()
		{
			
		}
	}
}
