#region File Description
//-----------------------------------------------------------------------------
// This is our game player.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using CyviLix;
using System.Text;
using System.Diagnostics;
using StringLeakTest;
using Action = CyviLix.Const.Action;
#endregion

namespace AirportAnarchy
{
    /// <summary>
    /// Drives one controller's share of a game. It reads this player's actions, moves a reticule
    /// sprite, sends commands to the airplane it selects, runs the clock and score, and draws the
    /// heads-up display plus the pause and game-over screens. Game1.State decides which branch of
    /// Update and Draw runs.
    /// </summary>
    class Player
    {
        /// <summary>
        /// Penalty for aborting a landing in endless mode: shown as a -30 floater and taken off the
        /// clock as 30 seconds through _addTimer.
        /// </summary>
        private const int ABORT_ENDLESS = 30;
        /// <summary>
        /// Arcade rounds last this many minutes; SetAirport turns it into 600 seconds on the
        /// countdown.
        /// </summary>
        const int _arcadeGameMins = 10;
        /// <summary>
        /// Half the side of the square selection box, so the box is 10 by 10 pixels centred on the
        /// reticule.
        /// </summary>
        const int _rectsize = 5;
        /// <summary>
        /// Reticule speed in pixels per second at full stick tilt. At 1/60 s per frame that is
        /// about 6.7 pixels, or 13.3 while SpeedUpReticule is held.
        /// </summary>
        const float _controller_speed = 400f;

        /// <summary>
        /// Action mapping filled from the XML file in Load; every IsPressed query goes through it
        /// with this player's Index.
        /// </summary>
        private GameInput Input;
        /// <summary>
        /// Controller this player reads; used for action queries, pad polling in IsConnected and
        /// the purchase guide.
        /// </summary>
        public PlayerIndex Index;
        private Airport airport;
        private Sprite sprite;
        /// <summary>
        /// Only X and Y change after Load. _updateSelectionRectangle keeps it centred on the
        /// sprite, and Update tests planes against it when A is pressed.
        /// </summary>
        private Rectangle selectionRectangle;
        /// <summary>
        /// Can still point at a plane after deselection; IsPlaneSelected is the flag that says
        /// whether it is current.
        /// </summary>
        private Airplane selectedPlane;

        /// <summary>
        /// Cleared by Update as soon as the selected plane stops being Active, so commands and the
        /// panel never reach a plane that has left play.
        /// </summary>
        public bool IsPlaneSelected;
        public bool ShowTip;
        /// <summary>
        /// Tracks the held-LT state so the global pitch changes only on the frame the trigger is
        /// pressed or released, not on every frame.
        /// </summary>
        public bool IsSpedUp;

        /// <summary>
        /// Marker drawn over the selected plane and rotated with it.
        /// </summary>
        private Texture2D selectedTexture;

        /// <summary>
        /// Starts true; the ShowScore action toggles it to hide or show the top score bar.
        /// </summary>
        private bool showScore;

        /// <summary>
        /// Fonts built in Load, each paired with the texture and character string given to its Init
        /// call.
        /// </summary>
        PrettyFont _bigFont;
        PrettyFont _font;
        PrettyFont _medFont;
        PrettyFont _smallFont;
        PrettyFont _tipFont;

        /// <summary>
        /// Fixed labels. The "Press ..." prompts carry blank space where Draw puts a button icon,
        /// placed after the measured width of strPress.
        /// </summary>
        readonly string strGameOver = "Game Over";
        readonly string strYourTime = "Your Time";
        readonly string strYourScore = "Your Score";
        readonly string strPaused = "** PAUSED **";

        readonly string strScoresNotSavedEasy = "Scores are not saved in Easy mode";
        readonly string strNoHighScore = "You didn't make the high score board";
        readonly string strEnterName = "Enter Your Name";

        readonly string strPressToBuy = "Press    to buy";
        readonly string strPressToContinue = "Press    to continue";
        readonly string strPressBackToQuit = "Press    to quit";
        readonly string strPress = "Press  ";

        readonly string strNextPlane = "Next Plane:";
        readonly string strScore = "Score:";
        readonly string strTimer = "Timer:";
        readonly string strTimeLeft = "Time Left:";

        readonly string str360Left = "360 Left";
        readonly string str360Right = "360 Right";
        readonly string strSpeedUp = "Speed Up";
        readonly string strSlowDown = "Slow Down";
        readonly string strAbortLanding = "Abort Landing";
        readonly string strChangeRunway = "Change Runway";
        readonly string strTaxiRunway = "Taxi to Runway";
        readonly string strLineUpRunway = "Line up on Runway";
        readonly string strClearedTakeoff = "Cleared for Takeoff";

        /// <summary>
        /// Text colours for panel actions: Enabled is white, Disabled a dim, part-transparent
        /// red-grey used when the plane can't take that action now.
        /// </summary>
        private Color Enabled;
        private Color Disabled;

