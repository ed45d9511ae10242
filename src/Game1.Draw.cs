#region Using Statements

// Windows & Services
using System;
using System.IO.Compression;

// Xna
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
#endregion
namespace DragonForce
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Renders one frame by running the block whose state name matches gameplay.gameState. The
        /// names are compared as exact strings and each block is an independent if, so a state that
        /// matches none of them leaves only base.Draw to run. Most screen blocks follow the same
        /// order: bloom.BeginDraw, a clear, then sprite batches whose Begin and End must pair
        /// before the next Begin. Gameplay alone first renders the 3D world to an off-screen target
        /// and then composites it.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            #region Trial Screen

            // The trial-over screen layers, from back to front, the video frame, the title art,
            // six lines of centered text and the fade overlay, all in one default sprite batch.
            if (gameplay.gameState == "TrialScreen")
            {
                // Begin Bloom
                bloom.BeginDraw();

                // Clear Screen
                GraphicsDevice.Clear(Color.Black);

                // Start Drawing...
                spriteBatch.Begin();

                // A tint of 155 on each colour channel darkens the video frame to about 61%
                // brightness (155/255), so the title art and text drawn over it stand out. Unlike
                // Frontend and WinGame, this draw is not skipped during a resolution change.
                spriteBatch.Draw(videoPlayer.GetTexture(), new Rectangle(0, 0, screenWidth, screenHeight), new Color(155, 155, 155, 255));

                spriteBatch.Draw(TEXtitleScreen, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);

                // The six lines share font and screen size and differ only in the fraction
                // argument, which rises by 0.1 per line from 0.2 to 0.7. Inserting a line means
                // shifting every fraction after it.
                drawCentered("TRIAL MODE OVER", screenWidth, screenHeight, 0.2f, 0, Color.Orange, TEXTdragonForce, spriteBatch);
                drawCentered("PURCHASE TO UNLOCK A DOZEN", screenWidth, screenHeight, 0.3f, 0, Color.White, TEXTdragonForce, spriteBatch);
                drawCentered("LEVELS AND UPGRADES", screenWidth, screenHeight, 0.4f, 0, Color.White, TEXTdragonForce, spriteBatch);
                drawCentered("IN YOUR QUEST TO DESTROY", screenWidth, screenHeight, 0.5f, 0, Color.White, TEXTdragonForce, spriteBatch);
                drawCentered("MANKIND AND BRING ABOUT", screenWidth, screenHeight, 0.6f, 0, Color.White, TEXTdragonForce, spriteBatch);
                drawCentered("A NEW DRAGON AGE!", screenWidth, screenHeight, 0.7f, 0, Color.White, TEXTdragonForce, spriteBatch);

                // TEXfade is drawn last and covers the whole screen, so it lies over the video,
                // the art and the text alike.
                spriteBatch.Draw(TEXfade, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);
                spriteBatch.End();


            }

            #endregion


            #region Intro And IntroStory

            // Intro and Dragon share one block. While postPauseTimer is above zero, a black
            // curtain replaces the video frame. Once the timer is zero or below, the video shows
            // at full tint.
            if (gameplay.gameState == "Intro" || gameplay.gameState == "Dragon")
            {
                // Begin Bloom
                bloom.BeginDraw();

                // Clear Screen
                GraphicsDevice.Clear(Color.Black);

                // Start Drawing...
                spriteBatch.Begin();

                // The "<=" test means a timer that overshoots below zero still shows the video
                // rather than the curtain.
                if (postPauseTimer <= 0)
                    spriteBatch.Draw(videoPlayer.GetTexture(), new Rectangle(0, 0, screenWidth, screenHeight), new Color(255, 255, 255, 255));

                else
                    spriteBatch.Draw(TEXcurtain, new Rectangle(0, 0, screenWidth, screenHeight), Color.Black);

                spriteBatch.End();
            }
            #endregion

            #region Frontend

            // The front end uses two batches. The first draws the background, the active menu, the
            // trial badge and the fade with alpha blending. The second draws only the curtain with
            // non-premultiplied blending, so the curtain lies over everything from the first
            // batch.
            if (gameplay.gameState == "Frontend")
            {
                // Begin Bloom
                bloom.BeginDraw();

                // Clear Screen
                GraphicsDevice.Clear(Color.Black);

                // Start Drawing...
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null);

                // While player.resolutionChangeInProgress is set, the video texture is skipped,
                // leaving the title art over the black clear colour for those frames.
                if (!player.resolutionChangeInProgress)
                    spriteBatch.Draw(videoPlayer.GetTexture(), new Rectangle(0, 0, screenWidth, screenHeight), new Color(155, 155, 155, 255));

                spriteBatch.Draw(TEXtitleScreen, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);

                #region Menu 0
                // player.menu selects one of screens 0 to 6 below, each an independent if on the
                // same value. Any value outside that range draws only the background, the trial
                // badge, the fade and the curtain.
                if (player.menu == 0)
                {

                    // The prompt uses fraction 0.0 and menuSelectColor, while the menu lines
                    // elsewhere sit between 0.2 and 0.7.
                    drawCentered("Press Start", screenWidth, screenHeight, 0.0f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);

                    // A logo rectangle exists only for widths 1920 and 1280, so any other width
                    // draws no logo. At 1920x1080 it starts at x 250 and is 1420 wide (1920 − 500)
                    // and 360 high. At 1280x720 it starts at x 130 and is 980 wide and 240 high.
                    if (screenWidth == 1920)
                        spriteBatch.Draw(TEXtitleLogo, new Rectangle(250, 100, screenWidth - 500, screenHeight / 3), Color.White);

                    if (screenWidth == 1280)
                        spriteBatch.Draw(TEXtitleLogo, new Rectangle(130, 80, screenWidth - 300, screenHeight / 3), Color.White);
                }

                #endregion

                #region Menu 1
                // player.menuItem, counted from 1, marks the highlighted option. Each option is
                // drawn in menuSelectColor when its number matches and in menuColor otherwise, so
                // at most one option lights up. Items 1 to 5 map to the options in the order
                // below, and any other value highlights none.
                if (player.menu == 1)
                {
                    // The title uses menuTitleColor at 0.2, one 0.1 step above the first option at
                    // 0.3.
                    drawCentered("MAIN MENU", screenWidth, screenHeight, 0.2f, 0, player.menuTitleColor, TEXTdragonForce, spriteBatch);

                    // draw new game option
                    if (player.menuItem == 1)
                        drawCentered("New Game", screenWidth, screenHeight, 0.3f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("New Game", screenWidth, screenHeight, 0.3f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                    // draw continue game option
                    if (player.menuItem == 2)
                        drawCentered("Continue", screenWidth, screenHeight, 0.4f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("Continue", screenWidth, screenHeight, 0.4f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                    // draw Graphics settings option
                    if (player.menuItem == 3)
                        drawCentered("Graphics Settings", screenWidth, screenHeight, 0.5f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("Graphics Settings", screenWidth, screenHeight, 0.5f, 0, player.menuColor, TEXTdragonForce, spriteBatch);


                    // draw music settings option
                    if (player.menuItem == 4)
                        drawCentered("Music Settings", screenWidth, screenHeight, 0.6f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("Music Settings", screenWidth, screenHeight, 0.6f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                    // draw quit game option
                    if (player.menuItem == 5)
                        drawCentered("Return To Dashboard", screenWidth, screenHeight, 0.7f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("Return To Dashboard", screenWidth, screenHeight, 0.7f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                }

                #endregion

                #region Menu 2
                // This confirmation screen has two items, so a menuItem beyond 2 highlights
                // nothing. Its warning title sits at 0.3, with the options at 0.4 and 0.5.
                if (player.menu == 2)
                {
                    drawCentered("WARNING: All Saved Progress Will Be Lost!", screenWidth, screenHeight, 0.3f, 0, player.menuTitleColor, TEXTdragonForce, spriteBatch);

                    // draw new game option
                    if (player.menuItem == 1)
                        drawCentered("New Game", screenWidth, screenHeight, 0.4f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("New Game", screenWidth, screenHeight, 0.4f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                    // draw main menu option
                    if (player.menuItem == 2)
                        drawCentered("Main Menu", screenWidth, screenHeight, 0.5f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("Main Menu", screenWidth, screenHeight, 0.5f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                }
                #endregion

                #region Menu 3
                // The content depends on Guide.IsTrialMode. The full version offers Yes and No as
                // items 1 and 2. Trial mode shows a notice with a single option, so only menuItem
                // 1 produces a highlight there.
                if (player.menu == 3)
                {
                    if (!Guide.IsTrialMode)
                    {
                        drawCentered("Continue From Last Saved Game?", screenWidth, screenHeight, 0.3f, 0, player.menuTitleColor, TEXTdragonForce, spriteBatch);

                        // draw yes option
                        if (player.menuItem == 1)
                            drawCentered("Yes", screenWidth, screenHeight, 0.4f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                        else
                            drawCentered("Yes", screenWidth, screenHeight, 0.4f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                        // draw no option
                        if (player.menuItem == 2)
                            drawCentered("No", screenWidth, screenHeight, 0.5f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                        else
                            drawCentered("No", screenWidth, screenHeight, 0.5f, 0, player.menuColor, TEXTdragonForce, spriteBatch);
                    }
                    else
                    {
                        // The trial notice takes the same 0.3 position and title colour as the
                        // full-version question.
                        drawCentered("Saved Games Not Available In Trial", screenWidth, screenHeight, 0.3f, 0, player.menuTitleColor, TEXTdragonForce, spriteBatch);

                        if (player.menuItem == 1)
                            drawCentered("Bummer!", screenWidth, screenHeight, 0.4f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                        else
                            drawCentered("Bummer!", screenWidth, screenHeight, 0.4f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                    }

                }
                #endregion

                #region Menu 4
                // Both resolution labels are fixed text. Only menuItem decides which one is
                // highlighted; the active resolution is not marked.
                if (player.menu == 4)
                {
                    drawCentered("GRAPHICS SETTINGS", screenWidth, screenHeight, 0.3f, 0, player.menuTitleColor, TEXTdragonForce, spriteBatch);

                    // draw Standard Resolution Option
                    if (player.menuItem == 1)
                        drawCentered("1280 x 720", screenWidth, screenHeight, 0.4f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("1280 x 720", screenWidth, screenHeight, 0.4f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                    // draw HD Resolution Option
                    if (player.menuItem == 2)
                        drawCentered("1920 x 1080", screenWidth, screenHeight, 0.5f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("1920 x 1080", screenWidth, screenHeight, 0.5f, 0, player.menuColor, TEXTdragonForce, spriteBatch);


                }
                #endregion

                #region Menu 5
                // Item 1 is Music On and item 2 is Music Off. As on the graphics screen, the
                // highlight follows menuItem, not the current music setting.
                if (player.menu == 5)
                {
                    drawCentered("MUSIC SETTINGS", screenWidth, screenHeight, 0.3f, 0, player.menuTitleColor, TEXTdragonForce, spriteBatch);

                    // draw Music On
                    if (player.menuItem == 1)
                        drawCentered("Music On", screenWidth, screenHeight, 0.4f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("Music On", screenWidth, screenHeight, 0.4f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                    // draw Music Off
                    if (player.menuItem == 2)
                        drawCentered("Music Off", screenWidth, screenHeight, 0.5f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("Music Off", screenWidth, screenHeight, 0.5f, 0, player.menuColor, TEXTdragonForce, spriteBatch);


                }
                #endregion

                #region Menu 6
                // This quit confirmation has Yes at item 1 and No at item 2, at the same positions
                // as the Continue screen's Yes and No.
                if (player.menu == 6)
                {
                    drawCentered("Are You Sure You Want To Quit?", screenWidth, screenHeight, 0.3f, 0, player.menuTitleColor, TEXTdragonForce, spriteBatch);

                    if (player.menuItem == 1)
                        drawCentered("Yes", screenWidth, screenHeight, 0.4f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("Yes", screenWidth, screenHeight, 0.4f, 0, player.menuColor, TEXTdragonForce, spriteBatch);

                    if (player.menuItem == 2)
                        drawCentered("No", screenWidth, screenHeight, 0.5f, 0, player.menuSelectColor, TEXTdragonForce, spriteBatch);
                    else
                        drawCentered("No", screenWidth, screenHeight, 0.5f, 0, player.menuColor, TEXTdragonForce, spriteBatch);
                }
                #endregion

                // The trial badge appears on every front-end menu while trial mode is active,
                // anchored at the horizontal centre and 90% of the screen height. The origin (315,
                // 17) is subtracted from that point. At 1280x720 the point is (640, 648), so the
                // texture's top-left lands at (325, 631).
                if (Guide.IsTrialMode)
                    spriteBatch.Draw(TEXtrial, new Vector2(screenWidth / 2, screenHeight * 0.9f), null, Color.White, 0.0f, new Vector2(315, 17), 1.0f, SpriteEffects.None, 0);

                // Here the fade overlay is tinted with alpha 200 instead of the plain white tint
                // the other screens use.
                spriteBatch.Draw(TEXfade, new Rectangle(0, 0, screenWidth, screenHeight), new Color(255, 255, 255, 200));
                spriteBatch.End();



                // Draw curtain
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

                // Under NonPremultiplied, curtainColor is treated as straight alpha. An A of 0
                // leaves the menu untouched and an A of 255 hides it completely, so how the screen
                // fades depends only on how curtainColor.A is changed elsewhere.
                spriteBatch.Draw(TEXcurtain, new Rectangle(0, 0, screenWidth, screenHeight), player.curtainColor);
                spriteBatch.End();



            }


            #endregion

            #region Upgrades

            // The upgrade screen draws the map, then the fade, then one message chosen by
            // gameplay.level. Levels 1 to 12 each have a line; any other level shows only the map
            // and fade. The vertical placement comes from player.upgradePosition rather than a
            // constant, and every call passes 10 as the integer argument.
            if (gameplay.gameState == "Upgrade")
            {
                // Begin Bloom
                bloom.BeginDraw();

                // Clear Screen
                GraphicsDevice.Clear(Color.Black);

                // Start Drawing...
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null);

                // A tint of 230 dims the map slightly, to about 90% brightness.
                spriteBatch.Draw(TEXmap, new Rectangle(0, 0, screenWidth, screenHeight), new Color(230, 230, 230, 255));

                // The fade is drawn before the message here, so the upgrade text stays on top of
                // it. The trial screen does the opposite and draws the fade last.
                spriteBatch.Draw(TEXfade, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);

                // Several levels reuse the same text (2 and 9, 5 and 10, 7 and 12), so the message
                // alone does not identify the level.
                if (gameplay.level == 1)
                    drawCentered("Fireball Upgrade Unlocked", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 2)
                    drawCentered("Energy Recharge Rate Upgraded", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 3)
                    drawCentered("Fireball Range Upgraded", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 4)
                    drawCentered("Flame-Breath Upgrade Unlocked", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 5)
                    drawCentered("Fireball Damage Upgraded", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 6)
                    drawCentered("Energy Recharge-Rate Upgraded", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 7)
                    drawCentered("Flame-Breath Damage Upgraded", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 8)
                    drawCentered("Fireball Fire-rate Upgraded", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 9)
                    drawCentered("Energy Recharge Rate Upgraded", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 10)
                    drawCentered("Fireball Damage Upgraded", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 11)
                    drawCentered("Health +25%   Energy +25%", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                if (gameplay.level == 12)
                    drawCentered("Flame-Breath Damage Upgraded", screenWidth, screenHeight, player.upgradePosition, 10, Color.White, TEXTdragonForce, spriteBatch);

                spriteBatch.End();
            }

            #endregion

            #region Gameplay


            // Gameplay renders in three phases. First, the 3D world and its particle sprites go
            // into renderTarget. Second, that target is composited to the back buffer through
            // radialBlur. Third, the player model, radar and HUD are drawn directly on the back
            // buffer. Only the first phase is blurred.
            if (gameplay.gameState == "Gameplay")
            {
                // Everything until SetRenderTarget(null) lands in renderTarget. The clear, sky
                // box, terrain, models and both particle batches must therefore stay between these
                // two calls to be part of the blurred scene.
                graphics.GraphicsDevice.SetRenderTarget(renderTarget);

                // Clear The Screen
                GraphicsDevice.Clear(gameplay.skyColor);

                // Draw sky box
                drawSkyBox();

                // Draw Terrain
                DrawTerrain(camera.viewMatrix, camera.projectionMatrix);

                #region Drawstatic Objects

                // Draw Standard Objects (towers and walls)
                foreach (Tower T in myTowerList)
                {
                    // Draw the tower if it is within the viewing frustrum
                    if (viewFrustrum.Intersects(T.sourceBox))
                    {
                        // draw the tower if it is within the visible fog Range
                        if (IsInVisibleRange(T.position, gameplay.fogDistance + 10))
                        {
                            // basic tower
                            if (T.type == 1)
                                DrawStandardModel(MODtower, T.position, 0, 0, 0, 5, true);

                            // walls
                            if (T.type == 2)
                                DrawStandardModel(MODwallH, T.position, 0, 0, 0, 5, true);
                            // Tower types 1 to 4 each map to one model, and all pass identical
                            // trailing arguments. A tower of any other type passes both culling
                            // tests but draws nothing. Towers cull first on sourceBox against the
                            // frustum, then on fog distance plus 10, which is wider than the range
                            // used for enemy bullets.
                            if (T.type == 3)
                                DrawStandardModel(MODwallV, T.position, 0, 0, 0, 5, true);

                            // mage tower
                            if (T.type == 4)
                                DrawStandardModel(MODmageTower, T.position, 0, 0, 0, 5, true);
                        }
                    }
                }

                #endregion

                #region DrawAnimated Objects

                //
                // Draw Enemies (Archers)
                //
                foreach (Archer A in myArcherList)
                {
                    // Archers are culled by sourceSphere against the frustum, then by a fixed
                    // range of 200. That range does not depend on gameplay.fogDistance, so
                    // changing the fog does not change how far away archers are drawn.
                    if (viewFrustrum.Intersects(A.sourceSphere))
                    {
                        // The two isDead checks cover both values of the bool, so each archer that
                        // passes culling draws exactly one model: the aiming model or the dying
                        // model.
                        if (IsInVisibleRange(A.position, 200))
                        {
                            // Run standard archer animation
                            if (A.isDead == false)
                                DrawStandardModelMatrix(MODarcherAim, A.archerMatrix, 5, true);

                            // Run archer die animation
                            if (A.isDead == true)

                                DrawStandardModelMatrix(MODarcherDie, A.archerMatrix, 5, true);
                        }
                    }
                }

                //
                // Draw Enemies (Mage)
                //
                foreach (Mage M in myMageList)
                {
                    // Mages use the same frustum test and fixed 200 range as archers. A living
                    // mage's model is taken from MODmageSpell by M.frame, so frame must stay
                    // within that array or the indexing throws.
                    if (viewFrustrum.Intersects(M.sourceSphere))
                    {
                        if (IsInVisibleRange(M.position, 200))
                        {
                            // Run standard mage animation
                            if (M.isDead == false)
                                DrawStandardModelMatrix(MODmageSpell[M.frame], M.mageMatrix, 5, true);

                            // Run mage death animation
                            if (M.isDead == true)
                                DrawStandardModelMatrix(MODmageDie, M.mageMatrix, 5, true);
                        }
                    }
                }


                //
                // Draw Enemy Bullets (Arrow)
                //
                foreach (EnemyBullet E in myEnemyBulletList)
                {
                    // Enemy bullets skip the frustum test and are culled only by fog distance.
                    // Only type 1 has a model here, sized by each bullet's own modelSize.
                    if (IsInVisibleRange(E.position, gameplay.fogDistance))
                    {
                        // draw arrow
                        if (E.type == 1)
                            DrawStandardModelMatrix(MODarrow, E.bulletPosition, E.modelSize, true);
                    }
                }

                #endregion


                #region DrawParticles

                // Particles draw after all models with DepthRead. They are depth-tested against
                // the models but write no depth, so overlapping additive sprites never reject one
                // another. basicEffect is passed as the batch effect, so the sprites go through
                // that effect's transforms. CullNone keeps them visible whichever way they face.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, DepthStencilState.DepthRead, RasterizerState.CullNone, basicEffect);

                // draw player bullets
                drawPlayerBullets();

                // draw enemy bullets
                drawEnemyBullets();

                // Draw point sprites
                drawPointSprites();

                // draw explosion fx - do this last so they are not obstructed!
                drawAfterEffects();

                // The additive batch must end before the alpha-blended one begins. Within it,
                // drawAfterEffects runs last so its sprites are added on top of the bullets and
                // point sprites.
                spriteBatch.End();

                // Draw Transparent Objects
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, DepthStencilState.DepthRead, RasterizerState.CullNone, basicEffect);

                // draw shield & targeting reticle objects
                drawTarget();

                // The target and shield sprites use a separate AlphaBlend batch with the same
                // depth-read setup, drawn after the additive particles. Ending this batch
                // completes the off-screen phase just before the target is released.
                spriteBatch.End();

                #endregion
                // Return Render Target
                graphics.GraphicsDevice.SetRenderTarget(null);

                // CAPTURE SCENE TO A TEXTURE
                SceneTexture = renderTarget;

                // Clear screen for 3d models
                graphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.DarkSlateBlue, 1.0f, 0);

                // Begin bloom drawing
                bloom.BeginDraw();

                // apply radial blur to the whole scene
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, radialBlur);

                // pass radial blur amount to shader effect
                radialBlur.Parameters["BlurWidth"].SetValue(radialBlurAmount);

                // Draw Scene
                spriteBatch.Draw(SceneTexture, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);
                // The scene target is drawn as one full-screen quad through radialBlur, with
                // BlurWidth set from radialBlurAmount each frame before that draw. The clear just
                // above also reset the depth buffer to 1.0, which matters for the player model
                // drawn next.
                spriteBatch.End();


                // Draw player locally for improved battle understanding
                if (player.isAlive)
                    drawFollowModel(MODplayerFly[player.frame], player.rotationX, player.rotationZ, player.scale);

                // The player model is drawn after the composite, onto a freshly cleared depth
                // buffer. Terrain and enemies from the render target therefore cannot hide it, and
                // the blur does not touch it. The two isAlive checks are complementary, so exactly
                // one model is drawn: the MODplayerFly frame at player.frame, or the dying model.
                if (!player.isAlive)
                    drawFollowModel(MODplayerDie, player.rotationX, player.rotationZ, player.scale);


                // draw radar
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, DepthStencilState.None, RasterizerState.CullNone, basicEffect);
                // The radar draws additively with depth disabled, so no 3D geometry can hide it.
                drawRadar();
                spriteBatch.End();

                // Draw HUD

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);

                // Fade out
                spriteBatch.Draw(TEXfade, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);

                // Draw Blood Effect
                foreach (ScreenFX S in myScreenFXList)
                {
                    // Only ScreenFX entries of type 1 are drawn, each with its own position,
                    // colour, rotation, origin and scale. Other types are ignored here.
                    if (S.type == 1) // blood effect
                        spriteBatch.Draw(TEXbloodHUD, S.position, null, S.color, S.rotation, S.origin, S.scale, SpriteEffects.None, 0);
                }

                // draw health and energy bars
                spriteBatch.Draw(TEXhealthBar, new Rectangle(128, 128, (gameplay.playerMaxHealth * 2) + 4, 19), Color.Black);
                // Each bar is a black background 2 px larger on every side than its fill, at 2 px
                // per point. With playerMaxHealth 100 the background is 204 wide, from x 128 to
                // 332. Health 60 gives a 120 px fill from 130 to 250, and full health fills to
                // 330, leaving the 2 px border. The fill stays inside the border only while health
                // is between 0 and the maximum.
                spriteBatch.Draw(TEXhealthBar, new Rectangle(130, 130, player.health * 2, 15), Color.OrangeRed);

                // The energy bar repeats this layout 20 px lower (148 and 150), using
                // playerMaxEnergy and player.energy.
                spriteBatch.Draw(TEXhealthBar, new Rectangle(128, 148, (gameplay.playerMaxEnergy * 2) + 4, 19), Color.Black);
                spriteBatch.Draw(TEXhealthBar, new Rectangle(130, 150, player.energy * 2, 15), Color.Yellow);

                #region Trial Demo
                // The hint shows only on level 2, in trial mode, and while demoTimer is below
                // demoThreshold. Once the timer reaches the threshold, the hint is gone.
                if (gameplay.level == 2)
                {
                    if (Guide.IsTrialMode)
                    {
                        if (player.demoTimer < player.demoThreshold)
                        {
                            drawCentered("CLEAR TOWERS BEFORE ATTACKING THEM!", screenWidth, screenHeight, 0.2f, 0, Color.White, TEXTdragonForce, spriteBatch);
                        }
                    }
                }
                #endregion

                #region Message Prompts
                // The three prompts form an else-if chain, so at most one shows. The weapon
                // message beats the Y-axis message, which beats the target message. Each is
                // visible while its timer is below its speed value.
                if (player.messageTimer < player.messageSpeed)
                {
                    // A fireType other than 1 or 2 shows no text. While messageTimer runs it still
                    // blocks the two lower prompts.
                    if (player.fireType == 1)
                        drawCentered("FLAME-BREATH SELECTED", screenWidth, screenHeight, 0, 0, Color.White, TEXTdragonForce, spriteBatch);
                    if (player.fireType == 2)
                        drawCentered("FIREBALL SELECTED", screenWidth, screenHeight, 0, 0, Color.White, TEXTdragonForce, spriteBatch);

                }

                else if (player.invertMessageTimer < player.invertMessageSpeed)
                {
                    // The true and false checks together cover both values, so one axis message
                    // always shows while this branch is active.
                    if (gameplay.controllerInverted == true)
                        drawCentered("Y-AXIS INVERTED", screenWidth, screenHeight, 0, 0, Color.White, TEXTdragonForce, spriteBatch);
                    if (gameplay.controllerInverted == false)
                        drawCentered("Y-AXIS NORMAL", screenWidth, screenHeight, 0, 0, Color.White, TEXTdragonForce, spriteBatch);
                }

                else if (player.targetTimer < player.targetSpeed)
                {
                    if (gameplay.targetOn == true)
                        drawCentered("TARGET ON", screenWidth, screenHeight, 0, 0, Color.White, TEXTdragonForce, spriteBatch);
                    if (gameplay.targetOn == false)
                        drawCentered("TARGET OFF", screenWidth, screenHeight, 0, 0, Color.White, TEXTdragonForce, spriteBatch);
                }
                #endregion

                // draw timer
                if (player.timerOn == true)
                {
                    // The timer shows only when minutes and seconds are both non-negative. Seconds
                    // below 10 get a leading zero: 3 min 7 s gives "3:07" and 3 min 42 s gives
                    // "3:42". Minutes are never padded, so 0 min 5 s gives "0:05".
                    if (player.timerMinutes >= 0 && player.timerSeconds >= 0)
                    {
                        if (player.timerSeconds >= 10)
                            drawCentered((player.timerMinutes + ":" + player.timerSeconds), screenWidth, screenHeight, 0.1f, 0, Color.White, TEXTdragonForce, spriteBatch);

                        if (player.timerSeconds < 10)
                            drawCentered((player.timerMinutes + ":0" + player.timerSeconds), screenWidth, screenHeight, 0.1f, 0, Color.White, TEXTdragonForce, spriteBatch);

                    }

                }

                // fade out
                if (player.curtainColor.A > 0)
                    spriteBatch.Draw(TEXcurtain, new Rectangle(0, 0, screenWidth, screenHeight), player.curtainColor);

                // draw victory
                if (player.winCondition == 1)
                    spriteBatch.Draw(TEXvictory, new Vector2(screenWidth / 2, screenHeight / 2), null, player.winColor, 0.0f, new Vector2(350, 50), player.winScale, SpriteEffects.None, 0);

                // draw defeat
                if (player.winCondition == 2)
                    spriteBatch.Draw(TEXdefeat, new Vector2(screenWidth / 2, screenHeight / 2), null, player.winColor, 0.0f, new Vector2(350, 50), player.winScale, SpriteEffects.None, 0);

                #region Game Paused
                // game paused
                if (player.gamePaused == true)
                {
                    // fade screen out
                    spriteBatch.Draw(TEXcurtain, new Rectangle(0, 0, screenWidth, screenHeight), new Color(0, 0, 0, 150));
                    // Under NonPremultiplied, the black curtain at alpha 150 covers about 59%
                    // (150/255) and leaves about 41% of the scene visible. The fade overlay then
                    // goes on top.
                    spriteBatch.Draw(TEXfade, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);

                    // pause title
                    drawCentered("GAME PAUSED", screenWidth, screenHeight, 0.45f, 0, Color.White, TEXTdragonForce, spriteBatch);

                    // RESUME and QUIT GAME share fraction 0.0 and differ only in the integer
                    // argument, 1 and 2, as the Mission screen's options do. Both are drawn in
                    // gray, and nothing here marks a selection.
                    drawCentered("RESUME", screenWidth, screenHeight, 0.0f, 1, Color.Gray, TEXTdragonForce, spriteBatch);
                    drawCentered("QUIT GAME", screenWidth, screenHeight, 0.0f, 2, Color.Gray, TEXTdragonForce, spriteBatch);
                }

                #endregion
                // All HUD elements share one deferred batch, so later draws cover earlier ones.
                // The pause overlay covers the victory or defeat banner, which covers the curtain,
                // which covers the timer, prompts and bars.
                spriteBatch.End();

            }

            #endregion

            #region Mission

            // The mission screen draws the map, a pin at the current level's map position, the
            // fade, and then two options.
            if (gameplay.gameState == "Mission")
            {
                // Begin Bloom
                bloom.BeginDraw();

                // Clear Screen
                GraphicsDevice.Clear(Color.Black);

                // Start Drawing...
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null);

                spriteBatch.Draw(TEXmap, new Rectangle(0, 0, screenWidth, screenHeight), new Color(230, 230, 230, 255));

                // mapLevelPosition is a fraction of the screen size: (0.5, 0.25) on 1280x720 puts
                // the point at (640, 180). The origin (-50, -50) is subtracted, so the pin's
                // top-left lands 50 px right of and below that point.
                spriteBatch.Draw(TEXpin, new Vector2(screenWidth * gameplay.mapLevelPosition.X, screenHeight * gameplay.mapLevelPosition.Y), null, Color.Orange, 0.0f, new Vector2(-50, -50), 1.0f, SpriteEffects.None, 0);


                // As on the upgrade screen, the fade is drawn before the option text, leaving the
                // text above it.
                spriteBatch.Draw(TEXfade, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);

                // winCondition 2 switches the first option to the retry label, and every other
                // value shows the start label. The two checks are complementary, so exactly one
                // label appears.
                if (player.winCondition != 2)
                    drawCentered("START MISSION", screenWidth, screenHeight, 0, 1, Color.White, TEXTdragonForce, spriteBatch);

                if (player.winCondition == 2)
                    drawCentered("RETRY MISSION", screenWidth, screenHeight, 0, 1, Color.White, TEXTdragonForce, spriteBatch);

                drawCentered("MAIN MENU", screenWidth, screenHeight, 0, 2, Color.White, TEXTdragonForce, spriteBatch);

                spriteBatch.End();

            }

            #endregion

            #region WinGame

            // The credits show one line at a time, chosen by player.creditsCurrent from 0 to 13
            // and tinted with creditColor. A value outside that range shows only the video and
            // title art.
            if (gameplay.gameState == "WinGame")
            {
                // Begin Bloom
                bloom.BeginDraw();

                // Clear Screen
                GraphicsDevice.Clear(Color.Black);

                // Start Drawing...
                spriteBatch.Begin();

                // As on the front end, the video texture is skipped while a resolution change is
                // in progress.
                if (!player.resolutionChangeInProgress)
                    spriteBatch.Draw(videoPlayer.GetTexture(), new Rectangle(0, 0, screenWidth, screenHeight), new Color(155, 155, 155, 255));

                spriteBatch.Draw(TEXtitleScreen, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);

                // Every credit line uses the same fraction 0.5 and integer argument 11; only the
                // text changes with creditsCurrent.
                if (player.creditsCurrent == 0)
                    drawCentered("Congratulations!", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 1)
                    drawCentered("You Have Defeated The Evil Human Race!", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 2)
                    drawCentered("Thank You For Playing Dragon Forge!", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 3)
                    drawCentered("We Hope It Gave You Hours Of Entertainment!", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 4)
                    drawCentered("Checkout Our Other Indie Games...", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 5)
                    drawCentered("Defense Matrix", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 6)
                    drawCentered("Zombie Attack!", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 7)
                    drawCentered("Origin X", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 8)
                    drawCentered("Zombiegeddon", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 9)
                    drawCentered("Ultimate Drums", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 10)
                    drawCentered("and... Ultimate Electronic Drums.", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);


                if (player.creditsCurrent == 11)
                    drawCentered("BelviTix Relies On Your Support", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 12)
                    drawCentered("To Continually Improve Our Games.", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                if (player.creditsCurrent == 13)
                    drawCentered("We Hope To See You Again... Soon!", screenWidth, screenWidth, 0.5f, 11, player.creditColor, TEXTdragonForce, spriteBatch);

                spriteBatch.End();
            }

            #endregion

            #region Controls

            // The controls state draws the controls image and the fade in a default batch after
            // bloom.BeginDraw.
            if (gameplay.gameState == "Controls")
            {
                // Begin Bloom
                bloom.BeginDraw();
                spriteBatch.Begin();
                // The controls image is stretched to the full screen size at either resolution.
                spriteBatch.Draw(TEXcontrols, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);

                // fade out
                spriteBatch.Draw(TEXfade, new Rectangle(0, 0, screenWidth, screenHeight), Color.White);
                spriteBatch.End();
                
            }

            #endregion


            // base.Draw runs after whichever state block drew, so any drawable components
            // registered with the game draw over this frame's output.
            base.Draw(gameTime);



            
        }
    }
}
