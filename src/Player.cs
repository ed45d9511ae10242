/*
 * Groups the player's mutable state as public fields with starting values, covering level timers,
 * menus, end-game display and rumble. setupLevel writes fireType, the three 181 timers and the
 * countdown fields at the start of each level. createVibration reads vibrationDistance and hands
 * rumble to updateVibration through vibrationDuration, vibeLeft and vibeRight. The class has no
 * methods, so nothing here keeps these values in range.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DragonForce
{
    public class Player
    {
        public bool regenerated = false;

        // target

        public Matrix targetMatrix;
        public Vector3 targetPosition;
        public int timerSeconds;
        public int timerMinutes;
        public int timerSplits;

       //timers

        public int demoTimer = 320;
        public int demoThreshold = 320;
        public int demoLoopTimer = 0;
        /// <summary>
        /// these three start one above their 180 speed fields, the same value setupLevel restores
        /// at the start of every level
        /// </summary>
        public int messageTimer = 181;
        public int messageSpeed = 180;
        public int invertMessageTimer = 181;
        public int invertMessageSpeed = 180;
        public int targetTimer = 181;
        public int targetSpeed = 180;
        public bool newGame = true;
        public bool gamePaused = false;
        public bool timerOn = false;
        /// <summary>
        /// alpha 0 makes this colour start fully transparent, unlike the opaque curtainColor below
        /// </summary>
        public Color creditColor = new Color(255, 255, 255, 0);
        public int creditTimer = 0;
        public int creditThreshold = 200;
        public int creditsCurrent = 0;
        public bool upgradeConfirmed = false;
        public float upgradePosition = -0.2f;

        // misc player stuff

        public int fireType = 2;
        public float scale = 7f;
        public float rotationX;
        public float rotationY;
        public float rotationZ;
        public float maxSpeed = 1.0f;
        public float minSpeed = 0.1f;
        public float speed;
        public float strafeSpeed = 0.0f;
        public float lift = 0.0f;
        public float fireTimer = 0;
        public float fireSpeed = 40;
        public float turnSpeed;
        public int frame = 0;
        public int frameTimer = 0;
        public int frameThreshold = 0;
        public int energy = 100;
        public int health = 100;

        // some player variables

        public bool isAlive = true;
        public bool isDead = false;
        public int hearingRange = 200;

        public int afterEffectTimer = 0;
        public int afterEffectThreshold = 1;

        public int afterEffectFadeSpeed = 5;

        // menu stuff

        public int menu = 0;
        public int menuItem = 1;
        /// <summary>
        /// all three menu colours carry an alpha of 55
        /// </summary>
        public Color menuSelectColor = new Color(255, 255, 220, 55);
        public Color menuColor = new Color(210,210,140, 55);
        public Color menuTitleColor = new Color(255, 150, 0, 55);
        public bool musicOn = true;
        public bool savingGame = false;
        public bool loadingGame = false;
        public bool resolutionChangeInProgress = false;
        public Color curtainColor = new Color(0, 0, 0, 255);

        // end game

        public int winCondition = 0;
        public float winScale = 0.5f;
        public Color winColor = new Color(255, 255, 255, 255);

        // vibration effects

        public int screenShakeDuration = 0;
        public float screenShakeIntensity = 0;

        /// <summary>
        /// decremented once per updateVibration call; while it stays above zero the gamepad keeps
        /// receiving vibeLeft and vibeRight
        /// </summary>
        public int vibrationDuration = 0;
        public float vibeLeft = 0;
        public float vibeRight = 0;
        /// <summary>
        /// horizontal rumble radius for createVibration: strength is 1 at distance 0 and 0.5 at 50,
        /// before the damper is applied, and no rumble starts at 100 or more
        /// </summary>
        public int vibrationDistance = 100;
    }
}