        /// <summary>
        /// Vertical step in pixels between stacked rows of the selected-plane panel.
        /// </summary>
        private int ypinc;

        /// <summary>
        /// Arcade score; it can go below zero, which the score bar shows in red.
        /// </summary>
        int score;
        /// <summary>
        /// Seconds. In arcade it counts down from 600 and reaching zero ends the game; in other
        /// modes it counts up and is the recorded result.
        /// </summary>
        float timer;
        /// <summary>
        /// Counted up by AddCompleteFlight and reset to 0 by SetAirport.
        /// </summary>
        int completeFlights;
        /// <summary>
        /// Which table in Game1.saveGameData.ScoreList this game is judged against; set by
        /// SetHighScorePointer.
        /// </summary>
        int score_ptr;

        /// <summary>
        /// Text buffers kept across frames; each is rebuilt in place by zeroing Length and calling
        /// ConcatFormat, and only when its value changes.
        /// </summary>
        private StringBuilder timerString;
        private StringBuilder timerStringPrefix;
        private StringBuilder scoreString;

        /// <summary>
        /// Last two pad readings and the cached result that IsConnected works with.
        /// </summary>
        GamePadState newState;
        GamePadState oldState;
        bool StateConnected;

        /// <summary>
        /// Started in Load; IsConnected uses its millisecond count to skip some pad polls.
        /// </summary>
        Stopwatch sWatch;

        /// <summary>
        /// Only sets flags and counters. Load has to run before the other methods, since it creates
        /// Input, the sprite, the buffers, the stopwatch and the fonts.
        /// </summary>
        public Player()
        {
            IsPlaneSelected = false;
            ypinc = 30;
            completeFlights = 0;
            showScore = true;
            IsSpedUp = false;
        }

        public void Load(ContentManager theContentManager, string theTexture, string theFile, string theSelectedTexture)
        {
            Input = new GameInput();
            // Fills the new GameInput from theFile, which defines what each Action means.
            XMLParser.LoadXML(Input, theFile);

            sprite = new Sprite();
            sprite.LoadContent(theContentManager, theTexture);
            // Centring the origin makes sprite.Position the reticule's centre, which the selection
            // box relies on.
            sprite.centreOrigin();
            sprite.Depth = CyviLixG.Layer_Player;

            // Sits at 0,0 until this class's SetPosition or AddPosition moves it; Update calls
            // AddPosition on every playing frame.
            selectionRectangle = new Rectangle(0, 0, _rectsize * 2, _rectsize * 2);

            // Starts the reticule at 640,360, the same centre Draw uses for its screen prompts;
            // this sprite call does not move the selection box.
            sprite.SetPosition(new Vector2(640, 360));

            #region Texture Setting
            selectedTexture = theContentManager.Load<Texture2D>(theSelectedTexture);
            #endregion

            Enabled = Color.White;
            Disabled = new Color(128, 100, 100, 200);

            timerString = new StringBuilder();
            timerStringPrefix = new StringBuilder();
            scoreString = new StringBuilder();

            sWatch = Stopwatch.StartNew();

            _medFont = new PrettyFont();
            // This font's character string lacks / and , which the tip, small and default fonts
            // include.
            _medFont.Init(theContentManager.Load<Texture2D>("fonts/playermed"), "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-=.!?0123456789[]{}()\"_:*+'");
            _tipFont = new PrettyFont();
            _tipFont.Init(theContentManager.Load<Texture2D>("fonts/playertip"), "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-=.!?0123456789[]{}()\"_:*+'/,");
            // SetGap gives each font its own spacing value: 0 for tips, 1 for small text and -2
            // for the default font; medium and big keep what Init gives them.
            _tipFont.SetGap(0);
            _smallFont = new PrettyFont();
            _smallFont.Init(theContentManager.Load<Texture2D>("fonts/playersmall"), "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-=.!?0123456789[]{}()\"_:*+'/,");
            _smallFont.SetGap(1);
            _font = new PrettyFont();
            _font.Init(theContentManager.Load<Texture2D>("fonts/playerdefault"), "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-=.!?0123456789[]{}()\"_:*+'/,");
			_font.SetGap(-2);

            _bigFont = new PrettyFont();
            // Smallest character set: letters, digits and * only.
            _bigFont.Init(theContentManager.Load<Texture2D>("fonts/playerbig"), "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789*");
        }

        /// <summary>
        /// Must be set before IsHighScore or the game-over flow runs, since both index the score
        /// table with it.
        /// </summary>
        public void SetHighScorePointer(int thePtr)
        {
            score_ptr = thePtr;
        }

        /// <summary>
        /// Moves the reticule without clamping, unlike AddPosition, and brings the selection box
        /// along.
        /// </summary>
        public void SetPosition(Vector2 thePosition)
        {
            sprite.Position = thePosition;
            _updateSelectionRectangle();
        }

