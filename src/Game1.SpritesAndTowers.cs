using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DragonForce
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        // various methods you will need on several occasions

        #region PointSprites
        // point sprites are parsed to the object list as normal 3D objects
        // in their own draw call, the camera, projection and view matrices are passed to coordinate them
        public void createPointSprite(Vector3 position, int type)
        {
            // Spawns ten dust sprites; Random.Next excludes its upper bound, so each speed axis
            // runs from -0.5 to 0.4.
            if (type == 1) // dust when tower falls - 3D
            {
                for (int i = 0; i < 10; i++)
                {
                    pointSprite = new PointSprite();
                    pointSprite.position = position;
                    pointSprite.texture = TEXdust;
                    pointSprite.type = 1;
                    pointSprite.scale = 0.05f;
                    pointSprite.color = Color.White;
                    // Rotation is a whole number from -10 to 9, read as radians.
                    pointSprite.rotation = randomizer.Next(-10, 10);
                    pointSprite.origin = new Vector2(75, 75);
                    pointSprite.speed.X = randomizer.Next(-5, 5) / 10f;
                    pointSprite.speed.Y = randomizer.Next(-5, 5) / 10f;
                    pointSprite.speed.Z = randomizer.Next(-5, 5) / 10f;
                    pointSprite.flashSpeed = 1;
                    // Life counts frames before fading starts; with flashSpeed 1 the fade then
                    // takes about 254 more frames.
                    pointSprite.life = 50;
                    myPointSpriteList.Add(pointSprite);
                }
            }
            // Type 2 sets no flashSpeed, so it stays 0 unless PointSprite gives it a default, and
            // the fade in updatePointSprites would then never remove these.
            if (type == 2) // cannon shot sparkle - 3D
            {
                for (int i = 0; i < 3; i++)
                {
                    pointSprite = new PointSprite();
                    pointSprite.position = position;
                    pointSprite.type = type;
                    pointSprite.texture = TEXspark;
                    pointSprite.scale = 0.04f;
                    pointSprite.color = Color.White;
                    pointSprite.origin = new Vector2(25, 25);
                    pointSprite.speed.X = randomizer.Next(-10, 10) / 10f;
                    // Y runs from -0.5 to 1.4, so most sparks start moving upward.
                    pointSprite.speed.Y = randomizer.Next(-5, 15) / 10f;
                    pointSprite.speed.Z = randomizer.Next(-10, 10) / 10f;
                    pointSprite.life = randomizer.Next(50, 100);
                    myPointSpriteList.Add(pointSprite);
                }
            }
            if (type == 3) // reinforcement (green) - 2D
            {
                for (int i = 0; i < 20; i++)
                {
                    pointSprite = new PointSprite();
                    // Integer division: Next(-3, 3) / 2 gives only -1, 0 or 1, so the jitter is
                    // whole units.
                    pointSprite.position.X = position.X + (randomizer.Next(-3, 3) / 2);
                    // Next(-5, 5) / 2 gives -2 to 2 in whole units.
                    pointSprite.position.Y = position.Y + (randomizer.Next(-5, 5) / 2);
                    pointSprite.position.Z = position.Z + (randomizer.Next(-3, 3) / 2);
                    pointSprite.type = 3;
                    pointSprite.texture = TEXspawn;
                    pointSprite.scale = 0.015f;
                    pointSprite.flashSpeed = 1;
                    // An alpha of 150 keeps the fade from 150 down to below 1 at about 150 frames
                    // with flashSpeed 1.
                    pointSprite.color = new Color(0, 128, 0, 150); // green for good ;)
                    pointSprite.origin = new Vector2(25, 25);
                    // Only Y gets a speed, from 0.04 to 0.07; X and Z keep their default zero.
                    pointSprite.speed.Y = randomizer.Next(4, 8) / 100f;
                    myPointSpriteList.Add(pointSprite);
                }
            }
            // Same as type 3 but with 15 sprites and a different colour; type 3 is used for archer
            // spawns and type 4 for mage spawns.
            if (type == 4) // reinforcement (red) - 2D
            {
                for (int i = 0; i < 15; i++)
                {
                    pointSprite = new PointSprite();
                    pointSprite.position.X = position.X + (randomizer.Next(-3, 3) / 2);
                    pointSprite.position.Y = position.Y + (randomizer.Next(-5, 5) / 2);
                    pointSprite.position.Z = position.Z + (randomizer.Next(-3, 3) / 2);
                    pointSprite.type = 4;
                    pointSprite.texture = TEXspawn;
                    pointSprite.scale = 0.015f;
                    pointSprite.flashSpeed = 1;
                    pointSprite.color = new Color(255, 69, 0, 150); // red for bad.... damned orcs! ;)
                    pointSprite.origin = new Vector2(25, 25);
                    pointSprite.speed.Y = randomizer.Next(4, 8) / 100f;
                    myPointSpriteList.Add(pointSprite);
                }
            }
            if (type == 5) // fire! - 3D - a similar effect would look just as good for an explosion
            {
                  // The fire effect also shakes the view; the camera target is passed along with
                  // the source position.
                  createVibration(20, camera.desiredTarget, position, 0.4f, 3);
                for (int i = 0; i < 5; i++)
                {
                    pointSprite = new PointSprite();
                    pointSprite.position = position;
                    pointSprite.type = type;
                    pointSprite.texture = TEXfire;
                    pointSprite.scale = 0.03f;
                    pointSprite.color = Color.White;
                    // The starting alpha ranges from 150 to 254, and the fade takes flashSpeed off
                    // it each frame.
                    pointSprite.color.A = (byte)randomizer.Next(150, 255);
                    pointSprite.origin = new Vector2(100, 100);
                    // Dividing by 30 gives each axis a speed from about -0.17 to 0.13.
                    pointSprite.speed.X = randomizer.Next(-5, 5) / 30f;
                    pointSprite.speed.Y = randomizer.Next(-5, 5) / 30f;
                    pointSprite.speed.Z = randomizer.Next(-5, 5) / 30f;
                    pointSprite.rotation = randomizer.Next(-50, 50) / 10f;
                    // flashSpeed 8 to 11 and life 5 to 9 frames make fire flare briefly; at 11 per
                    // frame an alpha of 254 is gone in about 23 frames.
                    pointSprite.flashSpeed = randomizer.Next(8, 12);
                    pointSprite.life = randomizer.Next(5, 10);
                    myPointSpriteList.Add(pointSprite);
                }
            }
            // Same layout as type 3 but with sparks; its alpha of 80 lets it fade out in about 80
            // frames.
            if (type == 6) // sparkle - 3D (overlapping an explosion / mage)
            {
                for (int i = 0; i < 10; i++)
                {
                    pointSprite = new PointSprite();
                    pointSprite.position.X = position.X + (randomizer.Next(-3, 3) / 2);
                    pointSprite.position.Y = position.Y + (randomizer.Next(-5, 5) / 2);
                    pointSprite.position.Z = position.Z + (randomizer.Next(-3, 3) / 2);
                    pointSprite.type = 6;
                    pointSprite.texture = TEXspark;
                    pointSprite.scale = 0.05f;
                    pointSprite.flashSpeed = 1;
                    pointSprite.color = new Color(0, 255, 255, 80); // cyan for magic ;)
                    pointSprite.origin = new Vector2(25, 25);
                    pointSprite.speed.Y = randomizer.Next(4, 8) / 100f;
                    myPointSpriteList.Add(pointSprite);
                }
            }
        }

        /// <summary>
        /// Moves every sprite one frame and fades it out once its life has passed. Removal goes
        /// through a separate list because a List cannot change while foreach runs over it.
        /// </summary>
        public void updatePointSprites()
        {
            foreach (PointSprite pointSprite in myPointSpriteList)
            {
                if (pointSprite.type == 1) //  3D : dust when tower falls - speed needs to decrease
                {
                    // Steps of 0.1 make no exact stop at zero, so X and Z can keep swinging by 0.1
                    // around zero instead of settling.
                    if (pointSprite.speed.X > 0)
                        pointSprite.speed.X -= 0.1f;
                    if (pointSprite.speed.X < -0)
                        pointSprite.speed.X += 0.1f;
                    // Y loses 0.005 each frame, so the dust sinks more and more.
                    pointSprite.speed.Y -= 0.005f;
                    if (pointSprite.speed.Z > 0)
                        pointSprite.speed.Z -= 0.1f;
                    if (pointSprite.speed.Z < -0)
                        pointSprite.speed.Z += 0.1f;
                }
                if (pointSprite.type == 3 || pointSprite.type == 4) // 2D : reinforcements (green or red) - surroundings of archer / mage
                {
                    pointSprite.speed.Y += 0.001f;
                    pointSprite.scale += 0.001f;
                    pointSprite.rotation += randomizer.Next(-5, 5) / 100f;
                }
                // Only speeds beyond ±1 are braked, and type 5 starts under 0.2, so these checks
                // do nothing for speeds from createPointSprite.
                if (pointSprite.type == 5) // 3D : fire when shot - almost infinite speed
                {
                    pointSprite.scale += 0.004f;
                    if (pointSprite.speed.X > 1)
                        pointSprite.speed.X -= 0.1f;
                    if (pointSprite.speed.X < -1)
                        pointSprite.speed.X += 0.1f;
                    if (pointSprite.speed.Y > 1)
                        pointSprite.speed.Y -= 0.1f;
                    if (pointSprite.speed.Y < -1)
                        pointSprite.speed.Y += 0.1f;
                    if (pointSprite.speed.Z > 1)
                        pointSprite.speed.Z -= 0.1f;
                    if (pointSprite.speed.Z < -1)
                        pointSprite.speed.Z += 0.1f;
                }
                if (pointSprite.type == 6) // 3D : sparkles to indicate impact or spawn
                {
                    pointSprite.speed.Y += 0.001f;
                    // Scale starts at 0.05 and drops 0.0005 a frame, to 0.01 when the 80-frame
                    // fade ends.
                    pointSprite.scale -= 0.0005f;
                    pointSprite.rotation += 0.05f;
                }
                pointSprite.position.X += pointSprite.speed.X;
                pointSprite.position.Y += pointSprite.speed.Y;
                pointSprite.position.Z += pointSprite.speed.Z;

                // distance is used as a frame counter here, not as a spatial distance.
                pointSprite.distance++;
                if (pointSprite.distance > pointSprite.life)
                {
                    // The byte cast and the subtraction wrap around below zero, so the check below
                    // must catch A under flashSpeed before the next step would wrap it to near
                    // 255.
                    pointSprite.color.A -= (byte)pointSprite.flashSpeed;
                    // A flashSpeed of 0 never meets this, so such a sprite stays in the list.
                    if (pointSprite.color.A < pointSprite.flashSpeed)
                        myPointSpriteDeleteList.Add(pointSprite);
                }
            }

            foreach (PointSprite pointSprite in myPointSpriteDeleteList)
            {
                myPointSpriteList.Remove(pointSprite);
            }
            myPointSpriteDeleteList.Clear(); // remove marked item
        }

        /// <summary>
        /// Must run inside an open SpriteBatch.Begin/End; layerDepth is the view-space Z, which
        /// only orders sprites if the batch sorts by depth.
        /// </summary>
        public void drawPointSprites()
        {
            foreach (PointSprite pointSprite in myPointSpriteList)
            {
                // need to convert all the items coordinates to relate to 3D space, in order to make them appear correctly 
                pointSprite.convertedPosition = Vector3.Transform(pointSprite.position, camera.viewMatrix * invertY);

                // all the other shielded point sprites will be transported to a 3D space to be set inside the scene
                // don't forget to update the invertY matrix to shield said sprit

                basicEffect.World = invertY;
                // The basicEffect settings are never read by spriteBatch.Draw here, so they don't
                // change the output of this loop.
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = camera.projectionMatrix;

                if (pointSprite.type == 1) // 3D : dust when tower falls 
                {
                    spriteBatch.Draw(
                        pointSprite.texture, new Vector2(pointSprite.convertedPosition.X,
                            pointSprite.convertedPosition.Y),
                        null, pointSprite.color, pointSprite.rotation, pointSprite.origin,
                        pointSprite.scale, SpriteEffects.None, pointSprite.convertedPosition.Z);
                }
                if (pointSprite.type == 2) // 3D : cannon shot sparkle
                {
                    spriteBatch.Draw(
                        pointSprite.texture, new Vector2(pointSprite.convertedPosition.X,
                            pointSprite.convertedPosition.Y),
                        null, pointSprite.color, pointSprite.rotation, pointSprite.origin,
                        pointSprite.scale, SpriteEffects.None, pointSprite.convertedPosition.Z);
                    // A second, dimmer copy at scale +0.5 draws a halo around the spark.
                    spriteBatch.Draw(
                        pointSprite.texture, new Vector2(pointSprite.convertedPosition.X,
                            pointSprite.convertedPosition.Y),
                        null, new Color(255, 255, 255, 50), pointSprite.rotation, pointSprite.origin,
                        pointSprite.scale + 0.5f, SpriteEffects.None, pointSprite.convertedPosition.Z);
                }
                if (pointSprite.type == 3 || pointSprite.type == 4) // 2D : reinforcements (green or red) - surroundings of archer / mage
                {
                    spriteBatch.Draw(
                        pointSprite.texture, new Vector2(pointSprite.convertedPosition.X,
                            pointSprite.convertedPosition.Y),
                        null, pointSprite.color, pointSprite.rotation, pointSprite.origin,
                        pointSprite.scale, SpriteEffects.None, pointSprite.convertedPosition.Z);
                }
                if (pointSprite.type == 5) // 3D : fire when shot
                {
                    spriteBatch.Draw(
                        pointSprite.texture, new Vector2(pointSprite.convertedPosition.X,
                            pointSprite.convertedPosition.Y),
                        null, pointSprite.color, pointSprite.rotation, pointSprite.origin,
                        pointSprite.scale, SpriteEffects.None, pointSprite.convertedPosition.Z);
                }
                if (pointSprite.type == 6) // 3D : explosion sparkles
                {
                    spriteBatch.Draw(
                        pointSprite.texture, new Vector2(pointSprite.convertedPosition.X, pointSprite.convertedPosition.Y),
                        null, pointSprite.color, pointSprite.rotation, pointSprite.origin,
                        pointSprite.scale, SpriteEffects.None, pointSprite.convertedPosition.Z);
                    // Same halo as type 2, except it uses the sprite's own colour instead of a
                    // fixed dim white.
                    spriteBatch.Draw(
                        pointSprite.texture, new Vector2(pointSprite.convertedPosition.X, pointSprite.convertedPosition.Y),
                        null, pointSprite.color, pointSprite.rotation, pointSprite.origin, pointSprite.scale + 0.5f,
                        SpriteEffects.None, pointSprite.convertedPosition.Z);
                }
            }
        }

        /// <summary>
        /// Draws one marker over each archer and mage using the same projection as the point
        /// sprites.
        /// </summary>
        public void drawRadar()
        {
            foreach (Archer archer in myArcherList)
            {
                Vector3 position;
                position = Vector3.Transform(archer.position, camera.viewMatrix * invertY);
                basicEffect.World = invertY;
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = camera.projectionMatrix;

                spriteBatch.Draw(
                    TEXradar, new Vector2(position.X, position.Y),
                    null, new Color(255, 255, 255, 100), 0, new Vector2(50, 300),
                    0.03f, SpriteEffects.None, position.Z);
            }

            foreach (Mage mage in myMageList)
            {
                Vector3 position;
                position = Vector3.Transform(mage.position, camera.viewMatrix * invertY);
                basicEffect.World = invertY;
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = camera.projectionMatrix;

                spriteBatch.Draw(
                    TEXradar, new Vector2(position.X, position.Y),
                    null, new Color(255, 255, 255, 100), 0, new Vector2(50, 300),
                    0.03f, SpriteEffects.None, position.Z);
            }

        }

        /// <summary>
        /// Works out the aim point 20 units ahead of the camera target, along the line from the
        /// camera, and draws the crosshair there.
        /// </summary>
        public void drawTarget()
        {
            if (player.isAlive && gameplay.targetOn)
            {
                player.targetPosition = camera.desiredTarget;
                // The aim is raised 4 units plus ten times the player's lift, so the crosshair
                // follows climbing and diving.
                Vector3 targetVector = new Vector3(camera.desiredTarget.X, camera.desiredTarget.Y + 4 + player.lift * 10, camera.desiredTarget.Z) -
                    camera.desiredPosition;
                targetVector.Normalize();
                // Acos of the dot product gives the angle from Vector3.Forward; both are unit
                // vectors, so the dot stays in [-1, 1] barring rounding.
                float angle = (float)Math.Acos(Vector3.Dot(targetVector, Vector3.Forward));
                Vector3 cross = Vector3.Cross(Vector3.Forward, targetVector);
                // If targetVector is parallel to Forward the cross product is zero and Normalize
                // gives NaN.
                cross.Normalize();
                Quaternion quat = Quaternion.CreateFromAxisAngle(cross, angle);
                player.targetMatrix = Matrix.CreateFromQuaternion(quat) * Matrix.CreateTranslation(player.targetPosition);

                Vector3 forward = player.targetMatrix.Forward;
                forward = forward * 20;
                // Multiplying by the translation last shifts the matrix in world space by 20 along
                // its own forward axis.
                player.targetMatrix = player.targetMatrix * Matrix.CreateTranslation(forward);
                // The stored targetPosition is the offset point, not the camera target, so any
                // code that reads it afterwards gets the shifted aim.
                player.targetPosition = player.targetMatrix.Translation;

                Vector3 position = Vector3.Transform(player.targetPosition, camera.viewMatrix * invertY);
                basicEffect.World = invertY;
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = camera.projectionMatrix;

                spriteBatch.Draw(
                    TEXtarget, new Vector2(position.X,position.Y),
                    null, new Color(255, 65, 0, 180), 0, new Vector2(50, 150),
                    0.02f, SpriteEffects.None, position.Z);
            }
        }

        #endregion

        #region afterEffects
        // after effects are like point sprites, although it can be used for 3D object too
        // this collection exists of texture based objects (and was supposed to complement my point sprites, if I had a bit more time).
        // after effects are currently used for completely different objects (rings, lightning, explosion & hail)

        public void updateAfterEffects()
        {
            foreach (AfterEffect afterEffect in myAfterEffectList)
            {
                if (afterEffect.type == 1) // 3D : death sphere
                {
                    afterEffect.color.A -= 1;
                    if (afterEffect.color.A < 1)
                    {
                        myAfterEffectDeleteList.Add(afterEffect);
                    }
                }
                if (afterEffect.type == 2) // 3D : level up ring
                {
                    if (afterEffect.scale > 0.0002)
                        afterEffect.scale -= 0.0001f;
                    afterEffect.color.A -= 1;
                    if (afterEffect.color.A < 1)
                    {
                        myAfterEffectDeleteList.Add(afterEffect);
                    }
                }
                if (afterEffect.type == 5) // 3D : hail
                {
                    afterEffect.color.A -= 1;
                    afterEffect.scale += 0.001f;
                    if (afterEffect.color.A < 1)
                    {
                        myAfterEffectDeleteList.Add(afterEffect);
                    }
                }
            }

            foreach (AfterEffect afterEffect in myAfterEffectDeleteList)
            {
                myAfterEffectList.Remove(afterEffect);
            }
            myAfterEffectDeleteList.Clear(); // remove marked item
        }

        public void drawAfterEffects()
        {
            foreach (AfterEffect afterEffect in myAfterEffectList)
            {
                // need to convert all the items coordinates to relate to 3D space, in order to make them appear correctly 
                afterEffect.convertedPosition = Vector3.Transform(afterEffect.position, camera.viewMatrix * invertY);

                // all the other shielded point sprites will be transported to a 3D space to be set inside the scene
                // don't forget to update the invertY matrix to shield said sprite

                basicEffect.World = invertY;
                basicEffect.View = Matrix.Identity;
                basicEffect.Projection = camera.projectionMatrix;

                spriteBatch.Draw(
                        afterEffect.texture, new Vector2(afterEffect.convertedPosition.X,
                           afterEffect.convertedPosition.Y),
                        null, afterEffect.color, afterEffect.rotation, afterEffect.origin,
                        afterEffect.scale, SpriteEffects.None, afterEffect.convertedPosition.Z);
            }
        }
        #endregion

        // as both archers and mages work quite similar (like towers also do), every object gets an own create and update method

        public void createObject(Vector3 position, int objectType)
        {
            // Random.Next excludes its upper bound, so the +1 lets the count reach the maximum.
            int occAr = randomizer.Next(0, gameplay.maximumArchersPerTower + 1); // spawn a maximum of N archers
            int occMa = randomizer.Next(0, gameplay.maximumMagesPerTower + 1); // spawn a maximum of N mages
            // populate base tower  - position denotes the exact centre of the tower
            tower = new Tower();
            tower.position = position;
            tower.type = objectType; // what tower are we dealing with? - 1: keep, 2: long wall, 3: wide wall, 4: mage tower
            // Serials come from 1 to 99999 at random, so two towers can share one; then their
            // archers or mages can't be told apart by serial.
            tower.serial = randomizer.Next(1, 100000); // needed because the tower spawns its archers at a random interval
            //  a tower detects all specific objects (e.g. archers) that have the same serial as the tower and makes sure the population does not exceed 'max occupants'
            // in addition, this helps to ensure that only a few towers are parent to all objects, the object won't get orphaned
            if (objectType == 1)
            {
                // Frames needed between spawns; updateTowers counts the spawn timer up to this.
                tower.archerTowerSpawnThreshold = randomizer.Next(gameplay.minArcherSpawnRate, gameplay.maxArcherSpawnRate);
                // populate occupying archers - position and behaviour is defined by the parent tower - they find their tower by their serial
                tower.occupyingArchers = occAr;
                for (int i = 0; i < occAr; i++)
                {
                    archer = new Archer();
                    archer.attackRange = gameplay.archerAttackRange;
                    archer.serial = tower.serial;
                    // Each archer's fire threshold is spread ±100 around the gameplay value, so
                    // shots don't all fire in step.
                    archer.fireThreshold = randomizer.Next(gameplay.archerFireThreshold - 100, gameplay.archerFireThreshold + 100);
                    archer.position.X = tower.position.X + randomizer.Next(-5, 5);
                    // 46.5 puts archers on top of the keep, whose box reaches up to +50.
                    archer.position.Y = tower.position.Y + 46.5f;
                    archer.position.Z = tower.position.Z + randomizer.Next(-5, 5);
                    archer.level = gameplay.archerLevel;
                    archer.archerMatrix = Matrix.CreateTranslation(archer.position);
                    // The radius of the archer mesh sets the hit sphere, so MODarcherAim must be
                    // loaded before any tower is created.
                    archer.sourceSphere = new BoundingSphere(archer.position, MODarcherAim.Meshes[0].BoundingSphere.Radius);
                    myArcherList.Add(archer);
                }
            }

            // MAGE
            if (objectType == 4)
            {
                tower.mageTowerSpawnThreshold = randomizer.Next(gameplay.minMageSpawnRate, gameplay.maxMageSpawnRate);
                tower.occupyingMages = occMa;
                for (int i = 0; i < occMa; i++)
                {
                    mage = new Mage();
                    mage.attackRange = gameplay.mageAttackRange;
                    mage.serial = tower.serial;
                    mage.fireThreshold = randomizer.Next(gameplay.mageFireThreshold - 100, gameplay.mageFireThreshold + 100);
                    mage.position.X = tower.position.X + randomizer.Next(-3, 3);
                    // Mages stand at +37 on the mage tower, whose box reaches up to +40.
                    mage.position.Y = tower.position.Y + 37;
                    mage.position.Z = tower.position.Z + randomizer.Next(-3, 3);
                    mage.mageMatrix = Matrix.CreateTranslation(mage.position);
                    mage.sourceSphere = new BoundingSphere(mage.position, MODmageSpell[1].Meshes[0].BoundingSphere.Radius); // since the array element 1 has the indicator model in it
                    myMageList.Add(mage);
                }
            }

            // generate sourceboxes depending on tower type
            if (tower.type == 1)
            {
                // Boxes start at the tower position and rise above it: the keep is 14×50×14; the
                // long wall runs along X and the wide wall along Z, each 52×40×10.
                tower.sourceBox = new BoundingBox(new Vector3(tower.position.X - 7, tower.position.Y, tower.position.Z - 7),
                    new Vector3(tower.position.X + 7, tower.position.Y + 50, tower.position.Z + 7));
                // Starting health by type: keep 800, walls 300, mage tower 1100. Other types keep
                // the default health and no box.
                tower.health = 800;
            }
            if (tower.type == 2)
            {
                tower.sourceBox = new BoundingBox(new Vector3(tower.position.X - 26, tower.position.Y, tower.position.Z - 5),
                    new Vector3(tower.position.X + 26, tower.position.Y + 40, tower.position.Z + 5));
                tower.health = 300;
            }
            if (tower.type == 3)
            {
                tower.sourceBox = new BoundingBox(new Vector3(tower.position.X - 5, tower.position.Y, tower.position.Z - 26),
                    new Vector3(tower.position.X + 5, tower.position.Y + 40, tower.position.Z + 26));
                tower.health = 300;
            }
            if (tower.type == 4)
            {
                tower.sourceBox = new BoundingBox(new Vector3(tower.position.X - 6, tower.position.Y, tower.position.Z - 6),
                   new Vector3(tower.position.X + 6, tower.position.Y + 40, tower.position.Z + 6));
                tower.health = 1100;
            }
            myTowerList.Add(tower);
        }

        /// <summary>
        /// Each frame: spawns reinforcements, handles death and sinking, and pushes the player back
        /// out of standing towers; sinking towers are removed after the loop.
        /// </summary>
        public void updateTowers()
        {
            foreach (Tower tower in myTowerList)
            {
                // archer tower - needs to generate new archers when threshold 
                if (!tower.isDead && tower.type == 1)
                {
                    // The count only rises here; whether it falls when an occupant dies depends on
                    // code elsewhere, which decides if new spawns happen.
                    if (tower.occupyingArchers < gameplay.maximumArchersPerTower) // keep control of maximum of occupying archers
                    {
                        tower.archerTowerSpawnTimer++;
                        if (tower.archerTowerSpawnTimer > tower.archerTowerSpawnThreshold) // time to spawn a new archer
                        {
                            tower.archerTowerSpawnTimer = 0; // reset timer
                            tower.occupyingArchers++; // inc. occupyingarchers for tower

                            // spawn new archer
                            archer = new Archer();
                            archer.serial = tower.serial;
                            // Reinforcements use a fixed 200–400 fire threshold, not the gameplay
                            // value used at creation.
                            archer.fireThreshold = randomizer.Next(200, 400);
                            archer.attackRange = gameplay.archerAttackRange; // initial range of archer - allows player to focus on closerange archers first
                            archer.position.X = tower.position.X + randomizer.Next(-5, 5);
                            archer.position.Y = tower.position.Y + 46.5f;
                            archer.position.Z = tower.position.Z + randomizer.Next(-5, 5);

                            // created effects to indicate spawn
                            createPositionalSound(SPEECHreinforcements, camera.desiredTarget, archer.position);
                            // Type 3 is the green spawn cloud shown where the new archer stands.
                            createPointSprite(archer.position, 3);
                            archer.level = gameplay.archerLevel;
                            archer.archerMatrix = Matrix.CreateTranslation(archer.position);
                            archer.sourceSphere = new BoundingSphere(archer.position, MODarcherAim.Meshes[0].BoundingSphere.Radius);
                            myArcherList.Add(archer);
                        }
                    }
                }
                if (!tower.isDead && tower.type == 4)
                {
                    if (tower.occupyingMages < gameplay.maximumMagesPerTower) // keep control of maximum of occupying mages
                    {
                        tower.mageTowerSpawnTimer++;
                        if (tower.mageTowerSpawnTimer > tower.mageTowerSpawnThreshold) // time to spawn a new mage
                        {
                            tower.mageTowerSpawnTimer = 0; // reset timer
                            tower.occupyingMages++; // inc. occupyingMages for tower

                            // spawn new mage
                            mage = new Mage();
                            mage.serial = tower.serial;
                            mage.fireThreshold = randomizer.Next(200, 400);
                            mage.attackRange = gameplay.mageAttackRange; // initial range of mage 
                            mage.position.X = tower.position.X + randomizer.Next(-3, 3);
                            mage.position.Y = tower.position.Y + 37;
                            mage.position.Z = tower.position.Z + randomizer.Next(-3, 3);

                            // created effects to indicate spawn
                            createPositionalSound(SPEECHreinforcements, camera.desiredTarget, mage.position);
                            // Type 4 is the red spawn cloud shown for a new mage.
                            createPointSprite(mage.position, 4);
                            mage.mageMatrix = Matrix.CreateTranslation(mage.position);
                            mage.sourceSphere = new BoundingSphere(mage.position, MODmageSpell[1].Meshes[0].BoundingSphere.Radius);
                            myMageList.Add(mage);
                        }
                    }
                }
                if (tower.health <= 0)
                {
                    // The collapse sound plays only once, on the frame the tower first counts as
                    // dead.
                    if (!tower.isDead)
                    {
                        tower.isDead = true;
                        createPositionalSound(FXcollapse, camera.desiredTarget, tower.position);
                    }
                }
                if (tower.isDead)
                {
                    tower.dustTimer++;
                    // dustThreshold is never set in createObject, so the dust rate depends on
                    // Tower's default.
                    if (tower.dustTimer > tower.dustThreshold)
                    {
                        tower.dustTimer = 0;
                        createPointSprite(new Vector3(tower.position.X, tower.position.Y + randomizer.Next(10, 48), tower.position.Z), 1);
                    }
                    if (tower.type == 1)
                    {
                        // The keep sinks 0.1 a frame and is removed once it is 32 below ground
                        // level; from ground level that takes about 320 frames.
                        tower.position.Y -= 0.1f;
                        if (tower.position.Y < (gameplay.groundLevel) - 32)
                        {
                            createVibration(20, camera.desiredTarget, tower.position, 0.5f, 3);
                            createPointSprite(new Vector3(tower.position.X, tower.position.Y + 60, tower.position.Z), 1);
                            createPointSprite(new Vector3(tower.position.X, tower.position.Y + 65, tower.position.Z), 1);
                            // Adding to the delete list is not stopped here, so the tower can be
                            // added on more than one frame before removal; Remove after the loop
                            // handles this.
                            myTowerDeleteList.Add(tower); // the entire tower needs to have been sunken into the ground for this to happen
                        }
                    }
                    if (tower.type == 2 || tower.type == 3)
                    {
                        // Walls and the mage tower sink 0.08 a frame to 23 below ground, about 288
                        // frames.
                        tower.position.Y -= 0.08f;
                        if (tower.position.Y < (gameplay.groundLevel) - 23)
                        {
                            createVibration(20, camera.desiredTarget, tower.position, 0.5f, 3);
                            createPointSprite(new Vector3(tower.position.X, tower.position.Y + 50, tower.position.Z), 1);
                            createPointSprite(new Vector3(tower.position.X, tower.position.Y + 55, tower.position.Z), 1);
                            myTowerDeleteList.Add(tower); // the entire tower needs to have been sunken into the ground for this to happen
                        }
                    }
                    if (tower.type == 4)
                    {
                        tower.position.Y -= 0.08f;
                        if (tower.position.Y < (gameplay.groundLevel) - 23)
                        {
                            createVibration(20, camera.desiredTarget, tower.position, 0.5f, 3);
                            createPointSprite(new Vector3(tower.position.X, tower.position.Y + 50, tower.position.Z), 1);
                            createPointSprite(new Vector3(tower.position.X, tower.position.Y + 55, tower.position.Z), 1);
                            myTowerDeleteList.Add(tower); // the entire tower needs to have been sunken into the ground for this to happen
                        }
                    }
                }

                #region Collisions
                // just drop the tower, instead of testing it with intersections.........
                if (tower.type == 1)
                {
                    // Collision is a rough axis-aligned check of the camera target against the
                    // tower's position instead of its sourceBox. It runs for dead, sinking towers
                    // too, and the lowered position shrinks the height limit as they sink.
                    if (camera.desiredTarget.X > tower.position.X - 10 && camera.desiredTarget.X < tower.position.X + 10)
                    {
                        if (camera.desiredTarget.Z > tower.position.Z - 10 && camera.desiredTarget.Z < tower.position.Z + 10)
                        {
                            if (camera.desiredTarget.Y < tower.position.Y + 48) // cannot exceed the highest position - point behind the camera / viewport     
                            {
                                // Applying strafe and forward motion once more along the current
                                // axes is meant to push the player back out of the tower; it
                                // assumes a matching move was already applied this frame.
                                playerWorld *= Matrix.CreateTranslation(playerWorld.Right * player.strafeSpeed);
                                playerWorld *= Matrix.CreateTranslation(playerWorld.Forward * player.speed);
                                // Within the top 1 unit the player's lift is also undone and reset
                                // to zero, so the player settles on top of the tower.
                                if (camera.desiredTarget.Y > tower.position.Y + 47) // way too close to the centre of the board
                                {
                                    playerWorld *= Matrix.CreateTranslation(playerWorld.Down * player.lift);
                                    player.lift = 0;
                                }
                            }
                        }
                    }
                }
                if (tower.type == 2)
                {
                    // The long wall has an X half-width of 18 and a Z half-width of 4, narrower
                    // than its sourceBox of 26 by 5.
                    if (camera.desiredTarget.X > tower.position.X - 18 && camera.desiredTarget.X < tower.position.X + 18)
                    {
                        if (camera.desiredTarget.Z > tower.position.Z - 4 && camera.desiredTarget.Z < tower.position.Z + 4)
                        {
                            if (camera.desiredTarget.Y < tower.position.Y + 37) // cannot exceed the highest position - point behind the camera / viewport     
                            {
                                playerWorld *= Matrix.CreateTranslation(playerWorld.Right * player.strafeSpeed);
                                playerWorld *= Matrix.CreateTranslation(playerWorld.Forward * player.speed);
                                if (camera.desiredTarget.Y > tower.position.Y + 35)  // way too close to the centre of the board
                                {
                                    playerWorld *= Matrix.CreateTranslation(playerWorld.Down * player.lift);
                                    player.lift = 0;
                                }
                            }
                        }
                    }
                }
                if (tower.type == 3)
                {
                    // The wide wall swaps the axes: Z half-width 18, X half-width 4.
                    if (camera.desiredTarget.Z > tower.position.Z - 18 && camera.desiredTarget.Z < tower.position.Z + 18)
                    {
                        if (camera.desiredTarget.X > tower.position.X - 4 && camera.desiredTarget.X < tower.position.X + 4)
                        {
                            if (camera.desiredTarget.Y < tower.position.Y + 37) // cannot exceed the highest position - point behind the camera / viewport     
                            {
                                playerWorld *= Matrix.CreateTranslation(playerWorld.Right * player.strafeSpeed);
                                playerWorld *= Matrix.CreateTranslation(playerWorld.Forward * player.speed);
                                if (camera.desiredTarget.Y > tower.position.Y + 35)  // way too close to the centre of the board
                                {
                                    playerWorld *= Matrix.CreateTranslation(playerWorld.Down * player.lift);
                                    player.lift = 0;
                                }
                            }
                        }
                    }
                }
                if (tower.type == 4)
                {
                    // The mage tower uses a round test with radius 10 on the XZ plane instead of a
                    // box.
                    if (camera.desiredTarget.Y < tower.position.Y + 37) // cannot exceed the highest position - point behind the camera / viewport     
                    {
                        if (Vector2.Distance(new Vector2(camera.desiredTarget.X, camera.desiredTarget.Z), new Vector2(tower.position.X, tower.position.Z)) < 10)
                        {
                            playerWorld *= Matrix.CreateTranslation(playerWorld.Right * player.strafeSpeed);
                            playerWorld *= Matrix.CreateTranslation(playerWorld.Forward * player.speed);
                            if (camera.desiredTarget.Y > tower.position.Y + 35)   // way too close to the centre of the board
                            {
                                playerWorld *= Matrix.CreateTranslation(playerWorld.Down * player.lift);
                                player.lift = 0;
                            }
                        }
                    }
                }
                #endregion
            }
            foreach (Tower tower in myTowerDeleteList)
            {
                myTowerList.Remove(tower);
            }
            myTowerDeleteList.Clear(); // remove marked item
        }

    }
}
