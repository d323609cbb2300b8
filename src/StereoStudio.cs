/*
 * Runs a stereoscopic 3D model viewer as an XNA game whose screen is the state in cstate: Startup,
 * Menu, Premodels, Models, Credits, and a Controls overlay held up by Y. Each Update reads the
 * keyboard and the pad chosen at startup, fires actions when a button goes from pressed to
 * released between the previous and current snapshots, advances the active screen, then saves the
 * snapshots. Draw renders the scene once, or in stereo twice with opposite camera offsets into two
 * render targets that the Anaglyph effect merges. Guide.IsTrialMode, read every frame, selects the
 * trial or full menu and drives the purchase prompts.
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
using Microsoft.Xna.Framework.Storage;

namespace StereoStudio
{
    /// <summary>
    /// XNA calls Initialize, which in turn runs LoadContent, and then calls Update and Draw every
    /// frame; all screen, input and camera state lives in the fields below.
    /// </summary>
    public class StereoStudio : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Allowed range for cameraDistance, the eye's distance along Z in the Models view;
        /// UpdateCameraZoom clamps to it after every change.
        /// </summary>
        const float CameraMaxDistance = 3000;
        const float CameraMinDistance = 800;
        /// <summary>
        /// Defaults restored by ResetCamera whenever the shown model changes; arc and rotation are
        /// degrees fed to the rotation matrices in DrawScene.
        /// </summary>
        const float CameraDefaultArc = 0;
        const float CameraDefaultRotation = 0.0f;
        const float CameraDefaultDistance = 2000;

        /// <summary>
        /// started is set once a pad presses Start on the title screen; Menu is entered only after
        /// that same pad's Start is released.
        /// </summary>
        bool started;
        /// <summary>
        /// inited and played are one-shot flags: inited turns music on the first time Menu updates,
        /// and played keeps the start voice from repeating.
        /// </summary>
        bool inited;
        bool played;
        /// <summary>
        /// purchased makes the trial-to-full menu swap in Update happen once, after Guide stops
        /// reporting trial mode.
        /// </summary>
        bool purchased;
        /// <summary>
        /// True while the Controls overlay has replaced cstate; ShowControls and HideControls use
        /// it to act only on the first frame of a change.
        /// </summary>
        bool controlsShown;
        bool scontrols;
        /// <summary>
        /// Incremented once per Update; the stereo and music debounce checks subtract the stored
        /// toggle ticks from it.
        /// </summary>
        long clock;
        long lastStereoToggle;
        long lastMusicToggle;

        Soundbox soundbox;
        SpriteBatch batch;
        GraphicsDeviceManager graphics;

        Effect effect;
        RenderTarget2D renderLeftTarget;
        RenderTarget2D renderRightTarget;
        GraphicsDevice device;
        Matrix world;
        Matrix view;
        Matrix projection;
        /// <summary>
        /// The pad that pressed Start at startup; afterwards only this pad is read, and it is the
        /// one checked for purchase privileges.
        /// </summary>
        PlayerIndex cindex;
        /// <summary>
        /// cstate is the active screen; pstate is the screen to return to when the Controls overlay
        /// is hidden.
        /// </summary>
        State cstate;
        State pstate;
        /// <summary>
        /// Previous and current input snapshots; most actions fire when a button is down in the
        /// previous snapshot and up in the current one.
        /// </summary>
        KeyboardState pkstate;
        KeyboardState ckstate;
        GamePadState pgstate;
        GamePadState cgstate;
        Texture2D introscreen;
        Texture2D controls;

        /// <summary>
        /// Highlighted menu item: 0 to 3 in trial mode (models, purchase, credits, exit), 0 to 2 in
        /// full mode (models, credits, exit).
        /// </summary>
        int selection;
        Menu_Full menu_full;
        Menu_Trial menu_trial;
        Models models;
        Credits credits;
        /// <summary>
        /// X is the horizontal eye offset passed to DrawScene (plus for the left image, minus for
        /// the right), kept within 15..45; Y is the anaglyph Intensity, kept within 0.35..1.
        /// </summary>
        Vector2 stereoSettings;

        float cameraArc;
        float cameraRotation;
        float cameraDistance = CameraDefaultDistance;
        /// <summary>
        /// stereo selects anaglyph rendering in Draw; ismusic is the wanted music state, applied
        /// every Update unless MediaPlayer is playing.
        /// </summary>
        bool stereo = true;
        bool ismusic;
        /// <summary>
        /// Clear color, reassigned at the start of every Draw: gray for Models, black for the other
        /// screens.
        /// </summary>
        Color bcolor = Color.Gray;

        Sound music;

        public StereoStudio()
        {
            // Requests a 1920x1080 back buffer with multisampling; the two eye render targets in
            // LoadContent use the same size.
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1920;
            graphics.PreferredBackBufferHeight = 1080;
            graphics.PreferMultiSampling = true;
            Content.RootDirectory = "Content";

            // GamerServicesComponent must be in Components for Guide and Gamer.SignedInGamers to
            // work, and the trial and purchase code relies on both.
            Components.Add(new GamerServicesComponent(this));

            soundbox = new Soundbox(Content);
            menu_trial = new Menu_Trial();
            menu_full = new Menu_Full();
            // Starting eye offset of 30 and anaglyph intensity of 0.9.
            stereoSettings = new Vector2(30f, 0.9f);
            credits = new Credits();
        }

        protected override void LoadContent()
        {
            device = graphics.GraphicsDevice;
            batch = new SpriteBatch(GraphicsDevice);
            effect = Content.Load<Effect>("Anaglyph");
            // Pushes the starting intensity so the first stereo frame matches stereoSettings.Y;
            // Saturation and Brightness are set to 1 everywhere in this class.
            effect.Parameters["Intensity"].SetValue(stereoSettings.Y);
            effect.Parameters["Saturation"].SetValue(1);
            effect.Parameters["Brightness"].SetValue(1);
            introscreen = Content.Load<Texture2D>("images/startscreen");
            controls = Content.Load<Texture2D>("images/controls");
            // One full-size target per eye, each with its own depth-stencil buffer so the 3D scene
            // depth-tests correctly in both passes.
            renderLeftTarget = new RenderTarget2D(device, 1920, 1080, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            renderRightTarget = new RenderTarget2D(device, 1920, 1080, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            menu_full.Load(Content);
            menu_trial.Load(Content);
            models = new Models(Content);
            models.Next();
            music = Soundbox.CreateSound("music");
            credits.Load(Content);
        }

        protected override void Initialize()
        {
            // Previous and current snapshots start out equal, so no release edge is seen on the
            // first frame; base.Initialize is where XNA calls LoadContent.
            pkstate = Keyboard.GetState();
            ckstate = pkstate;
            pgstate = GamePad.GetState(PlayerIndex.One);
            cgstate = pgstate;
            base.Initialize();
        }

        protected override void Update(GameTime time)
        {
            // The tick counter drives the X and left-shoulder debounce windows; on wrap
            // lastStereoToggle is cleared so the X toggle is not locked out, while lastMusicToggle
            // is left as is.
            if (clock >= long.MaxValue - 1) { clock = 0; lastStereoToggle = 0; }
            else { clock++; }

            // During Startup the snapshots are not refreshed and HandleInput is skipped; the
            // Startup case polls all four pads directly instead.
            if (cstate != State.Startup)
            {
                ckstate = Keyboard.GetState();
                cgstate = GamePad.GetState(cindex);
                HandleInput();
            }

            switch (cstate)
            {
                case State.Startup:
                    
                    if (cstate == State.Startup)
                    {
                        // Pads are checked in order One to Four, so if several hold Start the
                        // lowest index becomes cindex.
                        if (GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed)
                        { cindex = PlayerIndex.One; started = true; }
                        else if (GamePad.GetState(PlayerIndex.Two).Buttons.Start == ButtonState.Pressed)
                        { cindex = PlayerIndex.Two; started = true; }
                        else if (GamePad.GetState(PlayerIndex.Three).Buttons.Start == ButtonState.Pressed)
                        { cindex = PlayerIndex.Three; started = true; }
                        else if (GamePad.GetState(PlayerIndex.Four).Buttons.Start == ButtonState.Pressed)
                        { cindex = PlayerIndex.Four; started = true; }

                        if (started)
                        {
                            // Menu is entered on the release of Start by the chosen pad, and the
                            // trial or full menu is shown according to the current license.
                            if (GamePad.GetState(cindex).Buttons.Start == ButtonState.Released)
                            {
                                if (Guide.IsTrialMode) { menu_trial.Show(true); }
                                else { menu_full.Show(true); }

                                ChangeState(State.Menu);
                            }
                        }

                        if (!played)
                        {
                            Soundbox.Play("voice_start", 0.75f, 0.0f, 0.0f);
                            played = true;
                        }
                    }
                    break;
                case State.Menu:
                    // Only the highlighted item spins: its rotation grows by 0.01 per tick while
                    // the others are reset to 0. Full-mode navigation wraps at 2, so case 3 has
                    // only a trial branch.
                    switch (selection)
                    {
                        case 0:
                            if (Guide.IsTrialMode) 
                            { menu_trial.ModelRotation += 0.01f; menu_trial.PurchaseRotation = 0.0f; menu_trial.CreditsRotation = 0.0f; menu_trial.ExitRotation = 0.0f; }
                            else { menu_full.ModelRotation += 0.01f; menu_full.CreditsRotation = 0.0f; menu_full.ExitRotation = 0.0f; }
                            break;
                        case 1:
                            if (Guide.IsTrialMode)
                            { menu_trial.ModelRotation = 0.0f; menu_trial.PurchaseRotation += 0.01f; menu_trial.CreditsRotation = 0.0f; menu_trial.ExitRotation = 0.0f; }
                            else { menu_full.ModelRotation = 0.0f; menu_full.CreditsRotation += 0.01f; menu_full.ExitRotation = 0.0f; }
                            break;
                        case 2:
                             if (Guide.IsTrialMode)
                            { menu_trial.ModelRotation = 0.0f; menu_trial.PurchaseRotation = 0.0f; menu_trial.CreditsRotation += 0.01f; menu_trial.ExitRotation = 0.0f; }
                            else { menu_full.ModelRotation = 0.0f; menu_full.CreditsRotation = 0.0f; menu_full.ExitRotation += 0.01f; }
                            break;
                        case 3:
                            if (Guide.IsTrialMode)
                            { menu_trial.ModelRotation = 0.0f; menu_trial.PurchaseRotation = 0.0f; menu_trial.CreditsRotation = 0.0f; menu_trial.ExitRotation += 0.01f; }
                            break;
                    }
                    // Music is switched on once, on the first tick Menu is reached; after that
                    // only the left shoulder and the MediaPlayer check change ismusic.
                    if (!inited)
                    {
                        ismusic = true;
                        inited = true;
                    }
                    break;
                case State.Models:
                    // The viewer gets both the pad and the keyboard snapshot, then the camera
                    // distance is updated from the left stick.
                    models.Update(cgstate);
                    models.Update(ckstate);
                    UpdateCameraZoom();
                    break;
                case State.Credits:
                    // Credits animate by a fixed step per tick: the circle value grows while both
                    // text positions shrink.
                    credits.circlePosition += 0.01f;
                    credits.TextBPosition -= 0.01f;
                    credits.TextReactionPosition -= 0.01f;
                    break;
            }

            // Snapshots are saved only after every handler has compared them, so the next tick
            // sees this tick's input as the previous one.
            if (cstate != State.Startup)
            {
                pkstate = ckstate;
                pgstate = cgstate;
            }

            // When Guide stops reporting trial mode while the menu is up, the trial menu is hidden
            // and the full one shown, once.
            if (cstate == State.Menu && purchased == false && Guide.IsTrialMode == false)
            {
                menu_trial.Show(false);
                menu_full.Show(true);
                purchased = true;
            }

            // While MediaPlayer is playing, the game music is paused and ismusic cleared, so it
            // stays off after MediaPlayer stops; otherwise the loop is played or paused from
            // ismusic every tick.
            if (MediaPlayer.State == MediaState.Playing) 
            {
                ismusic = false;
                music.Pause();
            }
            else
            {
                if (ismusic == true)
                {music.Play(true, 1.0f, 0.0f, 0.0f);}
                else
                {music.Pause();}
            }

            base.Update(time);
        }

        protected override void Draw(GameTime time)
        {
            switch (cstate)
            {
                case State.Models:
                    bcolor = Color.Gray;
                    break;
                default:
                    bcolor = Color.Black;
                    break;
            }

            // Startup, Controls and Premodels are flat full-screen images; Premodels reuses the
            // controls image until A or Enter opens the viewer.
            if (cstate == State.Startup)
            {
                batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                batch.Draw(introscreen, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
                batch.End();
            }
            else if (cstate == State.Controls)
            {
                batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                batch.Draw(controls, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
                batch.End();
            }
            else if (cstate == State.Premodels)
            {
                batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                batch.Draw(controls, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
                batch.End();
            }
            else if (stereo == true)
            {
                GraphicsDevice.SetRenderTarget(renderLeftTarget);
                GraphicsDevice.Clear(bcolor);
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                // Each eye pass resets blend, depth and sampler state, because SpriteBatch changes
                // these device states when it draws.
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                DrawScene(time, stereoSettings.X);

                GraphicsDevice.SetRenderTarget(null);
                GraphicsDevice.Clear(bcolor);

                GraphicsDevice.SetRenderTarget(renderRightTarget);
                GraphicsDevice.Clear(bcolor);
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                DrawScene(time, -stereoSettings.X);
                
                GraphicsDevice.SetRenderTarget(null);
                GraphicsDevice.Clear(bcolor);
                // Slot 1 feeds the left image to the shader, while SpriteBatch binds
                // renderRightTarget to slot 0 when it draws it.
                GraphicsDevice.Textures[1] = renderLeftTarget;

                
                // Immediate mode makes SpriteBatch issue each Draw at once, so the pixel shader
                // set by Apply after Begin is the one used for that draw.
                batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                effect.CurrentTechnique = effect.Techniques["Technique1"];
                for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
                {
                    effect.CurrentTechnique.Passes[i].Apply();
                    batch.Draw(renderRightTarget, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
                }
                batch.End();
            }
            else
            {
                // Without stereo the scene goes straight to the back buffer with no eye offset.
                GraphicsDevice.Clear(bcolor);
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                DrawScene(time, 0.0f);
            }

            base.Draw(time);
        }

        /// <summary>
        /// dx shifts the eye sideways and the look-at target by a smaller share of dx, so the two
        /// eye views converge. With dx 30 in Menu the eye is at (-970, 0, 1500) aimed at (7.5, 0,
        /// 0); with -30 it is at (-1030, 0, 1500) aimed at (-7.5, 0, 0).
        /// </summary>
        void DrawScene(GameTime time, float dx)
        {
            switch (cstate)
            {
                case State.Menu:
                    world = Matrix.Identity;
                    view = Matrix.CreateLookAt(new Vector3(dx - 1000, 0, 1500), new Vector3(dx / 4.0f, 0, 0), Vector3.Up);
                    projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 10.0f, 10000.0f);
                    if (Guide.IsTrialMode)
                    {

                        menu_trial.Draw(world, view, projection);
                    }
                    else
                    {

                        menu_full.Draw(world, view, projection);
                    }
                    break;
                case State.Models:
                    world = Matrix.Identity;
                    // The eye sits at (dx, 0, cameraDistance) aimed at (dx/3, 0, 0), and the view
                    // is then rotated by cameraArc about X and cameraRotation about Y, both in
                    // degrees. With dx 30 and distance 2000 the eye is at (30, 0, 2000) aimed at
                    // (10, 0, 0).
                    view = Matrix.CreateLookAt(new Vector3(dx, 0, cameraDistance), new Vector3(dx / 3.0f, 0, 0), Vector3.Up) * Matrix.CreateRotationX(MathHelper.ToRadians(cameraArc)) * Matrix.CreateRotationY(MathHelper.ToRadians(cameraRotation));
                    // 45 degree field of view, near plane 10 and far plane 10000, which covers the
                    // 3000 maximum camera distance.
                    projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 10.0f, 10000.0f);
                    models.Draw(world, view, projection);
                    break;
                case State.Credits:
                    world = Matrix.Identity;
                    view = Matrix.CreateLookAt(new Vector3(dx - 1000, 0, 1500), new Vector3(dx / 4.0f, 0, 0), Vector3.Up);
                    projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 10.0f, 10000.0f);
                    credits.Draw(world, view, projection);
                    break;
            }
        }

        /// <summary>
        /// Stick X and Y move the camera only while Y is non-zero; full up (Y 1, X 0) takes 50 off
        /// the distance per tick, so from 2000 the 800 minimum is reached in 24 ticks. The result
        /// is clamped to 800..3000.
        /// </summary>
        void UpdateCameraZoom()
        {
            if (cstate == State.Models)
            {
                if (Math.Abs(cgstate.ThumbSticks.Left.Y) > 0)
                {   
                    cameraDistance += cgstate.ThumbSticks.Left.X * 50.0f;
                    cameraDistance -= cgstate.ThumbSticks.Left.Y * 50.0f;
                }
                cameraDistance = MathHelper.Clamp(cameraDistance, CameraMinDistance, CameraMaxDistance);
            }
            else
            {
                ResetCamera();
            }
        }

        /// <summary>
        /// Called whenever the shown model changes, so every model starts at the default distance
        /// and angles.
        /// </summary>
        void ResetCamera()
        {
            cameraArc = CameraDefaultArc;
            cameraDistance = CameraDefaultDistance;
            cameraRotation = CameraDefaultRotation;
        }

        /// <summary>
        /// Setting pstate as well means a later HideControls returns to this new screen rather than
        /// an earlier one.
        /// </summary>
        void ChangeState(State state)
        {
            cstate = state;
            pstate = state;
        }

        void HandleInput()
        {
            // Menu up fires on the Up key release, a D-pad Up release, or the left stick rising
            // past 0.75 between snapshots. In trial mode 0 wraps to 3, in full mode to 2.
            if (IsKeyPushed(Keys.Up) || (pgstate.DPad.Up == ButtonState.Pressed && cgstate.DPad.Up == ButtonState.Released) || (pgstate.ThumbSticks.Left.Y < 0.75f && cgstate.ThumbSticks.Left.Y > 0.75f))
            {
                if (cstate == State.Menu)
                {
                    if (Guide.IsTrialMode)
                    {
                        if (selection == 0) { selection = 3; }
                        else { selection--; }
                    }
                    else
                    {
                        if (selection == 0) { selection = 2; }
                        else { selection--; }
                    }

                    Soundbox.Play("click", 0.75f, 0.0f, 0.0f);
                }
            }

            // Mirror of the up case: the stick must fall below -0.75, and the last item wraps to
            // 0.
            if (IsKeyPushed(Keys.Down) || (pgstate.DPad.Down == ButtonState.Pressed && cgstate.DPad.Down == ButtonState.Released) || (pgstate.ThumbSticks.Left.Y > -0.75f && cgstate.ThumbSticks.Left.Y < -0.75f))
            {
                if (cstate == State.Menu)
                {
                    if (Guide.IsTrialMode)
                    {
                        if (selection == 3) { selection = 0; }
                        else { selection++; }
                    }
                    else
                    {
                        if (selection == 2) { selection = 0; }
                        else { selection++; }
                    }

                    Soundbox.Play("click", 0.75f, 0.0f, 0.0f);
                }
            }

            // Accept fires on an Enter or A release. From Menu the models item leads to the
            // Premodels controls screen first, and a second accept opens the viewer.
            if (IsKeyPushed(Keys.Enter) || (pgstate.Buttons.A == ButtonState.Pressed && cgstate.Buttons.A == ButtonState.Released))
            {
                if (Guide.IsTrialMode)
                {
                    switch (cstate)
                    {
                        case State.Menu:
                            switch (selection)
                            {
                                case 0:
                                    menu_trial.Show(false);
                                    ChangeState(State.Premodels);
                                    break;
                                case 1:
                                    Purchase();
                                    break;
                                case 2:
                                    menu_trial.Show(false);
                                    credits.Show(true);
                                    ChangeState(State.Credits);
                                    break;
                                case 3:
                                    Exit();
                                    break;
                            }
                            break;
                        case State.Premodels:
                            models.Show(true);
                            ChangeState(State.Models);
                            break;
                        case State.Models:
                            ResetCamera();
                            // A false result from Next brings up the purchase prompt; the camera
                            // is reset before the call in every case.
                            if (models.Next() == false) { AskForPurchase(); }
                            Soundbox.Play("click", 0.75f, 0.0f, 0.0f);
                            break;
                        case State.Credits:
                            break;
                    }
                }
                else
                {
                    switch (cstate)
                    {
                        case State.Menu:
                            switch (selection)
                            {
                                case 0:
                                    menu_full.Show(false);
                                    ChangeState(State.Premodels);
                                    break;
                                case 1:
                                    menu_full.Show(false);
                                    credits.Show(true);
                                    ChangeState(State.Credits);
                                    break;
                                case 2:
                                    this.Exit();
                                    break;
                            }
                            break;
                        case State.Premodels:
                            models.Show(true);
                            ChangeState(State.Models);
                            break;
                        case State.Models:
                            ResetCamera();
                            if (models.Next() == false) { AskForPurchase(); }
                            Soundbox.Play("click", 0.75f, 0.0f, 0.0f);
                            break;
                        case State.Credits:
                            break;
                    }
                }
            }

            // A B or Back-key release steps to the previous model, with the same purchase prompt
            // on false, or leaves Credits for the menu that matches the license.
            if (IsKeyPushed(Keys.Back) || (pgstate.Buttons.B == ButtonState.Pressed && cgstate.Buttons.B == ButtonState.Released))
            {
                if (Guide.IsTrialMode)
                {
                    switch (cstate)
                    {
                        case State.Models:
                            ResetCamera();
                            if (models.Previous() == false) { AskForPurchase(); }
                            Soundbox.Play("click", 0.75f, 0.0f, 0.0f);
                            break;
                        case State.Credits:
                            credits.Show(false);
                            menu_trial.Show(true);
                            ChangeState(State.Menu);
                            break;
                    }
                }
                else
                {
                    switch (cstate)
                    {
                        case State.Models:
                            ResetCamera();
                            if (models.Previous() == false) { AskForPurchase(); }
                            Soundbox.Play("click", 0.75f, 0.0f, 0.0f);
                            break;
                        case State.Credits:
                            credits.Show(false);
                            menu_full.Show(true);
                            ChangeState(State.Menu);
                            break;
                    }
                }
            }

            // The controls overlay shows only while Y is held. ShowControls and HideControls check
            // controlsShown, so holding Y does not overwrite pstate with State.Controls.
            if (ckstate.IsKeyDown(Keys.Y) || cgstate.Buttons.Y == ButtonState.Pressed)
            {
                ShowControls();
            }
            if (ckstate.IsKeyUp(Keys.Y) && cgstate.Buttons.Y == ButtonState.Released)
            { 
                HideControls();
            }
            // The clock - lastStereoToggle > 120 condition is grouped only with the gamepad test, by
            // && binding tighter than ||. So the 120-tick wait applies to the X button, and the X
            // key toggles on every release.
            if (IsKeyPushed(Keys.X) || (pgstate.Buttons.X == ButtonState.Pressed && cgstate.Buttons.X == ButtonState.Released) && clock - lastStereoToggle > 120)
            {
                // Stereo can be toggled only on the 3D screens, and a voice clip announces the new
                // state.
                if (cstate == State.Menu || cstate == State.Credits || cstate == State.Models)
                {
                    stereo = !stereo;
                    if (stereo == true)
                    {
                        Soundbox.Play("voice_on", 0.75f, 0.0f, 0.0f);
                    }
                    else
                    {
                        Soundbox.Play("voice_off", 0.75f, 0.0f, 0.0f);
                    }
                    lastStereoToggle = clock; 
                }
            }
            // Music toggles on a left shoulder release, at most once per 30 ticks.
            if (pgstate.Buttons.LeftShoulder == ButtonState.Pressed && cgstate.Buttons.LeftShoulder == ButtonState.Released && clock - lastMusicToggle > 30)
            { ismusic = !ismusic; lastMusicToggle = clock; }
            // In the viewer the D-pad is read as held, not as an edge, so holding Right raises the
            // eye offset by 0.2 per tick: from 30 it reaches the 45 cap after 75 ticks. Up and
            // Down move intensity by 0.01 per tick within 0.35..1 and send it to the effect at
            // once.
            if (cstate == State.Models)
            {
                if (cgstate.DPad.Left == ButtonState.Pressed) { stereoSettings.X -= 0.2f; stereoSettings.X = MathHelper.Clamp(stereoSettings.X, 15.0f, 45.0f); }
                if (cgstate.DPad.Right == ButtonState.Pressed) { stereoSettings.X += 0.2f; stereoSettings.X = MathHelper.Clamp(stereoSettings.X, 15.0f, 45.0f); }

                if (cgstate.DPad.Up == ButtonState.Pressed) 
                { 
                    stereoSettings.Y += 0.01f; stereoSettings.Y = MathHelper.Clamp(stereoSettings.Y, 0.35f, 1.0f);
                    effect.Parameters["Intensity"].SetValue(stereoSettings.Y);
                    effect.Parameters["Saturation"].SetValue(1);
                    effect.Parameters["Brightness"].SetValue(1);
                }
                if (cgstate.DPad.Down == ButtonState.Pressed) 
                { 
                    stereoSettings.Y -= 0.01f; stereoSettings.Y = MathHelper.Clamp(stereoSettings.Y, 0.35f, 1.0f);
                    effect.Parameters["Intensity"].SetValue(stereoSettings.Y);
                    effect.Parameters["Saturation"].SetValue(1);
                    effect.Parameters["Brightness"].SetValue(1);
                }
            }

            // M, Start or Back return from Models or Credits to the menu; on other screens they do
            // nothing.
            if (IsKeyPushed(Keys.M) || (pgstate.Buttons.Start == ButtonState.Pressed && cgstate.Buttons.Start == ButtonState.Released) || (pgstate.Buttons.Back == ButtonState.Pressed && cgstate.Buttons.Back == ButtonState.Released))
            {
                if (Guide.IsTrialMode)
                {
                    switch (cstate)
                    {
                        case State.Models:
                            models.Show(false);
                            menu_trial.Show(true);
                            ChangeState(State.Menu);
                            break;
                        case State.Credits:
                            credits.Show(false);
                            menu_trial.Show(true);
                            ChangeState(State.Menu);
                            break;
                    }
                }
                else

                switch (cstate)
                {
                    // This switch is the body of the unbraced else, so it runs only outside trial
                    // mode.
                    case State.Models:
                        models.Show(false);
                        menu_full.Show(true);
                        ChangeState(State.Menu);
                        break;
                    case State.Credits:
                        credits.Show(false);
                        menu_full.Show(true);
                        ChangeState(State.Menu);
                        break;
                }
            }
        }

        /// <summary>
        /// True on the frame a key is released: down in the previous snapshot and up in the current
        /// one.
        /// </summary>
        bool IsKeyPushed(Keys key)
        {
            return pkstate.IsKeyDown(key) && ckstate.IsKeyUp(key);
        }

        /// <summary>
        /// Ignored during Startup and while the overlay is already shown, so pstate keeps the
        /// screen that lies under the overlay.
        /// </summary>
        void ShowControls()
        {
            if (cstate != State.Startup)
            {
                if (controlsShown == false)
                {
                    pstate = cstate;
                    cstate = State.Controls;
                    controlsShown = true;
                }
            }
        }

        /// <summary>
        /// Restores the screen saved in pstate; ignored during Startup or when the overlay is not
        /// shown.
        /// </summary>
        void HideControls()
        {
            if (cstate != State.Startup)
            {
                if (controlsShown == true)
                {
                    cstate = pstate;
                    controlsShown = false;
                }
            }
        }

        /// <summary>
        /// Acts only in trial mode. With a purchase-privileged profile on cindex it opens the
        /// Marketplace; otherwise it offers a Sign-In option that calls ShowSignIn. Exceptions are
        /// swallowed, except those from the Marketplace call, which are shown as a warning.
        /// </summary>
        public void Purchase()
        {
            try
            {
                if (Guide.IsTrialMode == true) 
                {
                    try
                    {
                        if (HasPrivileges(cindex))
                        {
                            try 
                            { 
                                // Guide calls made while the Guide is visible throw, so this spins
                                // until the Guide has closed.
                                do { } while (Guide.IsVisible);
                                Guide.ShowMarketplace(cindex); 
                            }
                            catch (Exception e) 
                            { Messaging.Show(MessageBoxIcon.Warning, e.Message); }
                        }
                        else
                        {
                            try
                            {
                                do { } while (Guide.IsVisible);
                                MessageBoxIcon icon = MessageBoxIcon.None;
                                string s = "Your controller does not have a profile signed-in or the signed-in profile is not allowed to purchase online content. Try to sign-in a valid live profile.";
                                List<MessagingOption> options = new List<MessagingOption>();
                                options.Add(new MessagingOption("Sign-In", new Callback(ShowSignIn)));
                                options.Add(new MessagingOption("Cancel", null));
                                Messaging.Show(icon, s, options, null);
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }
        /// <summary>
        /// True only if a signed-in gamer on this pad index may purchase content; any exception
        /// during the check counts as false.
        /// </summary>
        bool HasPrivileges(PlayerIndex index)
        {
            try
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == index && gamer.Privileges.AllowPurchaseContent)
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Opens the sign-in pane for one player once the Guide has closed, and shows any failure
        /// as a warning.
        /// </summary>
        public void ShowSignIn()
        {
            try 
            { 
                do { } while (Guide.IsVisible);
                Guide.ShowSignIn(1, false);                
            }
            catch (Exception e)
            { Messaging.Show(MessageBoxIcon.Warning, e.Message); }
        }

        /// <summary>
        /// Offers Purchase, which calls Purchase, or Continue; the viewer reaches this when Next or
        /// Previous returns false.
        /// </summary>
        public void AskForPurchase()
        {
            try
            {
                MessageBoxIcon icon = MessageBoxIcon.None;
                string s = "The demo version only features 3 models. Please purchase the product if you want to examine the full collection (36 models).";
                List<MessagingOption> options = new List<MessagingOption>();
                options.Add(new MessagingOption("Purchase", new Callback(Purchase)));
                options.Add(new MessagingOption("Continue", null));
                Messaging.Show(icon, s, options, null);
            }
            catch { }
        }
    }
}