        /// <summary>
        /// Adds a movement delta, then clamps to 0..XRes and 0..YRes so the reticule can't leave
        /// the screen; the selection box follows.
        /// </summary>
        public void AddPosition(Vector2 thePosition)
        {
            sprite.Position += thePosition;

            sprite.Position.X = MathHelper.Clamp(sprite.Position.X, 0, CyviLixG.XRes);
            sprite.Position.Y = MathHelper.Clamp(sprite.Position.Y, 0, CyviLixG.YRes);

            _updateSelectionRectangle();
        }

        /// <summary>
        /// Taking _rectsize off both coordinates centres the box from Load on the reticule.
        /// </summary>
        private void _updateSelectionRectangle()
        {
            selectionRectangle.X = (int)sprite.Position.X - _rectsize;
            selectionRectangle.Y = (int)sprite.Position.Y - _rectsize;
        }

        /// <summary>
        /// Starts a new game on theAirport: score, flights and selection reset, and the clock is
        /// set for the mode. Arcade gives 600 s, shown as "Time Left:" and "10:00"; other modes
        /// start at 0, shown as "Timer:" and "00:00".
        /// </summary>
        public void SetAirport(Airport theAirport, int gamemode, int diff)
        {
            SetScore(0);

            this.completeFlights = 0;
            
            this.airport = theAirport;
            // Links the airport's airplane controller back to this player.
            theAirport.ac.player = this;
            this.selectedPlane = null;
            this.IsPlaneSelected = false;

            // Mode and difficulty live on the airport; GetMode and GetDiff read them later for the
            // clock, scoring and high-score decisions.
            airport.SetModeDiff(gamemode, diff);

            if (gamemode == Menu.ARCADE)
            {
                timer = _arcadeGameMins * 60f;
                timerStringPrefix.Length = 0;
                timerStringPrefix.ConcatFormat("{0}", strTimeLeft);
            }
            else
            {
                timer = 0f;
                timerStringPrefix.Length = 0;
                timerStringPrefix.ConcatFormat("{0}", strTimer);
            }

            timerString.Length = 0;
            // Minutes and seconds, two digits each: 75.5 s gives 1 and 15, so "01:15".
            timerString.ConcatFormat("{0:00}:{1:00}", (int)(timer / 60), (int)(timer % 60));
        }

        public Airport GetAirport()
        {
            return airport;
        }

        /// <summary>
        /// BeginUpdate and EndUpdate pass straight to Input, which every IsPressed in Update reads.
        /// </summary>
        public void BeginUpdate()
        {
            Input.BeginUpdate();
        }

        public void EndUpdate()
        {
            Input.EndUpdate();
        }

        /// <summary>
        /// Score changes go through AddScore or SetScore so scoreString always matches score.
        /// </summary>
        public void AddScore(int theScore)
        {
            score += theScore;
            _updateScoreString();
        }

        public void SetScore(int theScore)
        {
            score = theScore;
            _updateScoreString();
        }

        public void _updateScoreString()
        {
            scoreString.Length = 0;
            scoreString.ConcatFormat("{0}", score);
        }

        public void AddCompleteFlight()
        {
            AddCompleteFlight(1);
        }

        public void AddCompleteFlight(int theVal)
        {
            completeFlights += theVal;
        }

        /// <summary>
        /// Advances the clock by elapsedTime seconds and rebuilds timerString only when the
        /// whole-second value changes, so the text isn't remade every frame.
        /// </summary>
        public void _updateTimer(float elapsedTime)
        {
            if (airport.GetMode() == Menu.ARCADE)
            {
                // Reaching or passing zero ends the game; timerString is left as it was.
                if (timer - elapsedTime <= 0f)
                {
                    timer -= elapsedTime;
                    Game1.State = GameState.GameOver;
                }
                else if ((int)timer > (int)(timer - elapsedTime))
                {
                    timer -= elapsedTime;
                    timerString.Length = 0;
                    timerString.ConcatFormat("{0:00}:{1:00}", (int)(timer / 60), (int)(timer % 60));
                }
                else
                {
                    timer -= elapsedTime;
                }
            }
            else // ENDLESS
            {
                // Same test counting up: 59.99 plus 0.016 passes 60, so the text becomes "01:00".
                if ((int)timer < (int)(timer + elapsedTime))
                {
                    timer += elapsedTime;
                    timerString.Length = 0;
                    timerString.ConcatFormat("{0:00}:{1:00}", (int)(timer / 60), (int)(timer % 60));
                }
                else
                {
                    timer += elapsedTime;
                }
            }
        }

        /// <summary>
        /// Adds theTime, which can be negative, clamps at zero and always rebuilds the text; 20 s
        /// minus 30 gives 0, shown as "00:00".
        /// </summary>
        private void _addTimer(float theTime)
        {
            timer += theTime;
            if (timer < 0) timer = 0;

            timerString.Length = 0;
            timerString.ConcatFormat("{0:00}:{1:00}", (int)(timer / 60), (int)(timer % 60));
        }


