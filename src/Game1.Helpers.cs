/*
 * Helpers for the Game1 partial class. populateTiles clears every entity list and builds a level
 * from a flat tile array, and it sets playerWorld, which drawFollowModel then draws at. The
 * model-drawing variants share one pattern: copy bone transforms, reset render states, then feed
 * each BasicEffect the lighting, fog and camera matrices held in gameplay and camera. Screen blood
 * effects, camera shake and the storage-backed save/load each pair a starter method with a
 * per-frame update or an async callback that finishes the work and clears the flag the starter
 * set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.Media;

namespace DragonForce
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Clears all object lists and their delete lists, so nothing from the previous level
        /// survives into the new one. It then chooses the tile array for gameplay.level and reads
        /// it cell by cell into a 50 by 50 grid. If gameplay.level is not between 1 and 12,
        /// levelBase keeps whatever array it already held.
        /// </summary>
        public void populateTiles()
        {
            player.winScale = 0.5f;
            player.winColor = Color.White;
            player.winCondition = 0;
            myAfterEffectDeleteList.Clear();
            myAfterEffectList.Clear();
            myArcherDeleteList.Clear();
            myArcherList.Clear();
            myEnemyBulletDeleteList.Clear();
            myEnemyBulletList.Clear();
            myMageDeleteList.Clear();
            myMageList.Clear();
            myPlayerBulletDeleteList.Clear();
            myPlayerBulletList.Clear();
            myPointSpriteDeleteList.Clear();
            myPointSpriteList.Clear();
            myScreenFXDeleteList.Clear();
            myScreenFXList.Clear();
            myTowerDeleteList.Clear();
            myTowerList.Clear();
            if (gameplay.level == 1) level.levelBase = level.level1;
            if (gameplay.level == 2) level.levelBase = level.level2;
            if (gameplay.level == 3) level.levelBase = level.level3;
            if (gameplay.level == 4) level.levelBase = level.level4;
            if (gameplay.level == 5) level.levelBase = level.level5;
            if (gameplay.level == 6) level.levelBase = level.level6;
            if (gameplay.level == 7) level.levelBase = level.level7;
            if (gameplay.level == 8) level.levelBase = level.level8;
            if (gameplay.level == 9) level.levelBase = level.level9;
            if (gameplay.level == 10) level.levelBase = level.level10;
            if (gameplay.level == 11) level.levelBase = level.level11;
            if (gameplay.level == 12) level.levelBase = level.level12;
            // currentItem is the read cursor into levelBase and advances once per grid cell.
            level.currentItem = 0;
            // z is the outer loop and x the inner, each from -250 to 240 in steps of 10, so the
            // array is read row by row. Index i maps to x = -250 + (i % 50) * 10 and z = -250 + (i
            // / 50) * 10. For example, index 51 gives x = -240 and z = -240. Entries past 2500 are
            // never read.
            for (int z = -250; z < 250; z += 10)
            {
                for (int x = -250; x < 250; x += 10)
                {
                    // Codes 1 to 4 are passed to createObject as the object type and placed at
                    // castleLevel height. Any other code except 100 leaves the cell empty.
                    if (level.levelBase[level.currentItem] == 1) createObject(new Vector3(x, gameplay.castleLevel, z), 1);
                    if (level.levelBase[level.currentItem] == 2) createObject(new Vector3(x, gameplay.castleLevel, z), 2);
                    if (level.levelBase[level.currentItem] == 3) createObject(new Vector3(x, gameplay.castleLevel, z), 3);
                    if (level.levelBase[level.currentItem] == 4) createObject(new Vector3(x, gameplay.castleLevel, z), 4);
                    // Tile 100 places no object. It moves playerWorld, the anchor drawFollowModel
                    // draws at, to 30 units above ground in that cell. If several cells hold 100,
                    // the last one read wins.
                    if (level.levelBase[level.currentItem] == 100)
                    {
                        playerWorld = Matrix.CreateTranslation(new Vector3(x, gameplay.groundLevel + 30, z));
                    }
                    level.currentItem++;
                    // This stops the walk as soon as the array runs out, so an array shorter than
                    // 2500 fills only its leading rows and is never indexed past its end.
                    if (level.currentItem == level.levelBase.Length)
                    {
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Distance is measured on the XZ plane only, so height difference never affects volume.
        /// Volume works out to (range - d) / range, falling linearly from 1 at the listener to 0 at
        /// the edge. With hearingRange 200 and d 50, this gives (150 / 100) / 2 = 0.75. Sounds at
        /// or beyond the range are not played at all. Pitch and pan are always 0.
        /// </summary>
        public void createPositionalSound(SoundEffect soundEffect, Vector3 listeningPosition, Vector3 emitterPosition)
        {
            float distance = Vector2.Distance(new Vector2(listeningPosition.X, listeningPosition.Z), new Vector2(emitterPosition.X, emitterPosition.Z));
            if (distance < player.hearingRange)
            {
                float volume = ((player.hearingRange - distance) / (player.hearingRange / 2)) / 2;
                soundEffect.Play(volume, 0, 0);
            }
        }
        /// <summary>
        /// Draws with a world matrix the caller builds in full, using per-pixel lighting, with fog
        /// optional. The blend, depth and sampler states are set on every call, so state left by
        /// earlier drawing, such as the alpha blending that DrawStandardAlphaModel sets, does not
        /// carry over.
        /// </summary>
        public void DrawStandardModelMatrix(Model model, Matrix modelMatrix, float scale, bool fogEnabled)
        {
            // Absolute bone transforms place each mesh of a multi-part model relative to the model
            // root, and the mesh's parent bone index selects its transform below.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.DirectionalLight0.Enabled = true;
                    effect.DirectionalLight0.Direction = gameplay.lightDirection;
                    effect.PreferPerPixelLighting = true;
                    effect.FogEnabled = fogEnabled;
                    // The fog colour matches the background colour, so models fade into the
                    // cleared background between fogStart and fogDistance.
                    effect.FogColor = gameplay.backgroundColor.ToVector3();
                    effect.FogStart = gameplay.fogStart;
                    effect.FogEnd = gameplay.fogDistance;
                    // The matrix order applies the bone transform, then the uniform scale, then
                    // the caller's full world matrix.
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * modelMatrix;
                    effect.View = camera.viewMatrix;
                    effect.Projection = camera.projectionMatrix;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Builds the world matrix from a position and three angles in radians. The order applied
        /// is bone, scale, Z rotation, Y rotation, X rotation, then translation. Unlike the other
        /// model helpers here, it uses per-vertex lighting.
        /// </summary>
        public void DrawStandardModel(Model model, Vector3 position, float rotationX, float rotationY, float rotationZ, float scale, bool fogEnabled)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.DirectionalLight0.Enabled = true;
                    effect.DirectionalLight0.Direction = gameplay.lightDirection;
                    effect.PreferPerPixelLighting = false;
                    effect.FogEnabled = fogEnabled;
                    effect.FogColor = gameplay.backgroundColor.ToVector3();
                    effect.FogStart = gameplay.fogStart;
                    effect.FogEnd = gameplay.fogDistance;
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateRotationZ(rotationZ) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationX(rotationX) * Matrix.CreateTranslation(position);
                    effect.View = camera.viewMatrix;
                    effect.Projection = camera.projectionMatrix;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Like DrawStandardModel, but it uses alpha blending and always enables fog. The depth
        /// state is still Default, so translucent meshes write depth and can hide whatever is drawn
        /// behind them later.
        /// </summary>
        public void DrawStandardAlphaModel(Model model, Vector3 position, float rotationX, float rotationY, float rotationZ, float scale, float alpha)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // The effects belong to the model, and none of the other draw methods here set
                    // Alpha, so this value stays on those effects for later draws of the same
                    // model.
                    effect.Alpha = alpha;
                    effect.EnableDefaultLighting();
                    effect.DirectionalLight0.Enabled = true;
                    effect.DirectionalLight0.Direction = gameplay.lightDirection;
                    effect.PreferPerPixelLighting = true;
                    effect.FogEnabled = true;
                    effect.FogColor = gameplay.backgroundColor.ToVector3();
                    effect.FogStart = gameplay.fogStart;
                    effect.FogEnd = gameplay.fogDistance;
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateRotationZ(rotationZ) * Matrix.CreateRotationY(rotationY) * Matrix.CreateRotationX(rotationX) * Matrix.CreateTranslation(position);
                    effect.View = camera.viewMatrix;
                    effect.Projection = camera.projectionMatrix;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Draws a model at playerWorld rather than at a passed position, with only X and Z
        /// rotation available.
        /// </summary>
        public void drawFollowModel(Model model, float rotationX, float rotationZ, float scale)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.DirectionalLight0.Enabled = true;
                    effect.DirectionalLight0.Direction = gameplay.lightDirection;
                    effect.PreferPerPixelLighting = true;
                    effect.FogEnabled = true;
                    // Fog here is black rather than the background colour, unlike the other model
                    // helpers.
                    effect.FogColor = Color.Black.ToVector3();
                    effect.FogStart = gameplay.fogStart;
                    effect.FogEnd = gameplay.fogDistance;
                    // Positioned at playerWorld, the spot set by tile 100 in populateTiles, and
                    // rotated about X and Z only.
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale) * Matrix.CreateRotationZ(rotationZ) * Matrix.CreateRotationX(rotationX) * playerWorld;
                    effect.View = camera.viewMatrix;
                    effect.Projection = camera.projectionMatrix;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Draws SkyBox when skyboxEnabled is set and SkyBoxN when it is not, but only while
        /// skyBoxOn is true; otherwise nothing is drawn. Both models are centred on
        /// camera.position, so the camera never reaches their walls. Their diffuse colour is tinted
        /// with skyColor, and EnableDefaultLighting is not called for them.
        /// </summary>
        public void drawSkyBox()
        {
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            if (gameplay.skyboxEnabled && gameplay.skyBoxOn)
            {
                // SkyBoxMatrix is a shared array reused by both sky models instead of being
                // allocated each frame.
                SkyBox.CopyAbsoluteBoneTransformsTo(SkyBoxMatrix);
                foreach (ModelMesh mesh in SkyBox.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.DirectionalLight0.Enabled = true;
                        effect.DiffuseColor = gameplay.skyColor.ToVector3();
                        // The translation to camera.position is what makes the sky follow the
                        // viewer. The Y rotation of 0 is an identity, and the scale of 70 differs
                        // from the 55 used for SkyBoxN.
                        effect.World = SkyBoxMatrix[mesh.ParentBone.Index] * Matrix.CreateScale(70) * Matrix.CreateRotationY(0) * Matrix.CreateTranslation(camera.position);
                        effect.View = camera.viewMatrix;
                        effect.Projection = camera.projectionMatrix;
                    }
                    mesh.Draw();
                }
            }
            else if (!gameplay.skyboxEnabled && gameplay.skyBoxOn)
            {
                SkyBoxN.CopyAbsoluteBoneTransformsTo(SkyBoxMatrix);
                foreach (ModelMesh mesh in SkyBoxN.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.DirectionalLight0.Enabled = true;
                        effect.DiffuseColor = gameplay.skyColor.ToVector3();
                        effect.World = SkyBoxMatrix[mesh.ParentBone.Index] * Matrix.CreateScale(55) * Matrix.CreateRotationY(0) * Matrix.CreateTranslation(camera.position);
                        effect.View = camera.viewMatrix;
                        effect.Projection = camera.projectionMatrix;
                    }
                    mesh.Draw();
                }
            }
        }
        /// <summary>
        /// Compares the cosine of the angle between facingFirst and the direction to posSecond
        /// against cos(fov), with fov in radians measured from the facing direction, so it acts as
        /// a half-angle. Only the target direction is normalized, so facingFirst must be unit
        /// length for the test to mean an angle. For example, with fov = π/4 (cos ≈ 0.707), a
        /// target exactly 45° off the facing direction still passes.
        /// </summary>
        public Boolean IsInFOV(Vector3 position, Vector3 facingFirst, Vector3 posSecond, double fov)
        {
            Vector3 toSecond = posSecond - position;
            toSecond.Normalize();
            float DotProd = Vector3.Dot(facingFirst, toSecond);
            return (DotProd >= Math.Cos(fov));
        }
        /// <summary>
        /// Measures XZ distance from camera.desiredTarget rather than from the camera itself.
        /// Objects at exactly cullDistance count as out of range.
        /// </summary>
        public Boolean IsInVisibleRange(Vector3 objectPosition, int cullDistance)
        {
            return (Vector2.Distance(new Vector2(camera.desiredTarget.X, camera.desiredTarget.Z), new Vector2(objectPosition.X, objectPosition.Z)) < cullDistance);
        }
        /// <summary>
        /// Only type 1 creates anything. Random.Next excludes its upper bound, so the position
        /// falls from centre - 100 up to centre + 99 on each axis, rotation from 0.1 to 9.9, and
        /// scale from 1.5 to 2.4. The effect starts at alpha 100 and is stored in the screenFX
        /// field before being added to the list.
        /// </summary>
        public void createScreenFX(int type)
        {
            if (type == 1)
            {
                screenFX = new ScreenFX();
                screenFX.position.X = randomizer.Next((screenWidth / 2) - 100, (screenWidth / 2) + 100);
                screenFX.position.Y = randomizer.Next((screenHeight / 2) - 100, (screenHeight / 2) + 100);
                screenFX.rotation = randomizer.Next(1, 100) / 10f;
                screenFX.scale = randomizer.Next(15, 25) / 10f;
                screenFX.type = 1;
                screenFX.life = 100;
                screenFX.color.A = 100;
                myScreenFXList.Add(screenFX);
            }
        }
        /// <summary>
        /// On each call a type 1 effect slides down by bloodSpeed, which grows by 0.005 per call
        /// until it reaches 0.5. Once timer reaches life (100), alpha drops by 1 per call. Starting
        /// from alpha 100, it reaches 0 and is queued for removal on its 199th update.
        /// </summary>
        public void updateScreenFX()
        {
            foreach (ScreenFX screenFX in myScreenFXList)
            {
                if (screenFX.type == 1)
                {
                    screenFX.position.Y += screenFX.bloodSpeed;
                    if (screenFX.bloodSpeed < 0.5) screenFX.bloodSpeed += 0.005f;
                    screenFX.timer++;
                    if (screenFX.timer >= screenFX.life)
                    {
                        screenFX.color.A -= 1;
                        if (screenFX.color.A < 1) myScreenFXDeleteList.Add(screenFX);
                    }
                }
            }
            // Removal is deferred to this second loop because removing from myScreenFXList while
            // the foreach above enumerates it would throw.
            foreach (ScreenFX screenFX in myScreenFXDeleteList)
            {
                myScreenFXList.Remove(screenFX);
            }
            myScreenFXDeleteList.Clear();
        }
        /// <summary>
        /// The horizontal centre uses the ScreenWidth argument, but the vertical positions and the
        /// icon scale use the screenWidth and screenHeight fields. For example, with ScreenWidth
        /// 1280 and text 200 pixels wide, x = 540; with an icon, the text starts at 560 and the 60
        /// by 60 icon origin is centred at 520. The icon scale is 0 for widths other than 1280 and
        /// 1920.
        /// </summary>
        public void drawCentered(String text, int ScreenWidth, int ScreenHeight, float customHeight, int button, Color drawColor, SpriteFont spriteFont, SpriteBatch spriteBatch)
        {
            Vector2 textSize = spriteFont.MeasureString(text);
            int x = ScreenWidth / 2 - (int)textSize.X / 2;
            int PointY = (int)(ScreenHeight * 0.7f);
            float buttonScale = 0;
            if (screenWidth == 1280) buttonScale = 0.7f;
            if (screenWidth == 1920) buttonScale = 1f;
            // Button 1 shows the A icon at 65% of the height, and button 2 shows the B icon at
            // 75%. Because the customHeight branch below also runs for these, a nonzero
            // customHeight draws the text a second time.
            if (button == 1)
            {
                spriteBatch.Draw(TEXaButton, new Vector2(x - 20, (screenHeight * 0.65f) + 20), null, Color.White, 0, new Vector2(30, 30), buttonScale, SpriteEffects.None, 0);
                // The shadow copy is offset by 3 pixels and takes drawColor's alpha, so it fades
                // together with the text.
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 20 + 3, (screenHeight * 0.65f) + 3), new Color(0, 0, 0, (int)drawColor.A));
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 20, (screenHeight * 0.65f)), drawColor);
            }
            if (button == 2)
            {
                spriteBatch.Draw(TEXbButton, new Vector2(x - 20, (screenHeight * 0.75f) + 20), null, Color.White, 0, new Vector2(30, 30), buttonScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 20 + 3, (screenHeight * 0.75f) + 3), new Color(0, 0, 0, (int)drawColor.A));
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 20, (screenHeight * 0.75f)), drawColor);
            }
            // Button 0 with customHeight 0 draws at PointY, 70% of the ScreenHeight argument, with
            // a fully opaque black shadow.
            if (button == 0 && customHeight == 0)
            {
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 3, PointY + 3), Color.Black);
                spriteBatch.DrawString(spriteFont, text, new Vector2(x, PointY), drawColor);
            }
            if (customHeight != 0 && button != 10 && button != 11)
            {
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 3, (screenHeight * customHeight) + 2), Color.Black);
                spriteBatch.DrawString(spriteFont, text, new Vector2(x, (screenHeight * customHeight)), drawColor);
            }
            // Button 10 is the A icon variant placed at the customHeight fraction instead of a
            // fixed height.
            if (button == 10)
            {
                spriteBatch.Draw(TEXaButton, new Vector2(x - 20, (screenHeight * customHeight) + 20), null, Color.White, 0, new Vector2(30, 30), buttonScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 20 + 3, (screenHeight * customHeight) + 3), new Color(0, 0, 0, (int)drawColor.A));
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 20, (screenHeight * customHeight)), drawColor);
            }
            // Button 11 ignores drawColor and draws white text whose alpha comes from
            // player.creditColor.
            if (button == 11)
            {
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 20 + 3, (screenHeight * customHeight) + 3), new Color(0, 0, 0, (int)player.creditColor.A));
                spriteBatch.DrawString(spriteFont, text, new Vector2(x + 20, (screenHeight * customHeight)), new Color(255, 255, 255, (int)player.creditColor.A));
            }
        }
        /// <summary>
        /// Sets the shake length in update calls, replacing any shake still in progress rather than
        /// adding to it.
        /// </summary>
        public void createScreenShake(int duration)
        {
            player.screenShakeDuration = duration;
        }
        public void updateScreenShake()
        {
            if (player.screenShakeDuration > 0)
            {
                // Random.Next(-10, 10) yields -10 to 9, so each axis offset ranges from -0.10 to
                // 0.09 around desiredPosition.
                float addX = ((float)(randomizer.Next(-10, 10)) / 100);
                float addY = ((float)(randomizer.Next(-10, 10)) / 100);
                float addZ = ((float)(randomizer.Next(-10, 10)) / 100);
                player.screenShakeDuration--;
                camera.position = new Vector3(camera.desiredPosition.X + (addX), camera.desiredPosition.Y + (addY), camera.desiredPosition.Z + (addZ));
            }
        }
        /// <summary>
        /// Starts an asynchronous device selection that finishes in SaveToDevice. It is skipped
        /// while the Guide is shown, since the selector cannot open over it. savingGame stays true
        /// until the callback runs.
        /// </summary>
        private void InitiateSave()
        {
            if (!Guide.IsVisible)
            {
                player.savingGame = true;
                device = null;
                StorageDevice.BeginShowSelector(new AsyncCallback(SaveToDevice), null);
            }
        }
        /// <summary>
        /// Runs as the selector callback. If a connected device was chosen, it opens containerName
        /// and writes the whole gameplay object as XML into filename. savingGame is cleared and the
        /// sound plays whether or not anything was saved.
        /// </summary>
        void SaveToDevice(IAsyncResult result)
        {
            device = StorageDevice.EndShowSelector(result);
            if ((device != null) && (device.IsConnected))
            {
                IAsyncResult openResult = device.BeginOpenContainer(containerName, null, null);
                result.AsyncWaitHandle.WaitOne();
                StorageContainer container = device.EndOpenContainer(openResult);
                // Deleting first means the save always starts from an empty file rather than
                // writing over an older one.
                if (container.FileExists(filename)) container.DeleteFile(filename);
                Stream stream = container.CreateFile(filename);
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Gameplay));
                xmlSerializer.Serialize(stream, gameplay);
                stream.Close();
                container.Dispose();
                result.AsyncWaitHandle.Close();
            }
            player.savingGame = false;
            FXtitleEffect.Play();
        }
        /// <summary>
        /// Load counterpart of InitiateSave, finishing in LoadFromDevice.
        /// </summary>
        private void InitiateLoad()
        {
            if (!Guide.IsVisible)
            {
                player.loadingGame = true;
                device = null;
                StorageDevice.BeginShowSelector(new AsyncCallback(LoadFromDevice), null);
            }
        }
        /// <summary>
        /// With no connected device, the game returns to "Frontend". Otherwise it opens the
        /// container and, if the save file exists, deserializes it into gameplay.
        /// </summary>
        void LoadFromDevice(IAsyncResult result)
        {
            device = StorageDevice.EndShowSelector(result);
            if ((device == null) || (!device.IsConnected))
            {
                gameplay.gameState = "Frontend";
                return;
            }
            IAsyncResult openResult = device.BeginOpenContainer(containerName, null, null);
            result.AsyncWaitHandle.WaitOne();
            StorageContainer container = device.EndOpenContainer(openResult);
            result.AsyncWaitHandle.Close();
            if (container.FileExists(filename))
            {
                Stream stream = container.OpenFile(filename, FileMode.Open);
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Gameplay));
                // This replaces the whole gameplay object, so every gameplay field, including
                // gameState, comes from the file until set below. A file that does not read as a
                // Gameplay counts as no save.
                try
                {
                    gameplay = (Gameplay)xmlSerializer.Deserialize(stream);
                }
                catch (InvalidOperationException)
                {
                    stream.Close();
                    container.Dispose();
                    player.loadingGame = false;
                    gameplay.gameState = "Frontend";
                    return;
                }
                stream.Close();
                container.Dispose();
                // After a successful load, the win and upgrade fields on player are reset and the
                // game moves to the "Upgrade" state with the loaded gameplay.
                FXtitleEffect.Play();
                player.winCondition = 0;
                player.loadingGame = false;
                player.upgradeConfirmed = false;
                player.upgradePosition = -0.2f;
                gameplay.gameState = "Upgrade";
            }
            else
            {
                // A missing save file also returns to "Frontend".
                gameplay.gameState = "Frontend";
                container.Dispose();
            }
        }
        /// <summary>
        /// Makes the three menu colours fully transparent by setting their alpha to 0, leaving
        /// their RGB values unchanged.
        /// </summary>
        public void nextMenu()
        {
            player.menuColor.A = 0;
            player.menuTitleColor.A = 0;
            player.menuSelectColor.A = 0;
        }
    }
}
