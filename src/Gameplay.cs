/*
 * Gathers game-wide settings and tuning values as public fields with defaults, grouped into world,
 * player, archer and mage values. The class has no methods, so any behavior lives in code that
 * reads or changes these fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System;

// Dragon Force
namespace DragonForce
{
    // gameplay control
    public class Gameplay
    {
        public bool targetOn = true;
        public bool controllerInverted = true;
        public bool gameStarted = false;
        public Vector2 mapLevelPosition = new Vector2(0.5f, 0.5f);
        public Vector2 mapTargetPosition = new Vector2(0.3869f, 0.3409f);

        public bool skyBoxOn = true;
        /// <summary>
        /// Game state is kept as a string, so any check against it must match the exact text; it
        /// starts as "Intro".
        /// </summary>
        public String gameState = "Intro";

        public int groundLevel = -140;  // used for spawning enemies
        public int castleLevel = -120;  // used for spawning towers and barracks

        // used for background and testing
        public bool skyboxEnabled = true;
        public Color skyColor = Color.White;
        public Color backgroundColor = Color.CornflowerBlue;
        /// <summary>
        /// The light direction is not unit length: its length is sqrt(0.25 + 1 + 0.25), about 1.22.
        /// With Y at -1 it points mostly downward.
        /// </summary>
        public Vector3 lightDirection = new Vector3(0.5f, -1.0f, -0.5f);
        public int fogStart = 100;
        public int fogDistance = 250;

        public int level = 1;

        // player
        public int playerEnergyDrainTimer = 0;
        /// <summary>
        /// Energy drain and regeneration each pair a timer with a rate and a threshold or pause.
        /// Every timer starts at 0 except the regen pause timer, which starts at 500.
        /// </summary>
        public int playerEnergyDrainRate = 5;
        public int playerMaxHealth = 100;
        public int playerMaxEnergy = 100;
        public int playerEnergyRegenRate = 1;
        public int playerEnergyRegenTimer = 0;
        public int playerEnergyRegenThreshold = 3;
        public int playerEnergyRegenPauseTimer = 500;
        public int playerEnergyRegenPause = 300;

        public int playerFireballFireRate = 50;
        public float playerBulletSpeed = 1.2f;
        public int playerFireBallRange = 75;
        public int playerFireRange = 65;
        public int playerFireBallDamage = 50;
        public int playerFireDamage = 1;

        public bool playerFireBallAvailable = true;
        public bool playerFireAvailable = true;

        // archers
        public int archerAttackRange = 100;
        public int archerArrowRange = 150;
        public int archerLevel = 1;
        public int maximumArchersPerTower = 3;
        /// <summary>
        /// With these bounds, archer spawn delays span 1 to 10 seconds.
        /// </summary>
        public int minArcherSpawnRate = 1000; // milliseconds
        public int maxArcherSpawnRate = 10000; // milliseconds
        /// <summary>
        /// The default of 300 differs from the Archer class's own fireThreshold default of 200.
        /// </summary>
        public int archerFireThreshold = 300;

        // mages
        public int mageAttackRange = 80;
        public int maximumMagesPerTower = 2;
        /// <summary>
        /// With these bounds, mage spawn delays span 1 to 2 seconds.
        /// </summary>
        public int minMageSpawnRate = 1000; // milliseconds
        public int maxMageSpawnRate = 2000; // milliseconds
        public int mageFireThreshold = 300;
        public float mageFireballSpeed = 1.2f;
    }
}
