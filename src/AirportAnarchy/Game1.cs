/*
 * Each frame runs in fixed steps. Update reads trial mode and the flash phase, then hands the
 * frame to the player during play, to Storage during DiskIO, or to the menu otherwise. State and
 * NextState are static; DiskIO waits for Storage and then switches to NextState. Draw renders into
 * an offscreen target, then composites it with the saved brightness, position and size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using CyviLix;

namespace AirportAnarchy
{
    /// <summary>
    /// The game: loads everything, hands each frame to the menu or the player by State, runs the
    /// storage between screens, and draws the 1280x720 frame scaled, moved and lit as the settings
    /// say.
    /// </summary>
    class Game1 : Game
    {
        /// <summary>
        /// Every update is one step of a 60th of a second; speeding up runs more of them a second.
        /// </summary>
        const float STEP = 1.0f / 60.0f;

        public static GameState State;
        public static GameState NextState;
        public static SaveGameData saveGameData;
        public static SaveGameData oldSaveGameData;
        public static bool IsTrial;
        /// <summary>
        /// On for the first quarter second of every half second: at 1/60 per update that is about
        /// 15 updates on, then 15 off.
        /// </summary>
        public static bool FlashIsOn;

        SpriteBatch spriteBatch;
        RenderTarget2D frame;
        float flashTimer;

        public Menu menu;
        public Player player;

        public Game1()
        {
            CyviLixG.graphics = new GraphicsDeviceManager(this);
            CyviLixG.graphics.PreferredBackBufferWidth = CyviLixG.XRes;
            CyviLixG.graphics.PreferredBackBufferHeight = CyviLixG.YRes;
            Content.RootDirectory = "Content";
            // Update resets this every frame from the speed-up flag, so this is only the starting
            // rate.
            TargetElapsedTime = TimeSpan.FromSeconds(STEP);
            State = GameState.PreTitle;
            // PreTitle matches no case in Update, so the first frames go to the menu.
            NextState = GameState.PreTitle;
        }

        public static void SetSaveConfigStuff()
        {
            MusicController.SetVolume(saveGameData.MusicVolume);
            SoundFX.SetVolume(saveGameData.SoundVolume);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            frame = new RenderTarget2D(GraphicsDevice, CyviLixG.XRes, CyviLixG.YRes);

            RNG.Init();
            UniqueID.Initialise();
            ExceptionHandler.Init();
            TipController.Init();

            // The save data and its empty score dictionary exist before the defaults XML is read
            // and before SetSaveConfigStuff reads the volumes.
            saveGameData = new SaveGameData();
            saveGameData.ScoreList = new SerializableDictionary<int, List<HighScore>>();
            XMLParser.LoadXML(Content, "XML/defaults.xml");

            Sprites.Load(Content);
            SoundFX.Init(Content);
            MusicController.Init(Content);
            Floater.Init(Content);
            DynamicScreen.Init(Content);
            HighScoreController.Init(Content);

            menu = new Menu();
            menu.Init(Content);
            player = new Player();
            player.Load(Content, "reticule", "XML/controls.xml", "selected");

            SetSaveConfigStuff();
        }

        protected override void Update(GameTime gameTime)
        {
            // Game components update here first, so the virtual pad that Program adds has set its
            // buttons before player.BeginUpdate runs.
            base.Update(gameTime);

            IsTrial = Guide.IsTrialMode;
            flashTimer = (flashTimer + STEP) % 0.5f;
            FlashIsOn = flashTimer < 0.25f;

            player.BeginUpdate();
            switch (State)
            {
                // These three states must match the ones Draw sends to player.Draw.
                case GameState.Playing:
                case GameState.Paused:
                case GameState.GameOver:
                    player.Update(STEP);
                    break;
                case GameState.DiskIO:
                    Storage.Update();
                    // State is checked again so that a state changed during Storage.Update is not
                    // overwritten by NextState.
                    if (Storage.IsFinished() && State == GameState.DiskIO)
                    {
                        State = NextState;
                    }
                    break;
                case GameState.Quit:
                    Exit();
                    break;
                default:
                    menu.Update(STEP, player);
                    break;
            }
            player.EndUpdate();

            MusicController.Update();

            // Each update still advances STEP, so a shorter target time runs the game faster: a
            // SPEEDUP_FACTOR of 120 would double its speed.
            TargetElapsedTime = TimeSpan.FromSeconds(1.0 / (player.IsSpedUp ? CyviLixG.SPEEDUP_FACTOR : 60.0));
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.SetRenderTarget(frame);
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
            if (State == GameState.Playing || State == GameState.Paused || State == GameState.GameOver)
            {
                player.Draw(spriteBatch);
            }
            else
            {
                menu.Draw(spriteBatch);
            }
            spriteBatch.End();

            // The frame, scaled about its centre to ScreenPosition; brightness above 1 adds a
            // second, fainter copy of it.
            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.Clear(Color.Black);
            // The origin at the frame's centre makes ScreenPosition the point where that centre
            // lands, and ScreenSize scales about it.
            Vector2 centre = new Vector2(CyviLixG.XRes / 2, CyviLixG.YRes / 2);
            // Brightness 0.6 gives one copy tinted 0.6. Brightness 1.5 gives one full copy plus an
            // additive one at 0.5, which on black sums to 1.5 times the colour, clipped at white.
            float brightness = saveGameData.Brightness;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
            spriteBatch.Draw(frame, saveGameData.ScreenPosition, null, Color.White * Math.Min(brightness, 1.0f), 0.0f, centre, saveGameData.ScreenSize, SpriteEffects.None, 0.0f);
            if (brightness > 1.0f)
            {
                spriteBatch.Draw(frame, saveGameData.ScreenPosition, null, Color.White * (brightness - 1.0f), 0.0f, centre, saveGameData.ScreenSize, SpriteEffects.None, 0.0f);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
