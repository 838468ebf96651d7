/*
 * Runs the front-end screens: Update reads input and Draw renders, and both branch on the shared
 * Game1.State, so each menu state has a matching input branch and drawing branch. Init must be
 * called before either, because it loads the fonts, a shared explosion effect and the three
 * airports that both methods index. Update moves the cursor fields (selected, selected_diff,
 * selected_airport, highScoreLevel, highScoreMode) and switches Game1.State, and Draw reads the
 * same fields to place the selection marker and explanation text. Picking an airport hands it to
 * the Player with the chosen mode and difficulty and enters Playing, while Settings edits
 * Game1.saveGameData in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CyviLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;


namespace AirportAnarchy
{
    class Menu
    {
        private readonly string strSelectDiff = "Select Difficulty:";
        private readonly string strSelectLevel = "Select Level:";
        /// <summary>
        /// The run of spaces leaves a gap for the X button sprite, which Draw places one strPress
        /// width to the right of the prompt's left edge; strPressToUnlock uses the same gap.
        /// </summary>
        private readonly string strPressToBuy = "Press    to Buy";
        private readonly string strPressToUnlock = "Press    to Unlock";
        private readonly string strPress = "Press  ";
        private readonly string strLocked = "** LOCKED **";

        /// <summary>
        /// Update wraps selected with this count and Draw indexes menuItems, menuItemExplanations
        /// and menuItemExplanations2 with selected, so all three arrays need at least this many
        /// entries.
        /// </summary>
        private const int NUM_MENU_OPTIONS = 6;
        /// <summary>
        /// The member order matches menuItems, because Update compares the integer selected against
        /// these values cast to int.
        /// </summary>
        private enum MenuChoice
        {
            Arcade, Endless, HighScores, Settings, Credits, Quit
        };

        /// <summary>
        /// These lines are handed to DynamicScreen when Credits is chosen, and the empty entries
        /// stay in the array as lines of their own.
        /// </summary>
        private static string[] CREDITS = 
        {
           "Some of the assets in this game use the Creative Commons Attribution 3.0 License",
           "",
           "Thanks to the following people for providing these free assets",
           "",
           "",
           "Music by Kevin Macleod (incompetech.com)",
           "(\"Disco con Tutti\", \"Motivator\", \"Super Friendly\", \"Wallpaper\", \"Chipper Doodle v2\")",
           " ",
           "\"Small World\" art by Daniel Cook (Lostgarden.com)",
        };



        /// <summary>
        /// Draw centres these in a column, spacer pixels apart, around the middle of the screen.
        /// </summary>
        private static string[] menuItems =
        {
            "Arcade",
            "Endless",
            "High Scores",
            "Settings",
            "Credits",
            "Quit",
        };

        /// <summary>
        /// This is the first explanation line, shown under the main menu for the entry at index
        /// selected.
        /// </summary>
        private static string[] menuItemExplanations =
        {
            "Try and get a high score in 10 minutes of play",
            "See how long you can survive with planes",
            "View high scores and times",
            "Change settings",
            "View Credits",
            "Leaving already!?",
        };
        /// <summary>
        /// This is the second explanation line, drawn 28 pixels below the first; only Endless has
        /// text in it.
        /// </summary>
        private static string[] menuItemExplanations2 =
        {
            "",
            "arriving progressively quicker",
            "",
            "",
            "",
            "",
        };

        private const string GAMENAME = "Airport Anarchy";
        private const string GAMESUBNAME = "The Lost Runways";

        /// <summary>
        /// selected indexes the main menu, selected_diff indexes diffItems (0 Easy, 1 Normal), and
        /// selected_airport indexes theAirports.
        /// </summary>
        private int selected;
        private int selected_diff;
        private int selected_airport;

        /// <summary>
        /// When true, VolInc and VolDec change the music volume, and otherwise they change the
        /// sound-effect volume. Draw moves the pointer between the two bars to match. Init sets it
        /// to true.
        /// </summary>
        private bool SetMusicVol;



        private CyviLix.PrettyFont menuSubFont;
        private CyviLix.PrettyFont menuFont;
        private CyviLix.PrettyFont menuBigFont;
        private CyviLix.PrettyFont menuBiggerFont;


        /// <summary>
        /// This step is used for volume and brightness. Each change is 0.01, so taking a volume
        /// from 0 to 1 takes 100 steps.
        /// </summary>
        private const float VOLUNIT = 0.01f;

        /// <summary>
        /// Init fills this list with three airports. The list position is the level index used for
        /// selection, the high-score pointer and MusicController.PlayLevel.
        /// </summary>
        private List<Airport> theAirports;

        private static string[] diffItems =
        {
            "Easy",
            "Normal",
        };
        private static string[] diffItemExplanation =
        {
            "A less hectic game but high scores are not saved",
            "Try and get on the high score table"
        };
        /// <summary>
        /// Update wraps selected_diff with this count, so it must match the length of diffItems and
        /// diffItemExplanation.
        /// </summary>
        private int NUM_DIFFS = 2;

        /// <summary>
        /// These are the gamemode values. They also form the tens digit of the high-score pointer
        /// set when an airport is chosen.
        /// </summary>
        public const int ARCADE = 0;
        public const int ENDLESS = 1;

        private int gamemode;

        /// <summary>
        /// highScoreLevel indexes theAirports for the high-score background. highScoreMode is kept
        /// at 0 or 1 by the 1 - mode toggle.
        /// </summary>
        private int highScoreLevel;
        private int highScoreMode;

        /// <summary>
        /// These are the X positions of the selection marker on the title and difficulty screens
        /// and on the airport screen.
        /// </summary>
        private const float BALL_X_POS = 460.0f;
        private const float BALL_X_POS_AIRPORT = 380.0f;


        /// <summary>
        /// This is the vertical distance in pixels between menu rows. The marker and row positions
        /// are both derived from it.
        /// </summary>
        private const int spacer = 50;

        /// <summary>
        /// Resets the cursors and music-volume target, loads the four fonts, builds one explosion
        /// effect and loads the three airports. Each font gets its texture and a character-set
        /// string, and the sets differ; for example, only menuFont's includes '/' and ','.
        /// </summary>
        public void Init(ContentManager cm)
        {
            selected = 0;
            selected_diff = 0;

            SetMusicVol = true;



            menuSubFont = new CyviLix.PrettyFont();
            menuSubFont.Init(cm.Load<Texture2D>("fonts/menusubfont"), 
                "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-=.!?0123456789[]{}()\"_");

            menuFont = new CyviLix.PrettyFont();
            menuFont.Init(cm.Load<Texture2D>("fonts/menufont"), 
                "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-=.!?0123456789[]{}()\"_:*+'/,");


            menuBigFont = new CyviLix.PrettyFont();
            menuBigFont.Init(cm.Load<Texture2D>("fonts/menubigfont"), 
                "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-=.!?0123456789[]{}()\"_:*+'");

            menuBiggerFont = new CyviLix.PrettyFont();
            menuBiggerFont.Init(cm.Load<Texture2D>("fonts/playerbig"),
                "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789*");


            // One pool of explosions, shared by every airport's airplane controller.
            ExplosionController explosions = new ExplosionController();
            // Builds 25 frames from a 5x5 grid of 64-pixel cells, read row by row, each with 0.03f
            // as its third value. For example, i=1 and j=2 give index 7 at (128, 64).
            var explosionFrames = new Vector3[25];
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 5; j++)
                    explosionFrames[i * 5 + j] = new Vector3(j * 64, i * 64, 0.03f);
            explosions.InitialiseEffect(cm, "explosion", explosionFrames);




            // Each airport loads its own layout XML but shares the airplane template file and the
            // explosions created above.
            theAirports = new List<Airport>();
            theAirports.Add(new Airport());
            theAirports.Add(new Airport());
            theAirports.Add(new Airport());

            theAirports[0].Load(cm, "XML/airport4.xml", "XML/airplane_templates.xml", explosions);
            theAirports[1].Load(cm, "XML/airport5.xml", "XML/airplane_templates.xml", explosions);
            theAirports[2].Load(cm, "XML/airport6.xml", "XML/airplane_templates.xml", explosions);
        }
        /// <summary>
        /// theMap must be a valid index into theAirports, because the ShowHighScores branch of Draw
        /// indexes the list with it.
        /// </summary>
        public void SetHighScoreTable(int theMap, int theMode)
        {
            highScoreMode = theMode;
            highScoreLevel = theMap;
        }
        /// <summary>
        /// Only the branch for the current Game1.State runs, so a state set here is acted on at the
        /// next call.
        /// </summary>
        public void Update(float elapsedTime, Player thePlayer)
        {
            if (Game1.State == GameState.PreTitle)
            {
                // Polls the raw GamePad state of every PlayerIndex rather than asking thePlayer,
                // because a pad pressing Start is what sets thePlayer.Index. The loop does not
                // stop at a match, so if several pads press Start in the same call, the last one
                // enumerated keeps the index.
                foreach (PlayerIndex playerIndex in (PlayerIndex[])Enum.GetValues(typeof(PlayerIndex)))
                {

                    GamePadState state = GamePad.GetState(playerIndex);



                    GamePadButtons buttons = state.Buttons;

                    if (buttons.Start == ButtonState.Pressed)
                    {
                        //press pause button
                        thePlayer.Index = playerIndex;
                        thePlayer.IsConnected();
                        // Storage is initialised for the chosen pad and loading starts. The state
                        // becomes DiskIO, with NextState naming Title as the state meant to
                        // follow.
                        Storage.Init(playerIndex);
                        Storage.StartLoading();

                        Game1.State = GameState.DiskIO;
                        Game1.NextState = GameState.Title;
                    }
                    else
                    {
                        // Back quits only when the same pad is not pressing Start. A later pad's
                        // Start in the same loop can still overwrite the state with DiskIO.
                        if (GamePad.GetState(playerIndex).Buttons.Back == ButtonState.Pressed)
                        {
                            Game1.State = GameState.Quit;
                        }
                    }
                }
            }
            else if (Game1.State == GameState.Title)
            {
                if (thePlayer.IsPressed(Const.Action.MenuDown))
                {
                    SoundFX.Play("menudown");
                    // Wraps at both ends. Down from 5 gives (5+1)%6 = 0, and Up from 0 gives
                    // NUM_MENU_OPTIONS - 1 = 5.
                    selected = (selected + 1) % NUM_MENU_OPTIONS;
                }
                else if (thePlayer.IsPressed(Const.Action.MenuUp))
                {
                    SoundFX.Play("menuup");
                    selected = ((selected == 0) ? NUM_MENU_OPTIONS - 1 : selected - 1);
                }
                // A is checked separately from the Up/Down chain. If navigation and A arrive in
                // the same call, the newly selected entry is the one activated.
                if (thePlayer.IsPressed(Const.Action.A))
                {
                    SoundFX.Play("beep");
                    if (selected == (int)MenuChoice.Quit)
                    {
                        Game1.State = GameState.Quit;
                    }
                    else if (selected == (int)MenuChoice.Arcade)
                    {
                        gamemode = ARCADE;
                        // Difficulty is preset to 1 (Normal) every time a mode is picked, whatever
                        // was chosen before.
                        selected_diff = 1;
                        Game1.State = GameState.ChooseDifficulty;
                    }
                    else if (selected == (int)MenuChoice.Endless)
                    {
                        gamemode = ENDLESS;
                        selected_diff = 1;
                        Game1.State = GameState.ChooseDifficulty;
                    }
                    else if (selected == (int)MenuChoice.HighScores)
                    {
                        Game1.State = GameState.ShowHighScores;
                    }
                    else if (selected == (int)MenuChoice.Settings)
                    {
                        // Stores the current saveGameData in oldSaveGameData, which the Settings B
                        // branch assigns back.
                        Game1.oldSaveGameData = Game1.saveGameData;

                        Game1.State = GameState.Settings;
                    }
                    else if (selected == (int)MenuChoice.Credits)
                    {
                        // Credits use the Dynamic state, whose branch below returns to NextState
                        // (Title here) when A or B is pressed.
                        DynamicScreen.SetupScreen(GameState.Title, Color.Yellow, CREDITS);
                        Game1.NextState = GameState.Title;
                        Game1.State = GameState.Dynamic;
                    }

                }
                else if ((thePlayer.IsPressed(Const.Action.X)) && (Game1.IsTrial))
                {
                    // The purchase prompt is handled only in trial mode and only when A was not
                    // pressed in the same call.
                    Player.DoGamePurchase(thePlayer.Index);
                }
            }
            else if (Game1.State == GameState.ChooseDifficulty)
            {
                if (thePlayer.IsPressed(Const.Action.MenuDown))
                {
                    SoundFX.Play("menudown");
                    // With two difficulties, Down from 1 gives 0 and Up from 0 gives 1.
                    selected_diff = (selected_diff + 1) % NUM_DIFFS;
                }
                else if (thePlayer.IsPressed(Const.Action.MenuUp))
                {
                    SoundFX.Play("menuup");
                    selected_diff = ((selected_diff == 0) ? NUM_DIFFS - 1 : selected_diff - 1);
                }
                if (thePlayer.IsPressed(Const.Action.A))
                {
                    SoundFX.Play("beep");
                    Game1.State = GameState.ChooseAirport;
                    // The airport cursor starts back at the first airport on each entry to this
                    // screen.
                    selected_airport = 0;
                }
                else if (thePlayer.IsPressed(Const.Action.B))
                {
                    Game1.State = GameState.Title;
                }
            }
            else if (Game1.State == GameState.ChooseAirport)
            {
                if (thePlayer.IsPressed(Const.Action.MenuDown))
                {
                    SoundFX.Play("menudown");
                    // Wraps over the three loaded airports. For example, Down from 2 gives 0.
                    selected_airport = (selected_airport + 1) % theAirports.Count();
                }
                else if (thePlayer.IsPressed(Const.Action.MenuUp))
                {
                    SoundFX.Play("menuup");
                    selected_airport = ((selected_airport == 0) ? theAirports.Count() - 1 : selected_airport - 1);
                }
                if (thePlayer.IsPressed(Const.Action.A))
                {
                    // In trial mode only the first airport can be started. The others play a
                    // refusal sound and the screen stays, and Draw shows them in red with a LOCKED
                    // banner.
                    if ((Game1.IsTrial) && (selected_airport > 0))
                    {
                        SoundFX.Play("istrial");
                    }
                    else
                    {
                        SoundFX.Play("select");
                        // The airport is reset before it is handed to the player, and before the
                        // arcade starting planes are spawned into it.
                        theAirports[selected_airport].Reset();
                        thePlayer.SetAirport(theAirports[selected_airport], gamemode, selected_diff);

                        // Encodes mode and level into one number; for example, Endless (1) at
                        // airport 2 gives 1*10 + 2 = 12.
                        thePlayer.SetHighScorePointer(gamemode * 10 + selected_airport);
                        // Points the high-score screen at the table of the game just started, so
                        // opening it afterwards shows that level and mode first.
                        highScoreLevel = selected_airport;
                        highScoreMode = gamemode;
                        thePlayer.ShowTip = Game1.saveGameData.ShowTip;



                        MusicController.PlayLevel(selected_airport);
                        if (gamemode == ARCADE)
                        {
                            // Only Arcade spawns starting planes here; Endless starts the airport
                            // as it is after Reset.
                            theAirports[selected_airport].SpawnArcadeStartPlanes();
                        }
                        Game1.State = GameState.Playing;
                    }
                }
                else if (thePlayer.IsPressed(Const.Action.B))
                {
                    // Going back keeps the current selected_diff, so the difficulty cursor stays
                    // where it was.
                    Game1.State = GameState.ChooseDifficulty;
                }
                else if ((thePlayer.IsPressed(Const.Action.X)) && (Game1.IsTrial))
                {
                    Player.DoGamePurchase(thePlayer.Index);
                }
            }
            else if (Game1.State == GameState.ShowHighScores)
            {
                if ((thePlayer.IsPressed(Const.Action.Up)) || (thePlayer.IsPressed(Const.Action.Down)))
                {
                    // Up or Down swaps the table mode, 0 to 1 or 1 to 0.
                    highScoreMode = 1 - highScoreMode;
                }
                // Left and Right cycle levels with wrap-around. A and B both return to Title, but
                // only when neither Left nor Right was pressed in the same call.
                if (thePlayer.IsPressed(Const.Action.Left))
                {
                    highScoreLevel = ((highScoreLevel == 0) ? theAirports.Count() - 1 : highScoreLevel - 1);
                }
                else if (thePlayer.IsPressed(Const.Action.Right))
                {
                    highScoreLevel = (highScoreLevel + 1) % theAirports.Count();
                }
                else if (thePlayer.IsPressed(Const.Action.A))
                {
                    Game1.State = GameState.Title;
                }
                else if (thePlayer.IsPressed(Const.Action.B))
                {
                    Game1.State = GameState.Title;
                }
            }
            else if (Game1.State == GameState.Settings)
            {
                if (thePlayer.IsPressed(Const.Action.A))
                {
                    // Saving goes through the DiskIO state, with Title named as the state meant to
                    // follow the save.
                    Game1.NextState = GameState.Title;
                    Game1.State = GameState.DiskIO;
                    Storage.StartSaving();
                }
                else if (thePlayer.IsPressed(Const.Action.B))
                {
                    // Restores the snapshot taken on entry, and the volumes that go with it.
                    Game1.saveGameData = Game1.oldSaveGameData;
                    Game1.SetSaveConfigStuff();
                    Game1.State = GameState.Title;
                }
                else if (thePlayer.IsPressed(Const.Action.X))
                {
                    // The tip setting is only stored here; it reaches the player when an airport
                    // is next chosen.
                    Game1.saveGameData.ShowTip = !Game1.saveGameData.ShowTip;
                }
                else if (thePlayer.IsPressed(Const.Action.Y))
                {
                    // Restores the default settings. Only the music and sound volumes are pushed
                    // to their controllers at once; brightness, size and position are only written
                    // to saveGameData.
                    Game1.saveGameData.MusicVolume = 0.25f;
                    Game1.saveGameData.SoundVolume = 0.5f;
                    Game1.saveGameData.Brightness = 1.0f;
                    Game1.saveGameData.ScreenSize = 1.0f;
                    Game1.saveGameData.ShowTip = true;
                    Game1.saveGameData.ScreenPosition = new Vector2(640.0f, 360.0f);
                    MusicController.SetVolume(Game1.saveGameData.MusicVolume);
                    SoundFX.SetVolume(Game1.saveGameData.SoundVolume);
                }
                // The checks from here to the end of the branch run on every Settings call, after
                // the A/B/X/Y chain, so they can still change saveGameData in a call that also
                // pressed A or B.
                if (thePlayer.IsPressed(Const.Action.ResizeScreenIn))
                {
                    // The scale is clamped to between 0.8 and 1.0 in steps of 0.0013, so going
                    // from full size to the minimum takes about 154 steps.
                    Game1.saveGameData.ScreenSize = MathHelper.Clamp(Game1.saveGameData.ScreenSize - 0.0013f, 0.8f, 1.0f);
                }
                if (thePlayer.IsPressed(Const.Action.ResizeScreenOut))
                {
                    Game1.saveGameData.ScreenSize = MathHelper.Clamp(Game1.saveGameData.ScreenSize + 0.0013f, 0.8f, 1.0f);
                }

                if (thePlayer.IsPressed(Const.Action.MoveScreenUp))
                {
                    // The position is kept within 40 pixels of the centre (640, 360) on each axis,
                    // in steps of 0.3, so reaching an edge from the centre takes about 134 steps.
                    Game1.saveGameData.ScreenPosition.Y = MathHelper.Clamp(Game1.saveGameData.ScreenPosition.Y - 0.3f, 320.0f, 400.0f);
                }
                if (thePlayer.IsPressed(Const.Action.MoveScreenDown))
                {
                    Game1.saveGameData.ScreenPosition.Y = MathHelper.Clamp(Game1.saveGameData.ScreenPosition.Y + 0.3f, 320.0f, 400.0f);
                }
                if (thePlayer.IsPressed(Const.Action.MoveScreenLeft))
                {
                    Game1.saveGameData.ScreenPosition.X = MathHelper.Clamp(Game1.saveGameData.ScreenPosition.X - 0.3f, 600.0f, 680.0f);
                }
                if (thePlayer.IsPressed(Const.Action.MoveScreenRight))
                {
                    Game1.saveGameData.ScreenPosition.X = MathHelper.Clamp(Game1.saveGameData.ScreenPosition.X + 0.3f, 600.0f, 680.0f);
                }

                if (thePlayer.IsPressed(Const.Action.HoldLT))
                {
                    // Brightness is clamped to between 0.8 and 1.5 in VOLUNIT steps, so going from
                    // the default of 1.0 to the maximum takes 50 steps.
                    Game1.saveGameData.Brightness = MathHelper.Clamp(Game1.saveGameData.Brightness - VOLUNIT, 0.8f, 1.5f);
                }
                if (thePlayer.IsPressed(Const.Action.HoldRT))
                {
                    Game1.saveGameData.Brightness = MathHelper.Clamp(Game1.saveGameData.Brightness + VOLUNIT, 0.8f, 1.5f);
                }


                if (thePlayer.IsPressed(Const.Action.VolMenu))
                {
                    // Switches which volume the increment and decrement actions change. Draw moves
                    // the green pointer to the matching bar.
                    SetMusicVol = !SetMusicVol;
                    SoundFX.Play("menuup");
                }
                if (thePlayer.IsPressed(Const.Action.VolInc) || thePlayer.IsPressed(Const.Action.VolDec))
                {
                    if (SetMusicVol)
                    {
                        // If VolInc and VolDec are both pressed, VolInc wins and the step is
                        // +0.01. For example, music at 0.25 becomes 0.26 and is sent to
                        // MusicController straight away.
                        Game1.saveGameData.MusicVolume = MathHelper.Clamp(Game1.saveGameData.MusicVolume + (thePlayer.IsPressed(Const.Action.VolInc) ? VOLUNIT : -VOLUNIT), 0.0f, 1.0f);
                        MusicController.SetVolume(Game1.saveGameData.MusicVolume);
                    }
                    else
                    {
                        // The sound-effect volume follows the same step and the same 0 to 1 clamp,
                        // and the new value is applied to SoundFX straight away.
                        Game1.saveGameData.SoundVolume = MathHelper.Clamp(Game1.saveGameData.SoundVolume + (thePlayer.IsPressed(Const.Action.VolInc) ? VOLUNIT : -VOLUNIT), 0.0f, 1.0f);
                        SoundFX.SetVolume(Game1.saveGameData.SoundVolume);

                    }
                }


            }
            else if (Game1.State == GameState.Dynamic)
            {
                if ((thePlayer.IsPressed(Const.Action.A)) || (thePlayer.IsPressed(Const.Action.B)))
                {
                    // A or B leaves the Dynamic screen for whatever state NextState holds.
                    Game1.State = Game1.NextState;
                }
            }
        }

        /// <summary>
        /// Draws only the screen for the current Game1.State. States without a branch here, such as
        /// Playing, draw nothing from this method.
        /// </summary>
        public void Draw(SpriteBatch sbatch)
        {
            if (Game1.State == GameState.PreTitle)
            {
                Sprites.cover600.DrawAt(sbatch, new Vector2(640.0f, 360.0f));
            }
            else if (Game1.State == GameState.Settings)
            {
                Sprites.settings.DrawAt(sbatch, new Vector2(640.0f, 360.0f));
                // Each bar's source rectangle is the volume times 195 pixels wide, truncated. For
                // example, a volume of 0.25 gives 48 pixels.
                sbatch.Draw(Sprites.bar.mTexture, new Vector2(767.0f, 502.0f), new Rectangle(0, 0, (int)(Game1.saveGameData.MusicVolume * 195.0f), 20), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                sbatch.Draw(Sprites.bar.mTexture, new Vector2(767.0f, 553.0f), new Rectangle(0, 0, (int)(Game1.saveGameData.SoundVolume * 195.0f), 20), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                // The pointer sits 5 pixels below the top of whichever bar SetMusicVol selects, at
                // 502+5 or 553+5.
                Sprites.pointer.DrawAt(sbatch, new Vector2(600.0f, SetMusicVol ? 507.0f : 558.0f), Color.Green);

                if (Game1.saveGameData.ShowTip)
                {
                    Sprites.tick.DrawAt(sbatch, new Vector2(762.0f, 604.0f));
                }
            }
            else if (Game1.State == CyviLix.GameState.Dynamic)
            {
                DynamicScreen.Draw(sbatch);
            }
            else if (Game1.State == CyviLix.GameState.Title)
            {
                // Centres text by subtracting half its measured width from X = 640. The same
                // pattern is used for every centred string below.
                menuBigFont.DrawString(sbatch, new Vector2(640, 0) - new Vector2(menuBigFont.MeasureStringX(GAMENAME) / 2, 0.0f),
                    GAMENAME, Color.White, CyviLixG.Layer_Top);

                menuFont.DrawString(sbatch, new Vector2(640, 54) - new Vector2(menuFont.MeasureStringX(GAMESUBNAME) / 2, 0.0f),
                    GAMESUBNAME, Color.WhiteSmoke, CyviLixG.Layer_Top);
                Sprites.cover720.DrawAt(sbatch, new Vector2(640.0f, 360.0f));
                for (int i = 0; i < menuItems.Count(); i++)
                {
                    // Row i is drawn at Y = 360 - count*spacer/2 + spacer*i + 4. With six items
                    // this gives 214 for the first row and 464 for the last.
                    menuFont.DrawString(sbatch, new Vector2(640, 360) -
                        new Vector2(menuFont.MeasureStringX(menuItems[i]) / 2, menuItems.Count() * spacer / 2) +
                        new Vector2(0, spacer * i) + new Vector2(0, 4), menuItems[i], Color.White, CyviLixG.Layer_Top);
                }


                menuSubFont.DrawString(sbatch, new Vector2(640, 580) -
                    new Vector2(menuSubFont.MeasureStringX(menuItemExplanations[selected]) / 2, 0.0f),
                    menuItemExplanations[selected], Color.Yellow, CyviLixG.Layer_Top);

                menuSubFont.DrawString(sbatch, new Vector2(640, 608) -
                    new Vector2(menuSubFont.MeasureStringX(menuItemExplanations2[selected]) / 2, 0.0f),
                    menuItemExplanations2[selected], Color.Yellow, CyviLixG.Layer_Top);


                // The marker Y is 210 + 50*selected, which is 4 pixels above its row's text,
                // because the rows add 4 and the marker does not.
                Sprites.menu_select.DrawAt(sbatch, new Vector2(BALL_X_POS, 360) -
                        new Vector2(0, menuItems.Count() * spacer / 2) + new Vector2(0, spacer * selected));


                // The purchase prompt blinks with Game1.FlashIsOn and is shown only in trial mode.
                if ((Game1.IsTrial) && (Game1.FlashIsOn))
                {
                    menuFont.DrawString(sbatch, new Vector2(640, 648) - new Vector2(menuFont.MeasureStringX(strPressToBuy) / 2, 0.0f),
                        strPressToBuy, Color.White, CyviLixG.Layer_UI);

                    // The button sprite is placed at the prompt's left edge plus the width of
                    // strPress, so it lands in the gap of spaces.
                    Sprites.x_button.DrawAt(sbatch, new Vector2(640, 648) - new Vector2(menuFont.MeasureStringX(strPressToBuy) / 2, 0.0f) +
                        new Vector2(menuFont.MeasureStringX(strPress), 0.0f));
                }

            }
            else if (Game1.State == GameState.ChooseDifficulty)
            {
                menuBigFont.DrawString(sbatch, new Vector2(640, 0) - new Vector2(menuBigFont.MeasureStringX(GAMENAME) / 2, 0.0f),
                    GAMENAME, Color.White, CyviLixG.Layer_Top);

                menuFont.DrawString(sbatch, new Vector2(640, 54) - new Vector2(menuFont.MeasureStringX(GAMESUBNAME) / 2, 0.0f),
                    GAMESUBNAME, Color.WhiteSmoke, CyviLixG.Layer_Top);
                Sprites.cover720.DrawAt(sbatch, new Vector2(640.0f, 360.0f));
                for (int i = 0; i < diffItems.Count(); i++)
                {
                    // With two items the rows land at Y 314 and 364, using the same layout formula
                    // as the main menu.
                    menuFont.DrawString(sbatch, new Vector2(640, 360) -
                        new Vector2(menuFont.MeasureStringX(diffItems[i]) / 2,
                            diffItems.Count() * spacer / 2) +
                            new Vector2(0, spacer * i) + new Vector2(0, 4),
                            diffItems[i], Color.White, CyviLixG.Layer_Top);
                }

                menuFont.DrawString(sbatch, new Vector2(640,180) -
                    new Vector2(menuFont.MeasureStringX(strSelectDiff) / 2,
                        0),
                        strSelectDiff, Color.Yellow, CyviLixG.Layer_UI);


                menuSubFont.DrawString(sbatch, new Vector2(640, 600) -
                    new Vector2(menuSubFont.MeasureStringX(diffItemExplanation[selected_diff]) / 2, 0.0f),
                    diffItemExplanation[selected_diff], Color.Yellow, CyviLixG.Layer_Top);

                Sprites.menu_select.DrawAt(sbatch, new Vector2(BALL_X_POS, 360) -
                        new Vector2(0, diffItems.Count() * spacer / 2) + new Vector2(0, spacer * selected_diff));
            }
            else if (Game1.State == GameState.ChooseAirport)
            {
                menuBigFont.DrawString(sbatch, new Vector2(640, 0) - new Vector2(menuBigFont.MeasureStringX(GAMENAME) / 2, 0.0f),
                GAMENAME, Color.White, CyviLixG.Layer_Top);

                menuFont.DrawString(sbatch, new Vector2(640, 54) - new Vector2(menuFont.MeasureStringX(GAMESUBNAME) / 2, 0.0f),
                    GAMESUBNAME, Color.WhiteSmoke, CyviLixG.Layer_Top);
                for (int i = 0; i < theAirports.Count(); i++)
                {
                    // The rows are centred on Y = 620. With three airports, 3*50/2 = 75 gives Y
                    // values of 549, 599 and 649, and airports beyond the first are red in trial
                    // mode.
                    menuFont.DrawString(sbatch, new Vector2(640, 620) -
                        new Vector2(menuFont.MeasureStringX(theAirports[i].Name) / 2,
                            theAirports.Count() * spacer / 2) +
                            new Vector2(0, spacer * i) + new Vector2(0, 4),
                            theAirports[i].Name, ((Game1.IsTrial) && (i > 0)) ? Color.Red : Color.White, CyviLixG.Layer_Top);
                }


                menuFont.DrawString(sbatch, new Vector2(640, 140) -
                    new Vector2(menuFont.MeasureStringX(strSelectLevel) / 2,
                        0),
                        strSelectLevel, Color.Yellow, CyviLixG.Layer_UI);

                // The marker uses BALL_X_POS_AIRPORT and the same 620 base as the rows, so it
                // follows selected_airport.
                Sprites.menu_select.DrawAt(sbatch, new Vector2(BALL_X_POS_AIRPORT, 620) -
                        new Vector2(0, theAirports.Count() * spacer / 2) + new Vector2(0, spacer * selected_airport));


                // The grey panel covers Y 520 to 680, which lies behind all three airport name
                // rows.
                Sprites.transparentgrey.StretchOver(sbatch, new Rectangle(360, 520, 540, 160));
                // Previews the background of the currently selected airport above the list.
                theAirports[selected_airport].DrawBackground(sbatch, new Vector2(640.0f, 428.0f), new Color(0.7f, 0.7f, 0.7f), 0.7f);
                // The locked banner and the blinking unlock prompt appear for any airport that
                // trial mode refuses to start.
                if ((Game1.IsTrial) && (selected_airport > 0))
                {
                    menuBiggerFont.DrawString(sbatch, new Vector2(640, 300) -
                        new Vector2(menuBiggerFont.MeasureStringX(strLocked) / 2, 0),
                        strLocked, Color.Red, CyviLixG.Layer_UI);


                    if (Game1.FlashIsOn)
                    {
                        menuFont.DrawString(sbatch, new Vector2(640, 400) - new Vector2(menuFont.MeasureStringX(strPressToUnlock) / 2, 0.0f),
                            strPressToUnlock, Color.White, CyviLixG.Layer_UI);

                        Sprites.x_button.DrawAt(sbatch, new Vector2(640, 400) - new Vector2(menuFont.MeasureStringX(strPressToUnlock) / 2, 0.0f) +
                            new Vector2(menuFont.MeasureStringX(strPress), 0.0f));
                    }

                }

            }
            else if (Game1.State == GameState.ShowHighScores)
            {
                // Shows the chosen level's background with a reddish tint under the table. The
                // table is drawn by HighScoreController for highScoreLevel and highScoreMode.
                theAirports[highScoreLevel].DrawBackground(sbatch, new Vector2(640.0f, 422.0f), new Color(0.5f, 0.3f, 0.3f), 0.8f);
                HighScoreController.Draw(sbatch, highScoreLevel, highScoreMode);
            }
        }
    }
}
