/*
 * Sets up each level and drives controller rumble for the Game1 partial class. setupLevel restores
 * a few player fields, then matches gameplay.level against 1 to 12 and passes that level's numbers
 * to setLevel, setArchers and setMages, which only copy arguments into gameplay fields. A level
 * outside 1 to 12 gets the player reset and nothing else. createVibration stores motor strengths
 * and a duration on player, and updateVibration later sends them to the gamepad, so the two share
 * state through player and never call each other.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace DragonForce
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        // SETUP GAME

        public void setupLevel()
        {
            // reset player stuff between levels

            player.fireType = 2;
            // these go back to 181, their value in a new Player and one above their 180 speed
            // fields, just as fireType goes back to its default of 2
            player.targetTimer = 181;
            player.messageTimer = 181;
            player.invertMessageTimer = 181;

            // *********** NEW GAME *********** //

            if (gameplay.level == 1)
            {
                // each level has its own if, so at most one block runs; skyBoxOn is a separate
                // field from the skyboxEnabled flag that setLevel writes, and on most levels the
                // two differ, e.g. level 2 sets false and true
                gameplay.skyBoxOn = true;
                setLevel(Color.CornflowerBlue, Color.White, true, 100, 250);
                // levels 1 and 2 never call setMages, so the gameplay mage fields keep whatever
                // values they already held
                setArchers(150, 150, 1, 2, 1500, 10000, 300);

                // only levels 3 and 6 switch the countdown on; every other level turns it off and
                // zeroes minutes, seconds and splits
                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 2)
            {
                gameplay.skyBoxOn = false;
                setLevel(Color.DarkRed, Color.DarkRed, true, 50, 350);
                setArchers(150, 150, 1, 2, 1400, 9500, 290);

                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 3)
            {
                gameplay.skyBoxOn = true;
                setLevel(Color.Black, Color.White, false, 10, 250);
                setArchers(150, 150, 1, 1, 1300, 9000, 280);
                // mage settings begin at level 3; up to level 12 the attack range rises from 84 to
                // 110 and fireball speed from 0.9 to 2.0, while the fire threshold falls from 330
                // to 240
                setMages(84, 1, 1000, 12000, 330, 0.9f);

                player.timerOn = true;
                player.timerMinutes = 14;
                player.timerSeconds = 60;
                player.timerSplits = 0;
            }

            if (gameplay.level == 4)
            {
                gameplay.skyBoxOn = true;
                setLevel(Color.CornflowerBlue, Color.White, true, 80, 250);
                // from level 1 to 12 the archer spawn bounds drop from 1500 and 10000 to 750 and
                // 4000, and the fire threshold drops from 300 to 150
                setArchers(150, 150, 1, 1, 1200, 8500, 250);
                setMages(86, 1, 1000, 11500, 320, 1.0f);

                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 5)
            {
                gameplay.skyBoxOn = false;
                setLevel(Color.DarkRed, Color.Red, true, 10, 280);
                // archer values step up in stages: archerLevel is 1 on levels 1 to 4, 2 on levels
                // 5 to 8 and 3 on levels 9 to 12, and the arrow range goes from 150 to 200 at
                // level 5 and to 250 at level 9
                setArchers(150, 200, 2, 3, 1150, 8000, 240);
                setMages(88, 2, 1000, 11000, 310, 1.1f);

                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 6)
            {
                gameplay.skyBoxOn = false;
                setLevel(Color.Orange, Color.Orange, true, 80, 250);
                setArchers(150, 200, 2, 3, 1100, 7500, 230);
                setMages(90, 2, 1000, 10500, 300, 1.2f);

                player.timerOn = true;
                player.timerMinutes = 20;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 7)
            {
                gameplay.skyBoxOn = false;
                setLevel(Color.Turquoise, Color.Turquoise, true, 70, 250);
                setArchers(150, 200, 2, 2, 1000, 7000, 220);
                setMages(92, 2, 1000, 10000, 290, 1.3f);

                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 8)
            {
                gameplay.skyBoxOn = true;
                setLevel(Color.Black, Color.White, false, 70, 250);
                setArchers(150, 200, 2, 3, 950, 6500, 210);
                setMages(94, 2, 1000, 9500, 280, 1.4f);

                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 9)
            {
                gameplay.skyBoxOn = false;
                setLevel(Color.Purple, Color.Purple, true, 5, 250);
                setArchers(200, 250, 3, 3, 900, 6000, 200);
                setMages(96, 2, 1000, 9000, 270, 1.5f);

                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 10)
            {
                gameplay.skyBoxOn = true;
                setLevel(Color.Green, new Color(100,255,0,255), true, 100, 250);
                setArchers(200, 250, 3, 3, 850, 5500, 195);
                setMages(98, 2, 1000, 8500, 260, 1.6f);

                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 11)
            {
                gameplay.skyBoxOn = false;
                setLevel(Color.White, Color.White, true, 50, 220);
                setArchers(200, 250, 3, 3, 800, 4500, 180);
                setMages(100, 2, 900, 5000, 250, 1.8f);

                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

            if (gameplay.level == 12)
            {
                gameplay.skyBoxOn = false;
                setLevel(Color.DarkRed, Color.DarkRed, true, 40, 200);
                setArchers(200, 250, 3, 3, 750, 4000, 150);
                setMages(110, 2, 800, 4000, 240, 2.0f);

                player.timerOn = false;
                player.timerMinutes = 0;
                player.timerSeconds = 0;
                player.timerSplits = 0;
            }

       }



        /// <summary>
        /// copies the level's colours, skybox flag and fog values into gameplay; the fogEnd
        /// argument is stored in gameplay.fogDistance
        /// </summary>
        public void setLevel(Color backColor, Color skyColor, bool skyBox, int fogStart, int fogEnd)
        {
            gameplay.backgroundColor = backColor;
            gameplay.skyColor = skyColor;
            gameplay.skyboxEnabled = skyBox;
            gameplay.fogStart = fogStart;
            gameplay.fogDistance = fogEnd;
        }

        /// <summary>
        /// plain assignments into gameplay; archerFireRate is written to archerFireThreshold and
        /// the two spawn arguments to the min and max spawn-rate fields
        /// </summary>
        public void setArchers(int archerAttackRange, int archerArrowRange, int archerLevel, int maxArchersPerTower, int minArcherSpawn, int maxArcherSpawn, int archerFireRate)
        {
            gameplay.archerAttackRange = archerAttackRange;
            gameplay.archerArrowRange = archerArrowRange;
            gameplay.archerLevel = archerLevel;
            gameplay.maximumArchersPerTower = maxArchersPerTower;
            gameplay.minArcherSpawnRate = minArcherSpawn;
            gameplay.maxArcherSpawnRate = maxArcherSpawn;
            gameplay.archerFireThreshold = archerFireRate;
        }

        /// <summary>
        /// same pattern for mages, with no clamping; mageFireRate is stored as
        /// gameplay.mageFireThreshold
        /// </summary>
        public void setMages(int mageAttackRange, int maxMagesPerTower, int minMageSpawn, int maxMageSpawn, int mageFireRate, float mageFireballSpeed)
        {
            gameplay.mageAttackRange = mageAttackRange;
            gameplay.maximumMagesPerTower = maxMagesPerTower;
            gameplay.minMageSpawnRate = minMageSpawn;
            gameplay.maxMageSpawnRate = maxMageSpawn;
            gameplay.mageFireThreshold = mageFireRate;
            gameplay.mageFireballSpeed = mageFireballSpeed;
        }

        // VIBRATION

        public void createVibration(int duration, Vector3 listeningPosition, Vector3 emitterPosition, float damper, int motor)
        {
            // distance is measured in the X-Z plane only, so an emitter straight above or below
            // the listener counts as distance zero
            float distance = Vector2.Distance(new Vector2(listeningPosition.X, listeningPosition.Z), new Vector2(emitterPosition.X, emitterPosition.Z));

            // at or beyond player.vibrationDistance nothing changes and any rumble already running
            // continues; a vibrationDistance of 0 or less never passes this test, so the division
            // below never divides by zero
            if (distance < player.vibrationDistance)
            {
                // simplifies to (vibrationDistance - distance) / vibrationDistance, a straight
                // falloff from 1 at zero distance toward 0 at the edge; with the default 100, an
                // emitter 40 units away gives (60 / 50) / 2 = 0.6
                float motorPower = ((player.vibrationDistance - distance) / (player.vibrationDistance / 2)) / 2;

                // a new call replaces the remaining duration rather than adding to it, even when
                // the new rumble is weaker
                player.vibrationDuration = duration;

                // motor 1 sets only the left strength and 2 only the right, leaving the other side
                // at its last value; any other number sets both to the same strength
                if (motor == 1) player.vibeLeft = motorPower * damper;

                else if (motor == 2) player.vibeRight = motorPower * damper;

                else
                {
                    player.vibeLeft = motorPower * damper;
                    player.vibeRight = motorPower * damper;
                }
                    
            }
        }



        /// <summary>
        /// has to be called repeatedly: each call with time left spends one unit of
        /// vibrationDuration and resends the stored strengths, so a duration of N gives N calls of
        /// rumble before the motors stop
        /// </summary>
        public void updateVibration()
        {
            if (player.vibrationDuration > 0)
            {
                player.vibrationDuration--;
                GamePad.SetVibration(controllingPlayer, (player.vibeLeft), (player.vibeRight));
            }
            else if (player.vibrationDuration <= 0)
            {
                // every call after the countdown ends sends zero to both motors, but vibeLeft and
                // vibeRight keep their last values
                GamePad.SetVibration(controllingPlayer, 0, 0);
            }
        }

    }
}