        /// <summary>
        /// Runs one frame for this player. Start toggles Playing and Paused, except on the
        /// game-over screen, before the state branches, so a frame that pauses already runs the
        /// paused branch. Playing advances the airport and clock and handles commands and the
        /// reticule; Paused and GameOver only animate explosions and handle their menus.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (IsPressed(Action.Start) && Game1.State != GameState.GameOver)
            {
                if (Game1.State == GameState.Playing)
                {
                    SoundFX.PauseAll();
                    Game1.State = GameState.Paused;
                }
                else if (Game1.State == GameState.Paused)
                {
                    SoundFX.UnPauseAll();
                    Game1.State = GameState.Playing;
                }
            }

            if (Game1.State == GameState.Playing)
            {
                // Airport before clock. The clock tick can set GameOver, but the rest of this
                // branch still runs this frame.
                airport.Update(elapsedTime);
                _updateTimer(elapsedTime);

                // Holding LT sets IsSpedUp and shifts the pitch once; releasing it sets the pitch
                // back to 0, again only on the change.
                if (IsPressed(Action.HoldLT))
                {
                    if (!IsSpedUp)
                    {
                        IsSpedUp = true;
                        SoundFX.SetGlobalPitch(2f/3f);
                    }
                }
                else
                {
                    if (IsSpedUp)
                    {
                        IsSpedUp = false;
                        SoundFX.SetGlobalPitch(0f);
                    }
                }
                if (IsPressed(Action.LB))
                {
                    MusicController.Next();
                }
                if (IsPressed(Action.ShowScore))
                {
                    showScore = !showScore;

                }
                // ShowTips only opens the tip; B below closes it and RB steps to the next tip,
                // which can happen on the same frame it opens.
                if (IsPressed(Action.ShowTips))
                {
                    ShowTip = true;
                }

                if (ShowTip)
                {
                    if (IsPressed(Action.B))
                    {
                        ShowTip = false;
                    }
                    if (IsPressed(Action.RB))
                    {
                        TipController.NextTip();
                    }
                }

                // Drops the selection first, so none of the commands below goes to a plane that is
                // no longer Active.
                if (IsPlaneSelected && !selectedPlane.Active)
                {
                    IsPlaneSelected = false;
                }
                if (IsPlaneSelected)
                {
                    // & evaluates both sides, so each Can... query runs every frame even when its
                    // action isn't pressed. Left takes priority over Right.
                    if (IsPressed(Action.Left) & selectedPlane.Can360())
                    {
                        SoundFX.Play("beep");
                        selectedPlane.Set360Turn(Airplane.Turn360.Left);
                    }
                    else if (IsPressed(Action.Right) & selectedPlane.Can360())
                    {
                        SoundFX.Play("beep");
                        selectedPlane.Set360Turn(Airplane.Turn360.Right);
                    }

                    if (IsPressed(Action.Up) & selectedPlane.CanSpeedUp())
                    {
                        selectedPlane.PlayerSpeedUp();
                        SoundFX.Play("speedup");
                    }

                    if (IsPressed(Action.Down) & selectedPlane.CanSlowDown())
                    {
                        selectedPlane.PlayerSlowDown();
                        SoundFX.Play("speeddown");
                    }

                    // Y does one of abort, change runway or release a loaded plane, checked in
                    // that order; the panel in Draw lists the same Y actions in that order.
                    if (IsPressed(Action.Y) & selectedPlane.CanAbort())
                    {
                        SoundFX.Stop(selectedPlane.GetLandingSound());
                        selectedPlane.AbortLanding();
                        // Endless mode charges for an abort: a -30 floater lifted above the plane
                        // by its altitude, and 30 seconds off the survived time.
                        if (airport.GetMode() == Menu.ENDLESS) {
                            Floater.Add(-ABORT_ENDLESS, selectedPlane.Position + new Vector2(0f, -10 * selectedPlane.Altitude / CyviLixG.DefaultAltitude), 2f, true, true);
                            _addTimer(-ABORT_ENDLESS);
                        }
                        SoundFX.Play("landing_fade");
                        SoundFX.Play("abort");
                    }
                    else if (IsPressed(Action.Y) & selectedPlane.CanChangeRunway())
                    {
                        selectedPlane.ChangeRunway();
                    }
                    else if (IsPressed(Action.Y) & selectedPlane.IsLoaded())
                    {
                        SoundFX.Play("beep");
                        selectedPlane.SetLoading(false);
                    }


                    // Separate from the chain above, so the same Y press can also clear the plane
                    // to line up if CanSetLineup is true after the earlier step.
                    if (IsPressed(Action.Y) & selectedPlane.CanSetLineup())
                    {
                        SoundFX.Play("beep");
                        selectedPlane.CanLineup(true);
                    }

                    if (IsPressed(Action.X) & selectedPlane.CanSetTakeOff())
                    {
                        SoundFX.Play("beep");
                        selectedPlane.CanTakeOff(true);
                    }

                }

                // Left stick scaled by speed and frame time, doubled while SpeedUpReticule is
                // held. Y is negated because stick up is positive while screen Y grows downward.
                AddPosition(Input.GetLeftAxis(Index) * (_controller_speed * elapsedTime * (IsPressed(Action.SpeedUpReticule) ? 2f : 1f)) * new Vector2(1f,-1f));

                // -- Reticule Pressed
                if (IsPressed(Action.A))
                {
                    // Pressing A over nothing clears the selection; the first Active plane whose
                    // bounding rectangle meets the 10 by 10 box becomes selected.
                    bool isSelected = this.IsPlaneSelected;
                    this.IsPlaneSelected = false;


                    for (int i = 0; i < airport.AirplaneController().airplanes.Count; i++)
                    {
                        if (airport.AirplaneController().airplanes[i].Active && airport.AirplaneController().airplanes[i].BoundingRectangle.Intersects(selectionRectangle))
                        {
                            this.IsPlaneSelected = true;
                            // The select sound plays only for a different plane or when nothing
                            // was selected; pressing A again on the same plane is silent.
                            if ((selectedPlane != airport.AirplaneController().airplanes[i]) || !isSelected) SoundFX.Play("select");
                            selectedPlane = airport.AirplaneController().airplanes[i];
                            break;
                        }
                    }
                }
            }
            else if (Game1.State == GameState.Paused)
            {
                // Explosions keep animating while paused; the airport itself does not update.
                GetAirport().ac.ExplosionController().Update(elapsedTime);

                if (IsPressed(Action.LB))
                {
                    MusicController.Next();
                }
                // Back leaves to the title: title music, normal pitch and every sound stopped.
                if (IsPressed(Action.Back))
                {
                    MusicController.Title();
                    SoundFX.SetGlobalPitch(0f);
                    SoundFX.StopAll();
                    Game1.State = GameState.Title;
                }
                // Buying is offered only in trial mode, matching the prompt Draw shows.
                if (IsPressed(Action.X) && Game1.IsTrial)
                {
                    DoGamePurchase(Index);
                }
            }
            else if (Game1.State == GameState.GameOver)
            {
                // Resets any speed-up pitch for the game-over screen.
                SoundFX.SetGlobalPitch(0f);
                GetAirport().ac.ExplosionController().Update(elapsedTime);

                if (IsPressed(Action.Y))
                {
					// The value recorded is the score in arcade or whole seconds otherwise, stored
					// with its display text.
					if (IsHighScore())
					{
						HighScoreController.AddHighScore(
							score_ptr, 
							HighScoreController.GetName(), 
							(GetAirport().GetMode() == Menu.ARCADE ? score : (int)timer), 
							(GetAirport().GetMode() == Menu.ARCADE ? scoreString.ToString() : timerString.ToString()));
					}

					// Leaves through DiskIO with NextState set to ShowHighScores, so saving runs
					// before the table is shown.
					MusicController.Title();
					Game1.NextState = GameState.ShowHighScores;
					Game1.State = GameState.DiskIO;
					Storage.StartSaving();
				}

				// While the result qualifies, HighScoreController is updated every frame on this
				// screen.
				if (IsHighScore())
				{
					HighScoreController.Update(this);
				}
			}
        }

