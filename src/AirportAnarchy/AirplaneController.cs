/*
 * Owns every airplane and the airplane templates, spawns planes on a countdown and resolves
 * collisions between them. Init must supply the spawn-point controller, waypoint controller and
 * content before any spawn. The explosion controller and player must be set before Update, Draw or
 * scoring run. Each Update advances explosions and active planes, then ticks the spawn timer,
 * which may add a plane built from a template and placed on a spawn waypoint. It then tests every
 * pair of active planes. Crashed planes are deactivated and stay in the list until Reset clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using CyviLix;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Text;
using StringLeakTest;

namespace AirportAnarchy
{
	/// <summary>
	/// Steuert die Klassen fuer die Flugzeugsteuerung
	/// -Flugzeugspawnpunkte
	/// -Wegpunkte
	/// -Flugzeuge
	/// </summary>
	class AirplaneController : IController
	{
		public const int TAKEOFF_VALUE = 3000;			//Wert eines Flugzeugs fuer den Abflug, sobald es beladen ist
		/// <summary>
		/// Altitude gap below which two planes are tested for collision at all.
		/// </summary>
		private const int MIN_HEIGHT_DIFF = 250;
		/// <summary>
		/// Floor that DoSpawnDecay clamps the spawn interval to.
		/// </summary>
		private const float MIN_SPAWN_DELAY = 4f;
		public const float GLOBAL_SPEED_FACTOR = 0.7f;

		public List<Airplane> airplanes;
		private Dictionary<String, AirplaneTemplate> airplaneTemplates;
		/// <summary>
		/// Seconds left until the next timed spawn; zero means the next Update spawns.
		/// </summary>
		private float nextSpawn;
		private SpawnPointController sc;
		private WaypointController wc;
		private ContentManager cm;
		private ExplosionController ec;
		public Player player;
		/// <summary>
		/// Interval loaded into nextSpawn after each spawn; SpawnDecay multiplies it at every
		/// spawn.
		/// </summary>
		private float SpawnDelay;
		private float SpawnDecay;
 
		/// <summary>
		/// Countdown text in mm:ss form, refreshed only when the shown whole second changes or a
		/// spawn resets the timer.
		/// </summary>
		public StringBuilder SpawnDelayString;

		public AirplaneController()
		{
			airplanes = new List<Airplane>();
			airplaneTemplates = new Dictionary<string,AirplaneTemplate>();
			SpawnDelayString = new StringBuilder();
			nextSpawn = 0;
			_updateSpawnDelayString();
		 
		}


        /// <summary>
        /// Empties the plane list and zeroes the timer, so the next Update spawns at once;
        /// SpawnDelay and SpawnDecay keep their values.
        /// </summary>
        public void Reset()
        {
            this.airplanes.Clear();
            this.nextSpawn = 0;
            _updateSpawnDelayString();
        }


		public void Init(SpawnPointController thesc, WaypointController thewc, ContentManager content)
		{
			this.sc = thesc;
			this.wc = thewc;
			this.cm = content;
		}

		//macht aus 40er (gruenes Flugzeug) ein Texture2D
		public static Texture2D CreateTexture(Texture2D theTex)
		{
			// Draws the texture centred in a transparent PLANESIZE square on a render target, then
			// copies the pixels into a new Texture2D so the result outlives the disposed target.
			// The offset uses integer division: with PLANESIZE 64 and a 40-pixel-wide texture, x =
			// (64-40)/2-1 = 11.
			SpriteBatch sbatch = new SpriteBatch(CyviLixG.graphics.GraphicsDevice);
			RenderTarget2D rendertarget = new RenderTarget2D(CyviLixG.graphics.GraphicsDevice, Airplane.PLANESIZE, Airplane.PLANESIZE);
			CyviLixG.graphics.GraphicsDevice.SetRenderTarget(rendertarget);
			CyviLixG.graphics.GraphicsDevice.Clear(Color.Transparent);
			sbatch.Begin();

			CyviLixG.graphics.GraphicsDevice.Clear(Color.Transparent);
			sbatch.Draw(theTex, new Vector2((Airplane.PLANESIZE-theTex.Width)/2-1, (Airplane.PLANESIZE-theTex.Height)/2-1), Color.White);
			sbatch.End();

			// Detaching the target returns drawing to the back buffer before its pixels are read.
			CyviLixG.graphics.GraphicsDevice.SetRenderTarget(null);
			Texture2D theNewTexture = new Texture2D(CyviLixG.graphics.GraphicsDevice, Airplane.PLANESIZE, Airplane.PLANESIZE);

			Color[] retVal = new Color[Airplane.PLANESIZE * Airplane.PLANESIZE];
			rendertarget.GetData(retVal);
			theNewTexture.SetData(retVal);
			sbatch.Dispose();
			rendertarget.Dispose();

			return theNewTexture;
		}

		public void ExplosionController(ExplosionController theEC)
		{
			this.ec = theEC;
		}

		public ExplosionController ExplosionController()
		{
			return this.ec;
		}

        public void SetDelayDecay(float theDelay)
        {
            this.SetDelayDecay(theDelay, 1);
        }

		/// <summary>
		/// Restarts the countdown at zero, so a plane spawns on the next Update, and sets the
		/// interval and the factor applied after each spawn. The text is refreshed before the
		/// values change, so it shows 00:00. The one-argument form uses factor 1, keeping the
		/// interval constant.
		/// </summary>
		public void SetDelayDecay(float theDelay, float theDecay)
		{
			this.nextSpawn = 0;
			_updateSpawnDelayString();
			this.SpawnDelay = theDelay;
			this.SpawnDecay = theDecay;
		}

		private void Add(Airplane obj)
		{
			this.airplanes.Add(obj);
		}

		private void Add(AirplaneTemplate obj, String label)
		{
			obj.AController = this;
			this.airplaneTemplates.Add(label, obj);
		}

		/// <summary>
		/// Airplanes go straight into the list and ignore the label. Templates are stored under the
		/// label and get a back-reference to this controller; a repeated label makes Dictionary.Add
		/// throw, and any other object type throws.
		/// </summary>
		public void Add(Object obj, String label)
		{
			if (!(obj is Airplane) &
				!(obj is AirplaneTemplate))
			{
				throw new Exception();
			}

			if (obj is Airplane)
			{
				this.Add((Airplane)obj);
			}
			else
			{
				this.Add((AirplaneTemplate)obj, label);
			}
		}

		/// <summary>
		/// Example: delay 20 with decay 0.9 gives 18, then 16.2, and so on down to the 4-second
		/// floor; a decay above 1 lengthens the interval instead.
		/// </summary>
		public void DoSpawnDecay()
		{
			SpawnDelay *= SpawnDecay;
			if (SpawnDelay < MIN_SPAWN_DELAY) { SpawnDelay = MIN_SPAWN_DELAY; }
		}

		private void _updateSpawnDelayString()
		{
			SpawnDelayString.Length = 0;
			// Whole minutes and seconds, e.g. 75.4 seconds shows as 01:15.
			SpawnDelayString.ConcatFormat("{0:00}:{1:00}", (int)(nextSpawn / 60f), (int)(nextSpawn % 60f));
		}

		private void _updateSpawnDelay(float elapsedTime)
		{
			// Refreshes the text only when the truncated value drops, e.g. 5.2 minus 0.3 gives
			// 4.9, so the integer part goes from 5 to 4.
			if ((int)this.nextSpawn > (int)(this.nextSpawn - elapsedTime))
			{
				this.nextSpawn -= elapsedTime;
				_updateSpawnDelayString();
			}
			else
			{
				this.nextSpawn -= elapsedTime;
			}
			if (this.nextSpawn <= 0)
			{
				// The interval used now is the value before decay; the decay only affects the
				// following spawn.
				this.nextSpawn = SpawnDelay;
				_updateSpawnDelayString();
				DoSpawnDecay();
				this.SpawnPlane();
			}
		}

		public void Update(float elapsedTime)
		{
			ec.Update(elapsedTime);
			// Collision is cleared after each plane moves and is set again below only for pairs
			// whose bounding rectangles overlap.
			foreach (Airplane a in this.airplanes)
			{
				if (a.Active)
				{
					a.Update(elapsedTime);
					a.Collision = false;
				}
			}
			// spawn?
			this._updateSpawnDelay(elapsedTime);

			// check collisions
			for (int i = 0; i < this.airplanes.Count; i++)
			{
				// Dots start white each frame; below they turn yellow for a bounding overlap
				// without a pixel hit and red for a crash. A plane spawned just above was not
				// moved this frame but is already tested here.
				this.airplanes[i].mDotCol = Color.White;
			}
			// Each unordered pair is tested once, since j starts at i+1: first by altitude gap,
			// then by bounding rectangles, then pixel by pixel.
			for (int i = 0; i < this.airplanes.Count; i++)
			{
				if (this.airplanes[i].Active)
				{
					for (int j = i + 1; j < this.airplanes.Count; j++)
					{
						// Plane i may have crashed into an earlier j this frame.
						if (this.airplanes[i].Active && this.airplanes[j].Active)
						{
							if (this.HeightBetween(this.airplanes[i], this.airplanes[j]) < MIN_HEIGHT_DIFF)
							{
								if (this.airplanes[i].BoundingRectangle.Intersects(this.airplanes[j].BoundingRectangle))
								{
									this.airplanes[i].Collision = true;
									this.airplanes[j].Collision = true;
									if (CheckCollision(this.airplanes[i], this.airplanes[j], false))
									{
										this.airplanes[i].mDotCol = Color.Red;
										this.airplanes[j].mDotCol = Color.Red;
										ec.Spawn(this.airplanes[i]);
										ec.Spawn(this.airplanes[j]);
										this.airplanes[i].DeActivate();
										this.airplanes[j].DeActivate();
										// The crash score is placed at the midpoint of the two
										// planes and only counts in arcade mode.
										this.AddScore(Const.CRASH, (this.airplanes[i].Position + this.airplanes[j].Position) / 2);

										// Landing sounds still playing are cut and replaced by the
										// fade-out sound.
										if (SoundFX.State("landing") == SoundState.Playing)
										{
											SoundFX.Stop("landing");
											SoundFX.Play("landing_fade");
										}
										if (SoundFX.State("landing2") == SoundState.Playing)
										{
											SoundFX.Stop("landing2");
											SoundFX.Play("landing_fade");
										}

										SoundFX.Play("explosion");

										// In endless mode a single crash ends the game.
										if (player.GetAirport().GetMode() == Menu.ENDLESS)
										{
											Game1.State = GameState.GameOver;
										}
									}
									else
									{
										// A plane already red from an earlier pair stays red.
										if (this.airplanes[i].mDotCol != Color.Red) { this.airplanes[i].mDotCol = Color.Yellow; }
										if (this.airplanes[j].mDotCol != Color.Red) { this.airplanes[j].mDotCol = Color.Yellow; }
									}
								}
							}
						}
					}
				}
			}
		}

		private float HeightBetween(Airplane a1, Airplane a2)
		{
			return Math.Abs(a1.Altitude - a2.Altitude);
		}

		/// <summary>
		/// Airborne planes may always move. A grounded plane is blocked when its nose pixels
		/// overlap the tail pixels of another active grounded plane within the altitude gap, so a
		/// plane whose nose touches another's tail waits.
		/// </summary>
		public Boolean CanMove(Airplane plane)
		{
			if (plane.IsInAir) return true;
			foreach (Airplane a in this.airplanes)
			{
				if (a != plane && a.Active && !a.IsInAir)
				{
					if (HeightBetween(plane, a) < MIN_HEIGHT_DIFF)
					{
						if (plane.BoundingRectangle.Intersects(a.BoundingRectangle))
						{
							if (CheckCollision(plane, a, true))
							{
								return false;
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Outside arcade mode the score is dropped and no floating number is shown.
		/// </summary>
		public void AddScore(int theScore, Vector2 thePos)
		{
			if (player.GetAirport().GetMode() == Menu.ARCADE)
			{
				player.AddScore(theScore);
				Floater.Add(theScore, thePos);
			}
		}

		public void Draw(SpriteBatch sbatch)
		{
			foreach (Airplane a in this.airplanes)
			{
				if (a.Active)
				{
					a.Draw(sbatch);
				}
			}

			// Explosions are drawn after the planes.
			ec.Draw(sbatch);
		}

		//Fliegen fuer den Arcade - Start spawnen!
		public void SpawnArcadeStartPlanes()
		{
			// Each arcade start spawn gets a plane, and the waypoint under its label is marked not
			// free in the allocator.
			List<SpawnPoint> l = sc.GetArcadeStartSpawns();
			for (int i = 0; i < l.Count(); i++)
			{
				SpawnPlane(l[i]);
				wc.MarkWaypointNotFreeInAllocator(l[i].Label);
			}
		}

		public void SpawnPlane()
		{
			this.SpawnPlane(sc.NextSpawn());
		}

		private void SpawnPlane(SpawnPoint sp)
		{
			// The template lookup throws if no template was added under the spawn point's
			// AirplaneType. The plane starts on the spawn waypoint, heads for that waypoint's
			// NextWaypoint and has the spawn waypoint's flags applied.
			Airplane ap = new Airplane(airplaneTemplates[sp.AirplaneType], sp.Value);
			ap.LoadContent(cm, null);
			ap.centreOrigin();
			ap.wc = wc;
			ap.Destination = wc.waypoints[wc.waypoints[sp.Label].NextWaypoint];
			ap.Position = wc.waypoints[sp.Label].Position;
			ap.Heading = ap.getWaypointDirection();
			wc.waypoints[sp.Label].doFlags(ap);
			// Landed spawns wait on the ground for the player with ground speed, and may neither
			// turn a full circle nor change speed.
			if (sp.IsLanded)
			{
				ap.SetLoadingStateWaitingForPlayer();
				ap.InitGroundSpeed();
				ap.UpdateHeading(0);
				ap.SetCan360(false);
				ap.SetCanChangeSpeed(false);
			}
			ap.Active = true;
			ap.SetPosition(ap.Position);
			this.airplanes.Add(ap);
		}

		public static bool CheckCollision(Airplane spr1, Airplane spr2, Boolean noseOnly)
		{
			// Each transform moves the sprite origin to zero, rotates, scales and translates to
			// the position, so both pixel arrays are compared in world space.
			Matrix transform1 =
				Matrix.CreateTranslation(-spr1.Origin.X, -spr1.Origin.Y, 0) *
				Matrix.CreateRotationZ(spr1.GetRotation()) *
				Matrix.CreateScale(spr1.Scale) *
				Matrix.CreateTranslation(spr1.Position.X, spr1.Position.Y, 0);
			Matrix transform2 =
				Matrix.CreateTranslation(-spr2.Origin.X, -spr2.Origin.Y, 0) *
				Matrix.CreateRotationZ(spr2.GetRotation()) *
				Matrix.CreateScale(spr2.Scale) *
				Matrix.CreateTranslation(spr2.Position.X, spr2.Position.Y, 0);
			// With noseOnly set, only spr1's nose pixels are tested against spr2's tail pixels, so
			// the result depends on argument order.
			if (!noseOnly)
			{
				return CollisionHelper.TexturesCollide(spr1.CollisionArray(), transform1,
														spr2.CollisionArray(), transform2);
			}
			else
			{
				return CollisionHelper.TexturesCollide(spr1.NoseArray(), transform1,
														spr2.TailArray(), transform2);
			}
		}
	}
}
