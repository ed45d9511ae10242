/*
 * Runs enemy and projectile combat on each call: archers and mages bark, die and tumble to the
 * ground, turn toward the player and fire arrows or fireballs, mages heal wounded archers, and
 * both sides' projectiles move, hit and leave trails. The player's position is read throughout as
 * camera.desiredTarget. Each actor or projectile list has a delete list that is filled while the
 * main list is enumerated and emptied at the end of the same method. A death lowers the occupant
 * count on towers sharing its serial, and updatePlayerBullets reads those counts before damaging a
 * tower.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace DragonForce
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ DRAW TERRAIN

        private void DrawTerrain(Matrix view, Matrix projection)
        {
            // Each mesh's effects are configured before that mesh is drawn. The foreach casts
            // every effect to BasicEffect, so a terrain model with any other effect type would
            // throw an InvalidCastException here.
            foreach (ModelMesh aMesh in terrain.Meshes)
            {
                foreach (BasicEffect effect in aMesh.Effects)
                {
                    // Only View and Projection are set, so each effect keeps whatever World matrix
                    // it already carries.
                    effect.View = view;
                    effect.Projection = projection;


                    // Default lighting is applied per vertex rather than per pixel.
                    effect.PreferPerPixelLighting = false;
                    effect.EnableDefaultLighting();
                    // The specular tint is green-leaning, with red 0.2, green 0.5 and blue 0, and
                    // the highlight is tightened by a power of 12.
                    effect.SpecularColor = new Vector3(0.2f, 0.5f, 0.0f);
                    effect.SpecularPower = 12.0f;

                    // The fog colour is the gameplay background colour, so terrain blends into it
                    // between fogStart and fogDistance.
                    effect.FogEnabled = true;
                    effect.FogColor = (gameplay.backgroundColor.ToVector3());
                    effect.FogStart = gameplay.fogStart;
                    effect.FogEnd = gameplay.fogDistance;

                }
                // The draw happens after the inner loop has finished, because the mesh renders
                // through the effects just configured.
                aMesh.Draw();

            }


        }

        // ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ UPDATE ARCHERS

        public void updateArchers()
        {

            // This first pass only plays random voice lines, for archers whose distance to the
            // player is inside their own attack range.
            foreach (Archer theArcher in myArcherList) // for each creature
            {

                if (Vector3.Distance(theArcher.position, camera.desiredTarget) < theArcher.attackRange)
                {
                    // Random.Next(1, 17000) returns 1 to 16999, so each matched value below has a
                    // 1 in 16999 chance per archer per call.
                    int rando2 = randomizer.Next(1, 17000);

                    // A lone archer can only say the TALKdie line, on the value 500. With two or
                    // more archers, eight different lines share eight different values. For
                    // example, 4000 plays TALKbehindYou only when at least two archers exist.
                    if (myArcherList.Count == 1)
                    {


                        if (rando2 == 500) createPositionalSound(TALKdie, camera.desiredTarget, theArcher.position);
                    }

                    if (myArcherList.Count > 1)
                    {
                        if (rando2 == 2000) createPositionalSound(TALKdie, camera.desiredTarget, theArcher.position);

                        if (rando2 == 4000) createPositionalSound(TALKbehindYou, camera.desiredTarget, theArcher.position);

                        if (rando2 == 6000) createPositionalSound(TALKcoverMe, camera.desiredTarget, theArcher.position);

                        if (rando2 == 8000) createPositionalSound(TALKlookout, camera.desiredTarget, theArcher.position);

                        if (rando2 == 10000) createPositionalSound(TALKreloading, camera.desiredTarget, theArcher.position);

                        if (rando2 == 12000) createPositionalSound(TALKtargetEngaged, camera.desiredTarget, theArcher.position);

                        if (rando2 == 14000) createPositionalSound(TALKwatchFlanks, camera.desiredTarget, theArcher.position);

                        if (rando2 == 16000) createPositionalSound(TALKwatchout, camera.desiredTarget, theArcher.position);


                    }

                }

            }

            //~~~~~~~ check for dead creatures~~~~~

            foreach (Archer theArcher in myArcherList) // for each creature
            {

                // The isDead check makes this setup run once per death, even though health stays
                // at or below zero afterwards. The starting speed is 0.3 on each axis.
                if (theArcher.health <= 0 && !theArcher.isDead)
                {
                    theArcher.isDead = true;
                    theArcher.deathSpeed.X = 0.3f;
                    theArcher.deathSpeed.Z = 0.3f;
                    theArcher.deathSpeed.Y = 0.3f;

                    theArcher.deathDirection = new Vector3(randomizer.Next(1, 3), randomizer.Next(1, 3), 1);


                    // Next(1, 4) yields 1 to 3. 1 plays FXarcherDie[1], 2 plays FXscream, and 3
                    // plays FXscream2.
                    int rando = randomizer.Next(1, 4);


                    if (rando == 1) createPositionalSound(FXarcherDie[1], camera.desiredTarget, theArcher.position);
                    else if (rando == 2) createPositionalSound(FXscream, camera.desiredTarget, theArcher.position);
                    else createPositionalSound(FXscream2, camera.desiredTarget, theArcher.position);

                    foreach (Tower theTower in myTowerList)
                    {
                       if (theTower.serial == theArcher.serial)
                        {
                            theTower.occupyingArchers--;

                        }
                    }

                }

                // A dead archer tumbles each call. It drifts sideways and rises by deathSpeed.Y,
                // which loses 0.01 per call. Starting at 0.3, it reaches zero after about 30
                // calls, and the body then falls until it passes below groundLevel.
                if (theArcher.isDead)
                {

                    if (theArcher.deathDirection.X == 1) theArcher.position.X += theArcher.deathSpeed.X;
                    if (theArcher.deathDirection.X == 2) theArcher.position.X -= theArcher.deathSpeed.X;

                    if (theArcher.deathDirection.Z == 1) theArcher.position.Z += theArcher.deathSpeed.Z;
                    if (theArcher.deathDirection.Z == 2) theArcher.position.Z -= theArcher.deathSpeed.Z;

                    theArcher.position.Y += theArcher.deathSpeed.Y;

                    // The horizontal speed shrinks by 0.005 per call while its magnitude is above
                    // 0.1. From 0.3 that takes about 40 calls, after which the drift continues at
                    // roughly 0.1.
                    if (theArcher.deathSpeed.X > 0.1) theArcher.deathSpeed.X -= 0.005f;
                    if (theArcher.deathSpeed.X < -0.1) theArcher.deathSpeed.X += 0.005f;
                    if (theArcher.deathSpeed.Z > 0.1) theArcher.deathSpeed.Z -= 0.005f;
                    if (theArcher.deathSpeed.Z < -0.1) theArcher.deathSpeed.Z += 0.005f;

                    theArcher.deathSpeed.Y -= 0.01f;

                    if (theArcher.position.Y < gameplay.groundLevel) myArcherDeleteList.Add(theArcher);
                }


            }


            //~~~~~~~ aim at player ~~~~~~~~


            foreach (Archer theArcher in myArcherList) // for each creature
            {

                // qDir rotates Vector3.Forward onto the direction from the archer to the player.
                // Acos of the dot product gives the angle, and the cross product gives the axis
                // about which to turn.
                if (Vector3.Distance(camera.desiredTarget, theArcher.position) < theArcher.attackRange)
                {
                    Vector3 dir = camera.desiredTarget - theArcher.position;
                    dir.Normalize();
                    float angle = (float)Math.Acos(Vector3.Dot(dir, Vector3.Forward));
                    Vector3 axis = Vector3.Cross(Vector3.Forward, dir);
                    axis.Normalize();
                    Quaternion qDir = Quaternion.CreateFromAxisAngle(axis, angle);


                    // The timer only counts while the player is in range, and it counts even for
                    // dead archers or a dead player. A shot fires on the first in-range call where
                    // it exceeds fireThreshold. For example, a threshold of 60 gives one arrow
                    // every 61 in-range calls.
                    theArcher.fireTimer++;

                    if (!theArcher.isDead && player.isAlive)
                    {

                        if (theArcher.fireTimer > theArcher.fireThreshold)
                        {
                            theArcher.fireTimer = 0;


                            // enemyBullet is a shared field, but each shot gets a new instance,
                            // and that instance lives on in myEnemyBulletList.
                            enemyBullet = new EnemyBullet();

                            enemyBullet.position.X = theArcher.position.X;
                            enemyBullet.position.Y = theArcher.position.Y + 2;
                            enemyBullet.position.Z = theArcher.position.Z;

                            // The spawn point is 2 units above the archer, with the aiming
                            // rotation applied first. The matrix's Forward vector is what
                            // updateEnemyBullets moves the arrow along.
                            enemyBullet.bulletPosition = Matrix.CreateFromQuaternion(qDir) * Matrix.CreateTranslation(enemyBullet.position);

                            // updateEnemyBullets matches this serial against archers, to pick
                            // which archer may taunt after a hit.
                            enemyBullet.serial = theArcher.serial; // keep track of which tower each arrow belongs to

                            enemyBullet.modelSize = 10;

                            enemyBullet.scale = 0.02f;

                            // Type 1 is the arrow. updateEnemyBullets and drawEnemyBullets branch
                            // on this value.
                            enemyBullet.type = 1;

                            // Levels 1 to 3 step damage 10, 15 and 20 and speed 0.7, 0.8 and 0.9.
                            // Any other level sets none of color, damage or speed here.
                            if (theArcher.level == 1)
                            {
                                enemyBullet.color = Color.Green;
                                enemyBullet.damage = 10;
                                enemyBullet.speed = 0.7f;
                            }

                            if (theArcher.level == 2)
                            {
                                enemyBullet.color = Color.Orange;
                                enemyBullet.damage = 15;
                                enemyBullet.speed = 0.8f;
                            }

                            if (theArcher.level == 3)
                            {
                                enemyBullet.color = Color.Red;
                                enemyBullet.damage = 20;
                                enemyBullet.speed = 0.9f;
                            }


                            enemyBullet.texture = TEXarrowTrail;
                            enemyBullet.origin = new Vector2(25, 25);
                            enemyBullet.direction = theArcher.rotation - 1.7f;
                            enemyBullet.rotation = theArcher.rotation - 1.7f;
                            // updateEnemyBullets compares range against a per-call counter, so it
                            // limits how many updates the arrow lives, not a distance in world
                            // units.
                            enemyBullet.range = gameplay.archerArrowRange;
                            myEnemyBulletList.Add(enemyBullet);
                        }
                    }
                }
                // Facing runs for every archer, whether in range or dead. Atan2(dx, dz) gives the
                // heading in the ground plane toward the player.
                Vector2 delta = new Vector2(camera.desiredTarget.X, camera.desiredTarget.Z) - new Vector2(theArcher.position.X, theArcher.position.Z);
                float angleWorldRotation = (float)Math.Atan2(delta.X, delta.Y);

                // WrapAngle keeps the difference between -π and π, so the archer turns the short
                // way round. Scaling by turnSpeed eases the turn. For example, 1 radian off with
                // turnSpeed 0.1 turns 0.1 radians this call.
                float wrappedAmount = MathHelper.WrapAngle(angleWorldRotation + 1.7f - theArcher.rotation) * theArcher.turnSpeed;
                theArcher.rotation += wrappedAmount; // change in rotation 



                // The matrix is rebuilt from rotation and position each call, so the death tumble
                // moves the drawn model too.
                theArcher.archerMatrix = Matrix.CreateRotationY(theArcher.rotation) * Matrix.CreateTranslation(theArcher.position);  // place the archer in the correct position
            }


            //~~~~~~ delete dead creatures

            foreach (Archer theArcher in myArcherDeleteList)
            {
                // Removal happens only after all three passes over myArcherList have finished.
                myArcherList.Remove(theArcher);
            }

            // Clearing keeps already removed archers from being removed again on the next call.
            myArcherDeleteList.Clear();


        }


        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ UPDATE MAGES

        public void updateMages()
        {

            //~~~~~~~ check for dead creatures~~~~~

            foreach (Mage aMage in myMageList) // for each creature
            {
                if (aMage.health <= 0 && !aMage.isDead)
                {
                    aMage.isDead = true;
                    aMage.deathSpeed.X = 0.3f;
                    aMage.deathSpeed.Z = 0.3f;
                    aMage.deathSpeed.Y = 0.3f;

                    aMage.deathDirection = new Vector3(randomizer.Next(1, 3), randomizer.Next(1, 3), 1);


                    int rando = randomizer.Next(1, 4);


                    if (rando == 1) createPositionalSound(FXarcherDie[1], camera.desiredTarget, aMage.position);
                    else if (rando == 2) createPositionalSound(FXscream, camera.desiredTarget, aMage.position);
                    else createPositionalSound(FXscream2, camera.desiredTarget, aMage.position);

                    foreach (Tower theTower in myTowerList)
                    {
                        if (theTower.serial == aMage.serial)
                        {
                            theTower.occupyingMages--;

                        }
                    }

                }

                // This is the same tumble as for archers. Upward speed falls by 0.01 per call
                // until the body drops below groundLevel and is queued for deletion.
                if (aMage.isDead)
                {

                    if (aMage.deathDirection.X == 1) aMage.position.X += aMage.deathSpeed.X;
                    if (aMage.deathDirection.X == 2) aMage.position.X -= aMage.deathSpeed.X;

                    if (aMage.deathDirection.Z == 1) aMage.position.Z += aMage.deathSpeed.Z;
                    if (aMage.deathDirection.Z == 2) aMage.position.Z -= aMage.deathSpeed.Z;

                    aMage.position.Y += aMage.deathSpeed.Y;

                    if (aMage.deathSpeed.X > 0.1) aMage.deathSpeed.X -= 0.005f;
                    if (aMage.deathSpeed.X < -0.1) aMage.deathSpeed.X += 0.005f;
                    if (aMage.deathSpeed.Z > 0.1) aMage.deathSpeed.Z -= 0.005f;
                    if (aMage.deathSpeed.Z < -0.1) aMage.deathSpeed.Z += 0.005f;

                    aMage.deathSpeed.Y -= 0.01f;

                    if (aMage.position.Y < gameplay.groundLevel) myMageDeleteList.Add(aMage);
                }


            }


            //~~~~~~~ aim at player ~~~~~~~~


            foreach (Mage aMage in myMageList) // for each creature
            {
                // In range, a mage fires only after fireTimer passes fireThreshold and a
                // nine-frame cast animation completes.
                if (Vector3.Distance(camera.desiredTarget, aMage.position) < aMage.attackRange)
                {
                    Vector3 dir = camera.desiredTarget - aMage.position;
                    dir.Normalize();
                    float angle = (float)Math.Acos(Vector3.Dot(dir, Vector3.Forward));
                    Vector3 axis = Vector3.Cross(Vector3.Forward, dir);
                    axis.Normalize();
                    Quaternion qDir = Quaternion.CreateFromAxisAngle(axis, angle);


                    aMage.fireTimer++;

                    // The single & evaluates both operands, but on bools it gives the same result
                    // as &&.
                    if (!aMage.isDead & player.isAlive)
                    {

                        if (aMage.fireTimer > aMage.fireThreshold)
                        {

                            // fireTimer is not reset until the fireball launches, so it stays
                            // above the threshold for the whole cast. frame then advances once
                            // every frameThreshold + 1 calls.
                            aMage.frameTimer++;

                            if (aMage.frameTimer > aMage.frameThreshold)
                            {
                                aMage.frameTimer = 0;
                                aMage.frame++;

                                // frame runs 0 to 8, and the fireball launches on the call where
                                // it would become 9.
                                if (aMage.frame > 8)
                                {
                                    // Next(1, 15) yields 1 to 14, so roughly one cast in 14
                                    // includes a spoken line, picked from three by Next(1, 4).
                                    int willTalk = randomizer.Next(1, 15);

                                    if (willTalk == 3)
                                    {
                                        int talkChoice = randomizer.Next(1, 4);

                                        if (talkChoice == 1) createPositionalSound(TALKspell1, camera.desiredTarget, aMage.position);
                                        if (talkChoice == 2) createPositionalSound(TALKspell2, camera.desiredTarget, aMage.position);
                                        if (talkChoice == 3) createPositionalSound(TALKspell3, camera.desiredTarget, aMage.position);

                                    }

                                    aMage.frame = 0;
                                    aMage.fireTimer = 0;
                                    createPositionalSound(FXfireBall, camera.desiredTarget, aMage.position);

                                    enemyBullet = new EnemyBullet();

                                    // Acceleration is zeroed, so the fireball travels at a
                                    // constant mageFireballSpeed.
                                    enemyBullet.speed = gameplay.mageFireballSpeed;
                                    enemyBullet.acceleration = 0;
                                    enemyBullet.position.X = aMage.position.X;
                                    enemyBullet.position.Y = aMage.position.Y + 2;
                                    enemyBullet.position.Z = aMage.position.Z;

                                    // The launch matrix starts 2 units above the mage, aimed along
                                    // qDir.
                                    enemyBullet.bulletPosition = Matrix.CreateFromQuaternion(qDir) * Matrix.CreateTranslation(enemyBullet.position);

                                    enemyBullet.origin = new Vector2(150, 150);
                                    // Type 2 is the fireball. Its damage field is not set here,
                                    // because updateEnemyBullets applies a flat 20 on hit.
                                    enemyBullet.type = 2;

                                    // The range is twice mageAttackRange, counted in updates by
                                    // updateEnemyBullets.
                                    enemyBullet.range = gameplay.mageAttackRange * 2;


                                    enemyBullet.direction = aMage.rotation - 1.7f;
                                    enemyBullet.rotation = aMage.rotation - 1.7f;
                                    enemyBullet.scale = 0.01f;
                                    enemyBullet.texture = TEXfireBall;
                                    enemyBullet.position = camera.desiredTarget;
                                    enemyBullet.color = Color.OrangeRed;
                                    myEnemyBulletList.Add(enemyBullet);
                                }


                            }



                        }
                    }
                }
                else
                {
                    // Out of range, the same timer drives healing instead of firing.
                    aMage.fireTimer++;

                    if (!aMage.isDead)
                    {

                        if (aMage.fireTimer > aMage.fireThreshold)
                        {
                            // The timer resets even when no archer qualifies, so a heal is only
                            // tried once per threshold period.
                            aMage.fireTimer = 0;

                            //~~~~~~~~~~~heal nearby archers~~~~

                            if (myArcherList.Count > 0)
                            {
                                // This finds the first archer in list order that is within 200
                                // units, alive and below 100 health. It restores that archer to
                                // 100, marks both positions with sprites, and stops, so at most
                                // one archer is healed per period.
                                foreach (Archer archer in myArcherList)
                                {
                                    if (Vector3.Distance(archer.position, aMage.position) < 200)
                                    {
                                        if (archer.health < 100 && !archer.isDead)
                                        {
                                            createPositionalSound(FXheal, camera.desiredTarget, archer.position);
                                            archer.health = 100;

                                            createPointSprite(archer.position, 6);
                                            createPointSprite(aMage.position, 6);
                                            break;
                                        }
                                    }
                                }
                            }
                        }


                    }

                }

                // The facing update runs for every mage, whether in range or dead, using the same
                // short-way turn as archers.
                Vector2 delta = new Vector2(camera.desiredTarget.X, camera.desiredTarget.Z) - new Vector2(aMage.position.X, aMage.position.Z);

                float angleWorldRotation = (float)Math.Atan2(delta.X, delta.Y);

                float wrappedAmount = MathHelper.WrapAngle(angleWorldRotation + 1.7f - aMage.rotation) * aMage.turnSpeed;
                aMage.rotation += wrappedAmount; // change in rotation 

                aMage.mageMatrix = Matrix.CreateRotationY(aMage.rotation) * Matrix.CreateTranslation(aMage.position);  // place the mage in the correct position
            }



        }


        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ UPDATE ENEMY BULLETS

        public void updateEnemyBullets()
        {
            // Each bullet first moves, then is checked against the ground, the player, its range
            // and a near-miss radius, and finally leaves a trail sprite.
            foreach (EnemyBullet theEnemyBullet in myEnemyBulletList) // for each enemyBullet
            {

                // Post-multiplying by a translation shifts only the matrix's position. Forward is
                // unchanged, so the bullet flies straight at speed units per call.
                Vector3 transformed = theEnemyBullet.bulletPosition.Forward * theEnemyBullet.speed;
                theEnemyBullet.bulletPosition *= Matrix.CreateTranslation(transformed);
                theEnemyBullet.position = theEnemyBullet.bulletPosition.Translation;

                if (theEnemyBullet.position.Y < gameplay.groundLevel)
                {
                    myEnemyBulletDeleteList.Add(theEnemyBullet); // also remove arrow if it hits ground
                }

                // acceleration lets speed change over time. Fireballs set it to zero.
                theEnemyBullet.speed += theEnemyBullet.acceleration;

                // distance counts updates. With range 100, a bullet is queued for deletion on its
                // 101st update.
                theEnemyBullet.distance++;

                if (theEnemyBullet.type == 1)
                {
                    // A hit is any arrow within 3 units of the player. The arrow is queued for
                    // deletion below, so its damage lands once.
                    if (Vector3.Distance(theEnemyBullet.position, camera.desiredTarget) < 3)
                    {
                        // Next(1, 50) yields 1 to 49. About one hit in 49 lets the archer whose
                        // serial matches the arrow shout.
                        int talkMaybe = randomizer.Next(1, 50);

                        if (talkMaybe == 10)
                        {
                            foreach (Archer theArcherOne in myArcherList) // for each archer
                            {

                                if (theArcherOne.serial == theEnemyBullet.serial)
                                {
                                    createPositionalSound(TALKdie, camera.desiredTarget, theArcherOne.position);
                                }
                            }
                        }

                        int roar = randomizer.Next(1, 3);

                        // A new roar starts only after the previous instance has stopped, so roars
                        // never overlap. The old instance is disposed before being replaced, and
                        // Next(1, 3) picks one of the two sounds.
                        if (FXroar.State == SoundState.Stopped)
                        {
                            FXroar.Dispose();
                            if (roar == 1) FXroar = FXroar1.CreateInstance();
                            if (roar == 2) FXroar = FXroar2.CreateInstance();
                            FXroar.Play();
                        }
                        createVibration(30, camera.desiredTarget, theEnemyBullet.position, 1, 0);
                        createScreenShake(30);

                        createScreenFX(1);

                        FXarrowHit.Play();

                        // The arrow's level-based damage comes off the player's health directly.
                        player.health -= theEnemyBullet.damage;

                        myEnemyBulletDeleteList.Add(theEnemyBullet);

                    }
                }

                if (theEnemyBullet.type == 2)
                {
                    // A fireball hit works like the arrow branch, but it adds a stronger
                    // vibration, an explosion sound and a burst sprite.
                    if (Vector3.Distance(theEnemyBullet.position, camera.desiredTarget) < 3)
                    {
                        int talkMaybe = randomizer.Next(1, 50);

                        if (talkMaybe == 10)
                        {
                            foreach (Archer theArcherOne in myArcherList) // for each archer
                            {

                                if (theArcherOne.serial == theEnemyBullet.serial)
                                {
                                    createPositionalSound(TALKdie, camera.desiredTarget, theArcherOne.position);
                                }
                            }
                        }

                        int roar = randomizer.Next(1, 3);

                        if (FXroar.State == SoundState.Stopped)
                        {
                            FXroar.Dispose();
                            if (roar == 1) FXroar = FXroar1.CreateInstance();
                            if (roar == 2) FXroar = FXroar2.CreateInstance();
                            FXroar.Play();
                        }
                        createVibration(45, camera.desiredTarget, theEnemyBullet.position, 2, 0);
                        createScreenShake(30);
                        createScreenFX(1);
                        createPositionalSound(FXexplosion, camera.desiredTarget, theEnemyBullet.position);

                        createPointSprite(theEnemyBullet.position, 5);

                        // A fireball always deals 20 damage, whatever its damage field holds.
                        player.health -= 20;

                        myEnemyBulletDeleteList.Add(theEnemyBullet);

                    }
                }


                // A bullet can land in the delete list from several checks in the same call, such
                // as a hit and running out of range.
                if (theEnemyBullet.distance > theEnemyBullet.range)
                {
                    myEnemyBulletDeleteList.Add(theEnemyBullet);
                }

                // Within 10 units, a whizz plays once per bullet. hasPassedBy stops it repeating
                // on later calls, and a hit at 3 units still falls inside this radius.
                if (!theEnemyBullet.hasPassedBy)
                {
                    if (Vector3.Distance(theEnemyBullet.position, camera.desiredTarget) < 10)
                    {
                        if (theEnemyBullet.type == 1)
                        {
                            createPositionalSound(FXarrowWhiz, camera.desiredTarget, theEnemyBullet.position);
                            theEnemyBullet.hasPassedBy = true;
                        }

                        if (theEnemyBullet.type == 2)
                        {
                            createPositionalSound(FXarrowWhiz, camera.desiredTarget, theEnemyBullet.position);
                            theEnemyBullet.hasPassedBy = true;
                        }
                    }
                }


                // Each call leaves one faded copy of the bullet at its new position. Arrows keep
                // their colour at alpha 60, and fireballs at alpha 30.
                if (theEnemyBullet.type == 1)
                {
                    afterEffect = new AfterEffect();
                    afterEffect.type = theEnemyBullet.type;
                    afterEffect.texture = theEnemyBullet.texture;
                    afterEffect.position = theEnemyBullet.position;
                    afterEffect.scale = theEnemyBullet.scale;
                    afterEffect.color = theEnemyBullet.color;
                    afterEffect.color.A = 60;
                    afterEffect.origin = theEnemyBullet.origin;
                    myAfterEffectList.Add(afterEffect);
                }

                if (theEnemyBullet.type == 2)
                {
                    afterEffect = new AfterEffect();
                    afterEffect.type = 2;
                    afterEffect.texture = theEnemyBullet.texture;
                    afterEffect.scale = theEnemyBullet.scale;
                    afterEffect.position = theEnemyBullet.position;
                    afterEffect.color = new Color((int)theEnemyBullet.color.R, (int)theEnemyBullet.color.G, (int)theEnemyBullet.color.B, 30);
                    afterEffect.origin = theEnemyBullet.origin;
                    myAfterEffectList.Add(afterEffect);
                }
            }

            // Deleted bullets are removed only after the main loop has finished.
            foreach (EnemyBullet theEnemyBullet in myEnemyBulletDeleteList)
            {
                myEnemyBulletList.Remove(theEnemyBullet);
            }

            myEnemyBulletDeleteList.Clear();

        }

        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ DRAW ENEMY BULLETS


        public void drawEnemyBullets()
        {
            // Each position is taken through camera.viewMatrix and then invertY. The X and Y of
            // the result are passed to spriteBatch.Draw, and Z becomes the layer depth.
            foreach (EnemyBullet theEnemyBullet in myEnemyBulletList) // for each enemyBullet
            {


                theEnemyBullet.convertedPosition = Vector3.Transform(theEnemyBullet.position, camera.viewMatrix * invertY);

                // basicEffect gets invertY as World, identity View and the camera projection. It
                // is reset for every bullet, though the values do not change inside the loop.
                basicEffect.World = invertY;
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = camera.projectionMatrix;


                if (theEnemyBullet.type == 1)
                {
                    // For an arrow, only a faint glow is drawn here, at alpha 30 and 0.03 larger
                    // than its scale. Its TEXarrowTrail texture appears through the trail copies.
                    spriteBatch.Draw(TEXglow, new Vector2(theEnemyBullet.convertedPosition.X, theEnemyBullet.convertedPosition.Y), null, new Color((int)theEnemyBullet.color.R, (int)theEnemyBullet.color.G, (int)theEnemyBullet.color.B, 30), theEnemyBullet.rotation, new Vector2(150, 150), theEnemyBullet.scale + 0.03f, SpriteEffects.None, theEnemyBullet.convertedPosition.Z);
                }

                if (theEnemyBullet.type == 2)
                {
                    // A fireball is drawn in three layers: a tinted body, a white core 0.004
                    // smaller, and an orange glow 0.06 larger.
                    spriteBatch.Draw(theEnemyBullet.texture, new Vector2(theEnemyBullet.convertedPosition.X, theEnemyBullet.convertedPosition.Y), null, theEnemyBullet.color, theEnemyBullet.rotation, theEnemyBullet.origin, theEnemyBullet.scale, SpriteEffects.None, theEnemyBullet.convertedPosition.Z);
                    spriteBatch.Draw(theEnemyBullet.texture, new Vector2(theEnemyBullet.convertedPosition.X, theEnemyBullet.convertedPosition.Y), null, Color.White, theEnemyBullet.rotation, theEnemyBullet.origin, theEnemyBullet.scale - 0.004f, SpriteEffects.None, theEnemyBullet.convertedPosition.Z);
                    spriteBatch.Draw(TEXglow, new Vector2(theEnemyBullet.convertedPosition.X, theEnemyBullet.convertedPosition.Y), null, new Color(255, 155, 0, 25), theEnemyBullet.rotation, theEnemyBullet.origin, theEnemyBullet.scale + 0.060f, SpriteEffects.None, theEnemyBullet.convertedPosition.Z);
                }

            }

        }

        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ UPDATE PLAYER FIRE


        public void updatePlayerBullets()
        {

            // Type 1 is a fire particle that spreads and fades, and type 2 is a ball that
            // explodes. Hit tests use the position from the previous call's movement, and movement
            // happens at the end.
            foreach (PlayerBullet thePlayerBullet in myPlayerBulletList) // for each playerBullet
            {

                // Only balls explode on the ground. Fire particles carry on below groundLevel
                // until they fade or run out of range.
                if (thePlayerBullet.position.Y <= gameplay.groundLevel)
                {
                    if (thePlayerBullet.type == 2)
                    {
                        createPositionalSound(FXexplosion, camera.desiredTarget, thePlayerBullet.position);
                        createPointSprite(thePlayerBullet.position, 5);
                        myPlayerBulletDeleteList.Add(thePlayerBullet);
                    }

                }


                foreach (Archer theArcher in myArcherList) // for each archer
                {

                    // The hit test is a sphere of radius 5 centred 2 units above the archer. Mages
                    // below use radius 4.
                    if (Vector3.Distance(thePlayerBullet.position, new Vector3(theArcher.position.X, theArcher.position.Y + 2, theArcher.position.Z)) < 5)
                    {
                        if (thePlayerBullet.type == 1)
                        {
                            // Next(1, 10) yields 1 to 9, so each overlapping fire particle has a 1
                            // in 9 chance per call to deal playerFireDamage. Damage therefore
                            // grows with the number of particles touching the archer, and fire is
                            // not removed on contact.
                            int rando = randomizer.Next(1, 10);
                            if (rando == 1) theArcher.health -= gameplay.playerFireDamage;
                        }

                        if (thePlayerBullet.type == 2)
                        {
                            // The ball is queued for deletion but not removed yet. Later checks in
                            // the same call can still let it hit other archers, mages or towers.
                            theArcher.health -= thePlayerBullet.damage;

                            createPositionalSound(FXexplosion, camera.desiredTarget, thePlayerBullet.position);
                            createPointSprite(thePlayerBullet.position, 5);
                            myPlayerBulletDeleteList.Add(thePlayerBullet);
                        }

                    }
                }



                foreach (Mage theMage in myMageList) // for each mage
                {

                    if (Vector3.Distance(thePlayerBullet.position, new Vector3(theMage.position.X, theMage.position.Y + 2, theMage.position.Z)) < 4)
                    {
                        if (thePlayerBullet.type == 1)
                        {
                            int rando = randomizer.Next(1, 10);
                            if (rando == 1) theMage.health -= gameplay.playerFireDamage;
                           
                        }

                        if (thePlayerBullet.type == 2)
                        {
                            theMage.health -= thePlayerBullet.damage;
                            createPositionalSound(FXexplosion, camera.desiredTarget, thePlayerBullet.position);
                            createPointSprite(thePlayerBullet.position, 5);
                            myPlayerBulletDeleteList.Add(thePlayerBullet);
                        }

                    }
                }



                // Tower hit volumes have no lower bound. Anything below the top height that is
                // inside the footprint counts as a hit.
                foreach (Tower theTower in myTowerList) // for each tower
                {

                    if (theTower.type == 1)
                    {
                        // A type 1 tower is a 20 by 20 square footprint, 48 units tall.
                        if (thePlayerBullet.position.Y < theTower.position.Y + 48)
                        {

                            if (thePlayerBullet.position.X > theTower.position.X - 10 && thePlayerBullet.position.X < theTower.position.X + 10)
                            {
                                if (thePlayerBullet.position.Z > theTower.position.Z - 10 && thePlayerBullet.position.Z < theTower.position.Z + 10)
                                {
                                    if (thePlayerBullet.type == 2)
                                    {
                                        createPointSprite(thePlayerBullet.position, 5);
                                        createPositionalSound(FXexplosion, camera.desiredTarget, thePlayerBullet.position);

                                        // A ball always explodes and is consumed here. The tower
                                        // loses health only when no archers remain inside, so
                                        // occupied towers absorb the shot.
                                        if (theTower.occupyingArchers <= 0) // protect the creatures
                                        {
                                            createPointSprite(thePlayerBullet.position, 1);
                                            theTower.health -= thePlayerBullet.damage;
                                        }

                                        myPlayerBulletDeleteList.Add(thePlayerBullet);

                                    }
                                }
                            }
                        }
                    }

                    if (theTower.type == 2)
                    {
                        // A type 2 tower is 34 units wide along X and 4 along Z, 37 units tall. It
                        // takes a flat 50 damage with no occupant check.
                        if (thePlayerBullet.position.Y < theTower.position.Y + 37)
                        {

                            if (thePlayerBullet.position.X > theTower.position.X - 17 && thePlayerBullet.position.X < theTower.position.X + 17)
                            {
                                if (thePlayerBullet.position.Z > theTower.position.Z - 2 && thePlayerBullet.position.Z < theTower.position.Z + 2)
                                {
                                    if (thePlayerBullet.type == 2)
                                    {
                                        createPointSprite(thePlayerBullet.position, 5);
                                        createPositionalSound(FXexplosion, camera.desiredTarget, thePlayerBullet.position);
                                        createPointSprite(thePlayerBullet.position, 1);
                                        theTower.health -= 50;

                                        myPlayerBulletDeleteList.Add(thePlayerBullet);

                                    }
                                }
                            }
                        }
                    }

                    if (theTower.type == 3)
                    {
                        // A type 3 tower is the type 2 footprint turned a quarter: 34 units along
                        // Z and 4 along X.
                        if (thePlayerBullet.position.Y < theTower.position.Y + 37)
                        {

                            if (thePlayerBullet.position.Z > theTower.position.Z - 17 && thePlayerBullet.position.Z < theTower.position.Z + 17)
                            {
                                if (thePlayerBullet.position.X > theTower.position.X - 2 && thePlayerBullet.position.X < theTower.position.X + 2)
                                {
                                    if (thePlayerBullet.type == 2)
                                    {
                                        createPointSprite(thePlayerBullet.position, 5);
                                        createPositionalSound(FXexplosion, camera.desiredTarget, thePlayerBullet.position);
                                        createPointSprite(thePlayerBullet.position, 1);
                                        theTower.health -= 50;

                                        myPlayerBulletDeleteList.Add(thePlayerBullet);

                                    }
                                }
                            }
                        }
                    }

                    if (theTower.type == 4)
                    {
                        if (thePlayerBullet.position.Y < theTower.position.Y + 37)
                        {

                            // A type 4 tower is a circle of radius 10 on the ground plane. It
                            // loses 50 health only when no mages remain inside.
                            if (Vector2.Distance(new Vector2(thePlayerBullet.position.X, thePlayerBullet.position.Z), new Vector2(theTower.position.X, theTower.position.Z)) < 10)
                           {
                                if (thePlayerBullet.type == 2)
                                {
                                    createPointSprite(thePlayerBullet.position, 5);
                                    createPositionalSound(FXexplosion, camera.desiredTarget, thePlayerBullet.position);

                                    if (theTower.occupyingMages <= 0) // protect the creatures
                                    {
                                        createPointSprite(thePlayerBullet.position, 1);
                                        theTower.health -= 50;
                                    }

                                    myPlayerBulletDeleteList.Add(thePlayerBullet);

                                }
                            }
                        }
                    }

                }


                if (thePlayerBullet.type == 1) // fire bullet
                {

                    thePlayerBullet.position.X += thePlayerBullet.spread.X;
                    thePlayerBullet.position.Y += thePlayerBullet.spread.Y;
                    thePlayerBullet.position.Z += thePlayerBullet.spread.Z;
                    thePlayerBullet.scale += 0.002f;
                    thePlayerBullet.rotation += thePlayerBullet.rotationSpeed;
                    thePlayerBullet.color.A -= (byte)thePlayerBullet.fadeSpeed;

                    // Because this check follows each subtraction, alpha never wraps below zero.
                    // For example, starting at 255 with fadeSpeed 10, alpha is 5 after 25 calls
                    // and the particle is queued.
                    if (thePlayerBullet.color.A <= thePlayerBullet.fadeSpeed)
                    {
                        myPlayerBulletDeleteList.Add(thePlayerBullet);
                    }

                }

                // A ball's trail copy also stores the bullet matrix, at alpha 30.
                if (thePlayerBullet.type == 2)
                {
                    afterEffect = new AfterEffect();
                    afterEffect.type = thePlayerBullet.type;
                    afterEffect.texture = thePlayerBullet.texture;
                    afterEffect.scale = thePlayerBullet.scale;
                    afterEffect.position = thePlayerBullet.position;
                    afterEffect.matrixPosition = thePlayerBullet.bulletPosition;
                    afterEffect.color = new Color((int)thePlayerBullet.color.R, (int)thePlayerBullet.color.G, (int)thePlayerBullet.color.B, 30);
                    afterEffect.origin = thePlayerBullet.origin;
                    myAfterEffectList.Add(afterEffect);
                }

                // Every player bullet, fire or ball, moves along its matrix Forward by speed. Fire
                // particles get this on top of their spread.
                Vector3 transformed = thePlayerBullet.bulletPosition.Forward * thePlayerBullet.speed;

                thePlayerBullet.bulletPosition *= Matrix.CreateTranslation(transformed);

                thePlayerBullet.position = thePlayerBullet.bulletPosition.Translation;

                thePlayerBullet.speed += thePlayerBullet.acceleration;

                thePlayerBullet.distance++;

                // As with enemy bullets, range is a count of updates.
                if (thePlayerBullet.distance > thePlayerBullet.range)
                {
                    myPlayerBulletDeleteList.Add(thePlayerBullet);
                }

            }



            // Queued bullets are removed after the loop, and the delete list is cleared for the
            // next call.
            foreach (PlayerBullet thePlayerBullet in myPlayerBulletDeleteList)
            {
                myPlayerBulletList.Remove(thePlayerBullet);
            }

            myPlayerBulletDeleteList.Clear();



        }

        //~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ draw player BULLETS


        public void drawPlayerBullets()
        {
            foreach (PlayerBullet thePlayerBullet in myPlayerBulletList) // for each playerBullet
            {


                // This uses the same view-space conversion as drawEnemyBullets. X and Y go to
                // spriteBatch, and Z becomes the layer depth.
                thePlayerBullet.convertedPosition = Vector3.Transform(thePlayerBullet.position, camera.viewMatrix * invertY);

                // Additive blending, default depth testing and linear wrap sampling are set on the
                // device before each player bullet is drawn.
                GraphicsDevice.BlendState = BlendState.Additive;
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

                basicEffect.World = invertY;
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = camera.projectionMatrix;


                if (thePlayerBullet.type == 1)  // fire bullet
                {
                    // A fire particle is a single sprite, using its own colour, so its fading
                    // alpha shows.
                    spriteBatch.Draw(thePlayerBullet.texture, new Vector2(thePlayerBullet.convertedPosition.X, thePlayerBullet.convertedPosition.Y), null, thePlayerBullet.color, thePlayerBullet.rotation, thePlayerBullet.origin, thePlayerBullet.scale, SpriteEffects.None, thePlayerBullet.convertedPosition.Z);
                }

                if (thePlayerBullet.type == 2)  // ball thingy
                {
                    // A ball is drawn in the same three layers as a fireball: a tinted body, a
                    // white core 0.004 smaller, and an orange glow 0.06 larger.
                    spriteBatch.Draw(thePlayerBullet.texture, new Vector2(thePlayerBullet.convertedPosition.X, thePlayerBullet.convertedPosition.Y), null, thePlayerBullet.color, thePlayerBullet.rotation, thePlayerBullet.origin, thePlayerBullet.scale, SpriteEffects.None, thePlayerBullet.convertedPosition.Z);
                    spriteBatch.Draw(thePlayerBullet.texture, new Vector2(thePlayerBullet.convertedPosition.X, thePlayerBullet.convertedPosition.Y), null, Color.White, thePlayerBullet.rotation, thePlayerBullet.origin, thePlayerBullet.scale - 0.004f, SpriteEffects.None, thePlayerBullet.convertedPosition.Z);
                    spriteBatch.Draw(TEXglow, new Vector2(thePlayerBullet.convertedPosition.X, thePlayerBullet.convertedPosition.Y), null, new Color(255, 155, 0, 25), thePlayerBullet.rotation, thePlayerBullet.origin, thePlayerBullet.scale + 0.060f, SpriteEffects.None, thePlayerBullet.convertedPosition.Z);
                }

            }




        }

    }





}