        /// <summary>
        /// Reports whether the pad is usable. A cached true is returned when the stopwatch's
        /// milliseconds mod 200 are above 150, about a quarter of the time; otherwise the pad is
        /// polled. A pad reported as disconnected, or showing packet number 0 on two polls in a row
        /// with the right trigger at 0, counts as not connected. A false result is never cached, so
        /// every call then polls.
        /// </summary>
        public bool IsConnected()
        {
            if (sWatch.ElapsedMilliseconds % 200 > 150 && StateConnected == true)
            {
                return true;
            }
            oldState = newState;
            newState = GamePad.GetState(Index);
            if (!newState.IsConnected)
            {
                StateConnected = false;
            }
            else if (newState.PacketNumber == 0 && newState.Triggers.Right == 0 && oldState.PacketNumber == 0)
            {
                StateConnected = false;
            }
            else
            {
                StateConnected = true;
            }
            return StateConnected;
        }

        /// <summary>
        /// False on difficulty 0, where the game-over screen says scores aren't saved, or when the
        /// result is below the entry at index 5 of the chosen table; a tie counts as a high score.
        /// Example: arcade score 1200 against 1500 at index 5 gives false.
        /// </summary>
        public bool IsHighScore()
        {
            if ((GetAirport().GetDiff() == 0) ||
                (GetAirport().GetMode() == Menu.ARCADE ? score : (int)timer) < Game1.saveGameData.ScoreList[score_ptr][5].Score)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every action test in this class goes through here for this player's Index.
        /// </summary>
        public bool IsPressed(Action theAction)
        {
            return Input.IsPressed(theAction, Index);
        }

        /// <summary>
        /// Draws the airport, then the overlay for the current state. Playing adds the reticule,
        /// the selected plane's marker and command panel, the score bar, any tip and a pad check;
        /// Paused and GameOver draw text centred on x 640.
        /// </summary>
        public void Draw(SpriteBatch sbatch)
        {
            airport.Draw(sbatch);

            if (Game1.State == GameState.Playing)
            {
                sprite.Draw(sbatch);

                if (IsPlaneSelected)
                {
                    int ui_topleftx = airport.UITopLeftX;
                    int ui_toplefty = airport.UITopLeftY;

                    // The marker sits at the plane's position lifted by 10 pixels times Altitude
                    // over DefaultAltitude, the same lift used for the abort floater, and turns
                    // with the plane.
                    sbatch.Draw(selectedTexture, selectedPlane.Position + new Vector2(0, -10 * selectedPlane.Altitude / CyviLixG.DefaultAltitude), null, Color.White, selectedPlane.GetRotation(), new Vector2(selectedTexture.Width / 2, selectedTexture.Height / 2), 1f, SpriteEffects.None, 0.99996f);


                    // The panel is a stack starting at the airport's UI corner: rows advance by
                    // ypinc (30) and the d-pad block by 86. Text is centred on ui_topleftx by
                    // subtracting half its measured width.
                    Sprites.uibox.DrawAt(sbatch, new Vector2(ui_topleftx, ui_toplefty));
                    _font.DrawString(sbatch, new Vector2(ui_topleftx - (_font.MeasureStringX(selectedPlane.FullName()) / 2), ui_toplefty + 4), selectedPlane.FullName(), Color.LightSteelBlue, CyviLixG.Layer_UI);
                    ui_toplefty += ypinc;

                    Sprites.uibox.DrawAt(sbatch, new Vector2(ui_topleftx, ui_toplefty));
                    _font.DrawString(sbatch, new Vector2(ui_topleftx - (_font.MeasureStringX(selectedPlane.Status()) / 2), ui_toplefty + 4), selectedPlane.Status(), Enabled, CyviLixG.Layer_UI);
                    ui_toplefty += ypinc;

                    Sprites.dpad.DrawAt(sbatch, new Vector2(ui_topleftx, ui_toplefty));
                    // The d-pad labels are greyed with Disabled when the plane can't take that
                    // action, matching the checks in Update.
                    _font.DrawString(sbatch, new Vector2(ui_topleftx - 110 + 4 + 10, ui_toplefty + 44 - 10), str360Left, (selectedPlane.Can360() ? Enabled : Disabled), CyviLixG.Layer_UI);
                    _font.DrawString(sbatch, new Vector2(ui_topleftx + 110 - 75 - 6, ui_toplefty + 44 - 10), str360Right, (selectedPlane.Can360() ? Enabled : Disabled), CyviLixG.Layer_UI);
                    _font.DrawString(sbatch, new Vector2(ui_topleftx - 32, ui_toplefty + 2), strSpeedUp, (selectedPlane.CanSpeedUp() ? Enabled : Disabled), CyviLixG.Layer_UI);
                    _font.DrawString(sbatch, new Vector2(ui_topleftx - 40, ui_toplefty + 86 - 22), strSlowDown, (selectedPlane.CanSlowDown() ? Enabled : Disabled), CyviLixG.Layer_UI);
                    ui_toplefty += 86;

                    // Only actions available right now get a row, so the list's length varies and
                    // bottombar is drawn wherever the stack ends.
                    if (selectedPlane.CanAbort())
                    {
                        Sprites.uibox.DrawAt(sbatch, new Vector2(ui_topleftx, ui_toplefty));
                        Sprites.y_button.DrawAt(sbatch, new Vector2(ui_topleftx - 96, ui_toplefty + 2));
                        _font.DrawString(sbatch, new Vector2(ui_topleftx - 70, ui_toplefty + 4), strAbortLanding, Enabled, CyviLixG.Layer_UI);
                        ui_toplefty += ypinc;
                    }
                    if (selectedPlane.CanChangeRunway())
                    {
                        Sprites.uibox.DrawAt(sbatch, new Vector2(ui_topleftx, ui_toplefty));
                        Sprites.y_button.DrawAt(sbatch, new Vector2(ui_topleftx - 96, ui_toplefty + 2));
                        _font.DrawString(sbatch, new Vector2(ui_topleftx - 70, ui_toplefty + 4), strChangeRunway, Enabled, CyviLixG.Layer_UI);
                        ui_toplefty += ypinc;
                    }
                    if (selectedPlane.IsLoaded())
                    {
                        Sprites.uibox.DrawAt(sbatch, new Vector2(ui_topleftx, ui_toplefty));
                        Sprites.y_button.DrawAt(sbatch, new Vector2(ui_topleftx - 96, ui_toplefty + 2));
                        _font.DrawString(sbatch, new Vector2(ui_topleftx - 70, ui_toplefty + 4), strTaxiRunway, Enabled, CyviLixG.Layer_UI);
                        ui_toplefty += ypinc;
                    }
                    if (selectedPlane.CanSetLineup())
                    {
                        Sprites.uibox.DrawAt(sbatch, new Vector2(ui_topleftx, ui_toplefty));
                        Sprites.y_button.DrawAt(sbatch, new Vector2(ui_topleftx - 96, ui_toplefty + 2));
                        _font.DrawString(sbatch, new Vector2(ui_topleftx - 70, ui_toplefty + 4), strLineUpRunway, Enabled, CyviLixG.Layer_UI);
                        ui_toplefty += ypinc;
                    }
                    if (selectedPlane.CanSetTakeOff())
                    {
                        Sprites.uibox.DrawAt(sbatch, new Vector2(ui_topleftx, ui_toplefty));
                        Sprites.x_button.DrawAt(sbatch, new Vector2(ui_topleftx - 96, ui_toplefty + 2));
                        _font.DrawString(sbatch, new Vector2(ui_topleftx - 70, ui_toplefty + 4), strClearedTakeoff, Enabled, CyviLixG.Layer_UI);
                        ui_toplefty += ypinc;
                    }

                    Sprites.bottombar.DrawAt(sbatch, new Vector2(ui_topleftx, ui_toplefty));
                }

                if (showScore)
                {
                    Sprites.uiscorebox.DrawAt(sbatch, new Vector2(0, 0));
                    // The score appears only in arcade; the clock value is drawn right after its
                    // prefix by measuring the prefix width.
                    if (GetAirport().GetMode() == Menu.ARCADE)
                    {
                        _font.DrawString(sbatch, new Vector2(1150, 6), strScore, Color.White, CyviLixG.Layer_UI);
                        // Green for a score of zero or more, red below zero.
                        _font.DrawString(sbatch, new Vector2(1200, 6), scoreString, (score >= 0 ? Color.LawnGreen : Color.Red), CyviLixG.Layer_UI);
                    }

                    _font.DrawString(sbatch, new Vector2(700, 6), timerStringPrefix, Color.White, CyviLixG.Layer_UI);
                    _font.DrawString(sbatch, new Vector2(700 + _font.MeasureStringX(timerStringPrefix), 6), timerString, Color.Yellow, CyviLixG.Layer_UI);

                    _font.DrawString(sbatch, new Vector2(20, 6), strNextPlane, Color.White, CyviLixG.Layer_UI);
                    // The next-plane countdown text comes from the airplane controller.
                    _font.DrawString(sbatch, new Vector2(20 + _font.MeasureStringX(strNextPlane), 6), airport.ac.SpawnDelayString, Color.Yellow, CyviLixG.Layer_UI);
                }
                if (ShowTip)
                {
                    Sprites.tipbox.DrawAt(sbatch, new Vector2(640, 650));
                    TipController.DrawTip(sbatch, _tipFont, new Vector2(640, 650));
                }

                // A lost pad pauses the game, and its sounds, as Start does. This is checked during
                // drawing, so it applies on the next Update.
                if (!IsConnected()) { SoundFX.PauseAll(); Game1.State = GameState.Paused; }

            }
            else if (Game1.State == GameState.Paused)
            {

                // Each prompt is centred at x 640. Its button icon goes where the gap in the text
                // sits, the prompt's left edge plus the width of strPress, 6 pixels lower for the
                // continue and quit prompts.
                _bigFont.DrawString(sbatch, new Vector2(640, 200) - new Vector2( _bigFont.MeasureStringX(strPaused) /2,0), strPaused, Color.Red, CyviLixG.Layer_UI);
                _smallFont.DrawString(sbatch, new Vector2(640, 360) - new Vector2(_smallFont.MeasureStringX(strPressToContinue)/2, 0), strPressToContinue, Color.White, CyviLixG.Layer_UI);
                Sprites.start_button.DrawAt(sbatch,
                    new Vector2(640, 360) - new Vector2(_smallFont.MeasureStringX(strPressToContinue) / 2, -6) + new Vector2(_smallFont.MeasureStringX(strPress),0));
                
                _smallFont.DrawString(sbatch, new Vector2(640, 420) - new Vector2(_smallFont.MeasureStringX(strPressBackToQuit) / 2, 0), strPressBackToQuit, Color.White, CyviLixG.Layer_UI);
                Sprites.back_button.DrawAt(sbatch,
                    new Vector2(640, 420) - new Vector2(_smallFont.MeasureStringX(strPressBackToQuit) / 2, -6) + new Vector2(_smallFont.MeasureStringX(strPress), 0));
                if (Game1.IsTrial)
                {
                    _smallFont.DrawString(sbatch, new Vector2(640, 480) - new Vector2(_smallFont.MeasureStringX(strPressToBuy) / 2, 0), strPressToBuy, Color.White, CyviLixG.Layer_UI);
                    Sprites.x_button.DrawAt(sbatch, 
                        new Vector2(640, 480) - new Vector2(_smallFont.MeasureStringX(strPressToBuy) / 2, 0) + new Vector2(_smallFont.MeasureStringX(strPress), 0));
                }
            }
            else if (Game1.State == GameState.GameOver)
            {
                // Shows the score in arcade or the time otherwise, then one of: the easy-mode
                // notice, name entry when IsHighScore holds, or the missed-board message.
                _bigFont.DrawString(sbatch, new Vector2(640, 40) - new Vector2(_bigFont.MeasureStringX(strGameOver) / 2, 0), strGameOver, Color.Red, CyviLixG.Layer_UI);

                if (GetAirport().GetMode() == Menu.ARCADE)
                {
                    _medFont.DrawString(sbatch, new Vector2(640, 240) - new Vector2(_medFont.MeasureStringX(strYourScore) / 2, 0), strYourScore, Color.DeepSkyBlue, CyviLixG.Layer_UI);
                    _medFont.DrawString(sbatch, new Vector2(640, 300) - new Vector2(_medFont.MeasureStringX(scoreString) / 2, 0), scoreString, Color.White, CyviLixG.Layer_UI);
                }
                else
                {
                    _medFont.DrawString(sbatch, new Vector2(640, 240) - new Vector2(_medFont.MeasureStringX(strYourTime) / 2, 0), strYourTime, Color.DeepSkyBlue, CyviLixG.Layer_UI);
                    _medFont.DrawString(sbatch, new Vector2(640, 300) - new Vector2(_medFont.MeasureStringX(timerString) / 2, 0), timerString, Color.White, CyviLixG.Layer_UI);
                }

                if (GetAirport().GetDiff() == 0)
                {
                    _smallFont.DrawString(sbatch, new Vector2(640, 440) - new Vector2(_smallFont.MeasureStringX(strScoresNotSavedEasy) / 2, 0), strScoresNotSavedEasy, Color.DeepSkyBlue, CyviLixG.Layer_UI);
                }
                else if (IsHighScore())
                {
                    _medFont.DrawString(sbatch, new Vector2(640, 400) - new Vector2(_medFont.MeasureStringX(strEnterName) / 2, 0), strEnterName, Color.DeepSkyBlue, CyviLixG.Layer_UI);
                    HighScoreController.Draw(sbatch);
                }
                else
                {
                    _smallFont.DrawString(sbatch, new Vector2(640, 440) - new Vector2(_smallFont.MeasureStringX(strNoHighScore) / 2, 0), strNoHighScore, Color.DeepSkyBlue, CyviLixG.Layer_UI);
                }

                _smallFont.DrawString(sbatch, new Vector2(640, 680) - new Vector2(_smallFont.MeasureStringX(strPressToContinue) / 2, 0), strPressToContinue, Color.White, CyviLixG.Layer_UI);

                // Same icon placement as the pause prompts, without the 6-pixel drop.
                Sprites.y_button.DrawAt(sbatch,
                    new Vector2(640, 680) - new Vector2(_smallFont.MeasureStringX(strPressToContinue) / 2, 0) + new Vector2(_smallFont.MeasureStringX(strPress), 0));
            }
        }

        #region Storage

        /// <summary>
        /// Does nothing while the guide is already showing. A player who can buy gets the
        /// marketplace; otherwise an asynchronous message box opens, and confirmwarning ends it
        /// when it closes.
        /// </summary>
        public static void DoGamePurchase(PlayerIndex gamePadIndex)
        {
            if (!Guide.IsVisible)
            {
                if (CanPlayerBuyGame(gamePadIndex))
                {
                    Guide.ShowMarketplace(gamePadIndex);
                }
                else
                {
                    Guide.BeginShowMessageBox(gamePadIndex,
                                            "Valid Xbox LIVE account Required",
                                            "Sorry! You need to be logged on to a controller with a valid Xbox LIVE account to buy this game",
                                            new[] { "Ok" }, 0, MessageBoxIcon.Warning, confirmwarning, null);
                }
            }
        }

        /// <summary>
        /// Needs a signed-in gamer on that pad who is signed in to the online service and may
        /// purchase content; each failed check returns false.
        /// </summary>
        public static bool CanPlayerBuyGame(PlayerIndex gamePadIndex)
        {
            if (Gamer.SignedInGamers[gamePadIndex] == null) return false;
            if (!Gamer.SignedInGamers[gamePadIndex].IsSignedInToLive) return false;
            if (!Gamer.SignedInGamers[gamePadIndex].Privileges.AllowPurchaseContent) return false;
            return true;
        }

        /// <summary>
        /// Completes the message box call begun in DoGamePurchase; the chosen button is not used.
        /// </summary>
        static void confirmwarning(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }

        #endregion
    }
}
