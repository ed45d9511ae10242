/*
 * Plays level 1 and level 3 missions through the virtual controller and checks flight, bounds,
 * fireballs, energy, flame breath, tower occupants and collapses. Tests read and write Game1's
 * private lists and fields: they place the player with PlacePlayer and seed archers, mages and
 * spawn thresholds directly. Waits use bounded Until calls, so a miss shows as a TimeoutException.
 * Frames run with draw: false wherever nothing is read from the screen. PeakRumble is reset when
 * each game starts, so its checks see only that game's rumble.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DragonForce.Tests
{
    public class GameplayTests
    {
        // Level 1: the player starts at (0, -110, -190) facing +z; the fort's row is at z = -90,
        // keeps at x = -30 and 30, the long wall at x = 0.
        static Tower At(GameDriver game, float x)
        {
            // Single throws unless exactly one tower sits at that x, so looking up a tower after
            // it has been removed fails.
            return game.Towers.Single(t => t.position.X == x);
        }

        /// <summary>Waits out the fireball's reload (fireSpeed 40 frames), then pulls the right trigger.</summary>
        static void Fire(GameDriver game)
        {
            // After the wait, the right trigger (axis 5) is held fully for two frames, then
            // released with one more frame to finish the press.
            game.Frames(41, draw: false);
            game.Axis(5, 1);
            game.Frames(2);
            game.Axis(5, 0);
            game.Frames(1);
        }

        [Fact]
        public void FlightMovesTurnsAndTogglesInversionAndTarget()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                Vector3 start = game.PlayerPosition;
                // Left stick up for 60 frames must move the player more than 10 units along +z,
                // the way it faces at the start.
                game.Axis(1, 1);
                game.Frames(60, draw: false);
                game.Axis(1, 0);
                Assert.True(game.PlayerPosition.Z > start.Z + 10, "the left stick flies forward");

                // The right stick's X axis held for 30 frames turns the player, so its world
                // matrix no longer faces the identity's Forward.
                game.Axis(2, 1);
                game.Frames(30, draw: false);
                game.Axis(2, 0);
                Assert.NotEqual(Matrix.Identity.Forward, game.Field<Matrix>("playerWorld").Forward);

                game.Hold(Buttons.LeftTrigger, true);
                game.Axis(4, 1);
                game.Axis(1, 1);
                game.Frames(30, draw: false);
                Assert.Equal(0.5f, game.Player.speed);
                game.Axis(1, 0);
                game.Axis(4, 0);

                // X flips inversion, which the test expects to end false, and starts the invert
                // message timer. Y turns targetOn off.
                game.Press(Buttons.X);
                Assert.False(game.Gameplay.controllerInverted);
                Assert.True(game.Player.invertMessageTimer < game.Player.invertMessageSpeed, "Y-AXIS NORMAL shows");
                game.Press(Buttons.Y);
                Assert.False(game.Gameplay.targetOn);
            }
        }

        [Fact]
        public void TheFlightAreaTheGroundAndTowersBoundThePlayer()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                // From z = 240, 60 frames of forward flight must leave z below 252.
                game.PlacePlayer(new Vector3(0, -100, 240));
                game.Axis(1, 1);
                game.Frames(60, draw: false);
                Assert.True(game.PlayerPosition.Z < 252, "the far edge stops the player");

                // The player is placed 25 units in front of the keep at x = -30, with the stick
                // still pushed forward. After 100 frames the player must not have passed z = -95,
                // short of the fort's row at -90.
                game.PlacePlayer(new Vector3(-30, -110, -115));
                game.Frames(100, draw: false);
                Assert.True(game.PlayerPosition.Z < -95, "the keep blocks the player");
                game.Axis(1, 0);

                game.PlacePlayer(new Vector3(0, -110, -190));
                // Right stick Y is held for 60 frames from the start position, yet the player must
                // stay more than 20 above groundLevel.
                game.Axis(3, 1);
                game.Frames(60, draw: false);
                game.Axis(3, 0);
                Assert.True(game.PlayerPosition.Y > game.Gameplay.groundLevel + 20, "the ground stops the descent");
            }
        }

        [Fact]
        public void FireballsCostEnergyAndDamageWallsArchersAndMages()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                // The player is placed 20 units in front of the long wall at x = 0 and faces it,
                // so the fireball flies at the wall.
                game.PlacePlayer(new Vector3(0, -110, -110));
                Fire(game);
                Assert.Equal(95, game.Player.energy);
                game.Until(() => At(game, 0).health < 300, 40);
                // Once the fireball lands, the wall's health must be exactly 250, down from 300.
                Assert.Equal(250, At(game, 0).health);

                // Added straight into Game1's list, in the fireball's path. The archer is expected
                // to go from 100 to 50, and the mage placed in its stead from 500 to 450.
                Archer archer = new Archer { position = new Vector3(0, -115, -100) };
                game.Archers.Add(archer);
                Fire(game);
                game.Until(() => archer.health < 100, 40);
                Assert.Equal(50, archer.health);

                Mage mage = new Mage { position = archer.position };
                game.Archers.Remove(archer);
                game.Mages.Add(mage);
                Fire(game);
                game.Until(() => mage.health < 500, 40);
                Assert.Equal(450, mage.health);
            }
        }

        [Fact]
        public void EnergyRegeneratesOnlyAfterThePauseAndLowEnergyCannotFire()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                Fire(game);
                Assert.Equal(95, game.Player.energy);
                // 340 more frames leave energy at 95, so regeneration has not yet begun. Within
                // the next 40 frames it must reach 100.
                game.Frames(340, draw: false);
                Assert.Equal(95, game.Player.energy);
                game.Until(() => game.Player.energy == 100, 40);

                // With energy at 4 and the regen pause timer cleared, a shot must neither spend
                // energy nor add to myPlayerBulletList.
                game.Player.energy = 4;
                game.Gameplay.playerEnergyRegenPauseTimer = 0;
                int shots = game.Field<List<PlayerBullet>>("myPlayerBulletList").Count;
                Fire(game);
                Assert.Equal(4, game.Player.energy);
                Assert.Equal(shots, game.Field<List<PlayerBullet>>("myPlayerBulletList").Count);
            }
        }

        [Fact]
        public void FlameBreathNeedsItsUpgradeThenBurnsEnergy()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                // Without the upgrade, LeftShoulder keeps fireType 2. Once playerFireAvailable is
                // set it switches to 1, and RightShoulder goes back to 2.
                game.Press(Buttons.LeftShoulder);
                Assert.Equal(2, game.Player.fireType);

                game.Gameplay.playerFireAvailable = true;
                game.Press(Buttons.LeftShoulder);
                Assert.Equal(1, game.Player.fireType);
                game.Axis(5, 1);
                game.Frames(60, draw: false);
                game.Axis(5, 0);
                // The trigger is held 60 frames, which at one energy every six frames is ten; the
                // bound leaves a margin of one.
                Assert.True(game.Player.energy <= 91, "one energy every six frames");
                Assert.Contains(game.Field<List<PlayerBullet>>("myPlayerBulletList"), b => b.type == 1);

                game.Press(Buttons.RightShoulder);
                Assert.Equal(2, game.Player.fireType);
            }
        }

        [Fact]
        public void KeepsTakeNoDamageWhileArchersHoldThem()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                Tower keep = At(game, -30);
                // One occupying archer keeps the keep at 800 health thirty frames after a hit.
                // With occupyingArchers cleared, the next fireball takes it to 750.
                keep.occupyingArchers = 1;
                game.PlacePlayer(new Vector3(-30, -110, -110));
                Fire(game);
                game.Frames(30, draw: false);
                Assert.Equal(800, keep.health);

                keep.occupyingArchers = 0;
                Fire(game);
                game.Until(() => keep.health < 800, 40);
                Assert.Equal(750, keep.health);
            }
        }

        [Fact]
        public void TowersSpawnArchersWhoShootAndHurtThePlayer()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                // Zero thresholds make every tower spawn at once. After 10 frames each type-1
                // tower holds two archers, four in all.
                game.Towers.ForEach(t => t.archerTowerSpawnThreshold = 0);
                game.Frames(10, draw: false);
                Assert.All(game.Towers.Where(t => t.type == 1), t => Assert.Equal(2, t.occupyingArchers));
                Assert.Equal(4, game.Archers.Count);

                // The player is placed close to the fort, and up to 2000 frames are allowed for
                // the first hit.
                game.PlacePlayer(new Vector3(0, -110, -150));
                game.Until(() => game.Player.health < 100, 2000);
                Assert.NotEmpty(game.Field<List<ScreenFX>>("myScreenFXList"));
                Assert.True(game.Player.screenShakeDuration > 0);
                // Two more frames let the rumble reach the virtual pad, whose callback keeps the
                // strongest motor value.
                game.Frames(2, draw: false);
                Assert.True(GameDriver.PeakRumble > 30000, "a hit rumbles the pad");
            }
        }

        [Fact]
        public void MageTowersSpawnMagesWhoCastAtThePlayer()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(3);
                // Archer spawning is stopped and existing archers removed, so any damage comes
                // from the mages of the one type-4 tower.
                game.Towers.ForEach(t => t.archerTowerSpawnThreshold = int.MaxValue);
                game.Archers.Clear();
                Tower mageTower = game.Towers.Single(t => t.type == 4);
                mageTower.mageTowerSpawnThreshold = 0;
                game.Frames(10, draw: false);
                Assert.Equal(game.Gameplay.maximumMagesPerTower, mageTower.occupyingMages);
                // Spawned mages carry their tower's serial, so counting by serial ties them to
                // this tower.
                Assert.Equal(game.Gameplay.maximumMagesPerTower, game.Mages.Count(m => m.serial == mageTower.serial));

                game.PlacePlayer(new Vector3(0, -75, -100));
                game.Until(() => game.Player.health < 100, 1500);
                // One cast takes the player's health from 100 to 80.
                Assert.Equal(80, game.Player.health);
            }
        }

        [Fact]
        public void DeadArchersFallAndTowersCollapseWithDustAndRumbleNearby()
        {
            using (GameDriver game = new GameDriver())
            {
                game.StartMission(1);
                Tower keep = At(game, -30);
                keep.archerTowerSpawnThreshold = 0;
                game.Frames(5, draw: false);
                // One of the keep's own archers, found by serial. Zero health marks it dead on the
                // next frame and drops the keep's count from two to one. It stays in the list
                // until it is removed within 400 frames.
                Archer archer = game.Archers.First(a => a.serial == keep.serial);
                archer.health = 0;
                game.Frames(1, draw: false);
                Assert.True(archer.isDead);
                Assert.Equal(1, keep.occupyingArchers);
                game.Until(() => !game.Archers.Contains(archer), 400);

                Tower wall = At(game, 0);
                // The wall collapses while the player is 110 units from the row at z = -90, and
                // PeakRumble must stay 0.
                wall.health = 0;
                game.PlacePlayer(new Vector3(0, -110, -200));
                game.Until(() => !game.Towers.Contains(wall), 600);
                Assert.Equal(0, GameDriver.PeakRumble);

                // The keep collapses with the player 40 units away. Within 30 frames a type-1
                // point sprite appears, and after the keep's removal the pad must have rumbled.
                keep.health = 0;
                game.PlacePlayer(new Vector3(-30, -110, -130));
                game.Frames(30, draw: false);
                Assert.Contains(game.Field<List<PointSprite>>("myPointSpriteList"), p => p.type == 1);
                game.Until(() => !game.Towers.Contains(keep), 600);
                game.Frames(2, draw: false);
                Assert.True(GameDriver.PeakRumble > 0, "a collapse within reach rumbles the pad");
            }
        }
    }
}
