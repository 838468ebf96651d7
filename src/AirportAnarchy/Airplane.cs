/*
 * Simulates one aircraft each frame. It steers toward a destination waypoint, moves a distance
 * scaled to the frame time, and eases speed and altitude over each leg. On arrival it moves on to
 * the next waypoint, or to a free allocator slot. Update picks one mode per frame: a 360 turn, the
 * timed ground loading cycle, turning in place while waiting for line-up or take-off clearance, or
 * normal movement. Flags set through the public setters and by the waypoint's doFlags decide which
 * mode runs and which status text shows. Draw lifts the sprite by altitude, adds a shadow, an
 * offscreen marker and a loading progress bar.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

using Microsoft.Xna.Framework.Input;
using CyviLix;


namespace AirportAnarchy {
    class Airplane : Sprite {
        /// <summary>
        /// Player speed limits, as percentages of maxSpeed, since speed 100 means flying at exactly
        /// maxSpeed.
        /// </summary>
        private const float SPEEDUP = 110f;
        private const float SLOWDOWN = 90f;
        public const int PLANESIZE = 40;
        /// <summary>
        /// Length of each loading stage, counted in the same units as elapsedTime.
        /// </summary>
        private const float LOADING_TIMER = 5f;
       
        /// <summary>
        /// Wrapped into 0..2 PI after each turn; 0 moves the plane toward -X and PI/2 toward +Y,
        /// the same convention getWaypointDirection returns.
        /// </summary>
        public double Heading; // Radians
        public Waypoint Destination;
        public float Altitude;
        /// <summary>
        /// Altitude endpoints interpolated over the leg from _lastPosition to Destination;
        /// ResetFlags snaps Altitude to _endAltitude on arrival.
        /// </summary>
        private float _startAltitude;
        private float _endAltitude;
        public bool IsChangeAltitude;

        public bool IsChangeSpeed;
        public bool IsInAir;
        public bool SetInAirAfterTurn;
        public bool WaitUntilFacingWaypoint;
        public bool IsWaitingForWaypoint;
        private bool _canChangeRunway;


         /// <summary>
         /// Airborne speed as a percentage of maxSpeed; Speed() turns it into distance per frame.
         /// </summary>
         private float speed;
        private float targetSpeed;
        /// <summary>
        /// When zero, Update eases speed by distance along the leg; when positive, speed steps
        /// toward targetSpeed at this rate instead.
        /// </summary>
        private float speedRateOfChange;
        private float _startSpeed;
        private float _endSpeed;
        /// <summary>
        /// Where the previous waypoint was reached, so the start of the current leg for speed and
        /// altitude interpolation; it is the zero vector until the first arrival.
        /// </summary>
        private Vector2 _lastPosition;
        public float maxSpeed;
        /// <summary>
        /// An absolute distance per frame, not a percentage; used unchanged whenever IsInAir is
        /// false.
        /// </summary>
        public float groundSpeed;

        public WaypointController wc;
        private double maxTurn;
        private bool _hasTurned;
        private AirplaneTemplate _apt;

        private Boolean can360;
        private Turn360 _turn360;
	    /// <summary>
	    /// Unsigned angle covered so far in the current 360 turn; it finishes when this reaches 2
	    /// PI.
	    /// </summary>
	    private double _turned360;
	    private Boolean canChangeSpeed;
	    private Boolean canAbort;
	    private Boolean isAborted;
	    
	    private Boolean isLoading;
	    private float loadingTimer;
	    private LoadingState loadingState;
	    private Boolean canSetTakeOff;
	    private Boolean canTakeOff;
	    private Boolean canLineUp;
	    private Boolean needLineUp;
	    private Boolean needTakeOff;
	    private Boolean passThrough;
	    private Boolean playedWaypointSoundFX;

        private String _id;
        private String _fullname;
        private String _status;
	    /// <summary>
	    /// Points this plane will award; it drains by 10 per unit of elapsed time and never goes
	    /// below zero.
	    /// </summary>
	    private float value;

        private readonly string strOnApproach = "On Approach";
        private  readonly string strRefueling = "Refueling";
        private  readonly string strLoadingPassengers = "Loading Passengers";
        private  readonly string strUnloadingPassengers = "Unloading Passengers";
        private  readonly string strPassingThrough = "Passing Through";
        private  readonly string strTaxiingRunway = "Taxiing to Runway";
        private  readonly string strClearedTakeoff = "Cleared for takeoff";
        private  readonly string strLandingAborted = "** Landing Aborted **";
        private  readonly string strWaitingToTakeoff = "Waiting to takeoff";
        private  readonly string strWaitingToLineup = "Waiting to line up";
        private  readonly string strLiningRunway = "Lining up on runway";
        private  readonly string strChangingRunway = "Changing Runway";
        private  readonly string strTurning360Left = "Turning 360 Left";
        private  readonly string strTurning360Right = "Turning 360 Right";
        private  readonly string strWaitingToTaxi = "Waiting to taxi";

        public enum LoadingState : int {
            UnloadingPassengers, 
            Refuelling,
            LoadingPassengers,
            WaitingForPlayer
        }

        public enum Turn360 : int {
            None,
            Left,
            Right
        }
        /// <summary>
        /// Starts airborne at the default altitude and 100 percent speed, with the status On
        /// Approach and the next ID from the pool. Destination and wc are not set here and must be
        /// assigned before the first Update.
        /// </summary>
        public Airplane(AirplaneTemplate apt, int theValue) {
            maxSpeed = apt.maxSpeed;
            targetSpeed = 100;
            speed = 100;
            speedRateOfChange = 0f;
            maxTurn = apt.maxTurn;
            this.Depth = 0.5f;
            

            _apt = apt;
            
            SetTexture(apt.Texture);
            Altitude = CyviLixG.DefaultAltitude;
            IsChangeAltitude = false;
            groundSpeed = CyviLixG.GroundSpeed;
            IsInAir = true;
            WaitUntilFacingWaypoint = false;
            _hasTurned = false;
            SetInAirAfterTurn = false;
            IsWaitingForWaypoint = false;
            _id = UniqueID.GetNextID();
            _fullname = apt.Airline + " " + _id;
            can360 = true;
            _turn360 = Turn360.None;
            canChangeSpeed = true;
            canAbort = false;
            isAborted = false;
            isLoading = false;
            _status = strOnApproach;
            canSetTakeOff = false;
            canTakeOff = false;
            canLineUp = false;
            needLineUp = false;
            value = theValue;
            passThrough = false;
            playedWaypointSoundFX = false;

        }
        /// <summary>
        /// Distance moved this frame, scaled so 60 frames make one unit of elapsed time. Example:
        /// maxSpeed 2, speed 100 and elapsedTime 1/60 give 2 * 1 * 1 = 2.
        /// </summary>
        public double Speed(float elapsedTime) {
	        if (IsInAir) {
		        return ( maxSpeed * speed/100 ) * ( elapsedTime * 60 );
	        }
	        return groundSpeed * ( elapsedTime * 60 );
        }

        public string ID() {
	        return _id;
        }
        /// <summary>
        /// Also scales turning, because UpdateHeading multiplies this by Speed(), so the turn per
        /// frame grows with the distance flown.
        /// </summary>
        public double MaxTurn() {
	        if (!IsInAir) {
		        return CyviLixG.GroundTurn;       // Cheat taxiing
		    }
	        return maxTurn;
        }

        /// <summary>
        /// Result lies in 0..2 PI. Example: a destination straight below (+Y) gives Atan2(positive,
        /// 0) = PI/2.
        /// </summary>
        public double getWaypointDirection() {
	        // Get direction from plane position to next waypoint position.
	        double direction = Math.Atan2( -Position.Y + Destination.Position.Y,
				                         Position.X - Destination.Position.X);
	        // Atan2 returns -PI..PI; adding 2 PI moves the negative half into the same 0..2 PI
	        // range as Heading.
	        direction += direction < 0 ? 2 * Math.PI : 0;

	        return direction;
        }

        public Boolean isAtWaypoint(float elapsedTime) {
            
	        // The tolerance is this frame's step, and at least one unit, so a fast plane can't
	        // step past the waypoint without matching.
	        if ( Math.Abs(Vector2.Distance(Position, Destination.Position)) < Math.Max(Waypoint.WAYPOINT_RADIUS, Speed(elapsedTime))){
                return true;
            }
	        return false;
        }
        public void SetChangeAltitude(float theStartAltitude, float theEndAltitude) {
        	this.IsChangeAltitude = true;
	        this._startAltitude = theStartAltitude;
	        this._endAltitude = theEndAltitude;	
        }

        /// <summary>
        /// Sets _hasTurned whenever the heading changed, which Update uses to tell when the plane
        /// already faces its waypoint.
        /// </summary>
        public void UpdateHeading(float elapsedTime) {
	        _hasTurned = false;
	        double targetHeading = getWaypointDirection();
	        double difference = Math.Abs(Heading - targetHeading);

	        // Special case near 360
	        if (difference > Math.PI) {
		        if (Heading > targetHeading) {
			        targetHeading += (Math.PI + Math.PI);
		        } else {
			        Heading += (Math.PI + Math.PI);
		        }
		        difference = Math.Abs(Heading - targetHeading);
	        }
	        // End 360 Special case

	        if ( Heading != targetHeading ) {
		        // Within one MaxTurn of the target the heading snaps to it; otherwise it steps by
		        // MaxTurn times this frame's distance toward the target.
		        if (difference <= MaxTurn()) {
			        this._hasTurned = true;
			        Heading = targetHeading;
		        }
		        else {
                    this._hasTurned = true;
			        Heading += ( Heading > targetHeading ? -MaxTurn() : MaxTurn()) * Speed(elapsedTime);
		        }
	        }
	        // Special case near 360
	        if ( Heading > (Math.PI+Math.PI) ) {
		        Heading -= (Math.PI+Math.PI);
	        } else if (Heading < 0) {
		        Heading += (Math.PI+Math.PI);
	        }
	        // end special case
	        SetRotation((float) (Math.PI + Math.PI - Heading - Math.PI/2));
	    }
        public void UpdateHeading360(float elapsedTime) {
            
	        // On the last step the remaining angle (negative after an overshoot) is applied as it
	        // is, so the whole turn comes to exactly 2 PI; the turn is recorded as complete
	        // and the 360 mode is cleared. Left adds to Heading and right subtracts.
	        if (( Math.PI+Math.PI) - _turned360 < MaxTurn()) {
		        Heading += (Math.PI+Math.PI - _turned360) * ( _turn360 == Turn360.Left ? 1 : -1 );
		        _turned360 = (Math.PI+Math.PI);
		        Set360Turn(Turn360.None);
	        } else {
		        // Left turns add to Heading and right turns subtract, but _turned360 always grows,
		        // so the end test works either way.
		        Heading += MaxTurn() * ( _turn360 == Turn360.Left ? 1 : -1 ) * Speed(elapsedTime);
		        _turned360 += MaxTurn() * Speed(elapsedTime);
	        }
	        // Special case near 360
	        if ( Heading > (Math.PI+Math.PI) ) {
		        Heading -= (Math.PI+Math.PI);
	        } else if (Heading < 0) {
		        Heading += (Math.PI+Math.PI);
	        }
	        // end special case
	        SetRotation((float) (Math.PI + Math.PI - Heading - Math.PI/2));
        }

        /// <summary>
        /// Runs on arriving at a waypoint, before doFlags. It finishes any altitude or speed change
        /// at its exact end value, so the next leg starts from it, and re-arms the waypoint sound.
        /// </summary>
        public void ResetFlags() {
	        if (IsChangeAltitude) {
                Altitude = _endAltitude;
		        IsChangeAltitude = false;
	        }
	        if (IsChangeSpeed) {
		        speed = _endSpeed;
		        IsChangeSpeed = false;
	        }
            playedWaypointSoundFX = false;
        }
        public void SetSpeedChange(float theSpeed) {
	        SetSpeedChange( theSpeed, true );
        }
        public String FullName() {
	        return this._fullname;
        }
        /// <summary>
        /// Clearing speedRateOfChange selects the distance-based easing in Update. An absolute
        /// speed is turned into a percentage: theSpeed 3 with maxSpeed 2 gives 150.
        /// </summary>
        public void SetSpeedChange(float theSpeed, Boolean isPercentage) {
	        this.speedRateOfChange = 0;
	        this._startSpeed =   this.speed;
            this._endSpeed = isPercentage ? theSpeed : (float)(theSpeed / this.maxSpeed * 100);
            this.IsChangeSpeed = true;
        }

        /// <summary>
        /// Expresses groundSpeed as a percentage of maxSpeed; for example groundSpeed 1 and
        /// maxSpeed 4 give 25.
        /// </summary>
        public void InitGroundSpeed() {
	        speed = groundSpeed / maxSpeed * 100;
        }
        public override void Update(float elapsedTime) {
             //Handle player scoring
	        value -= value > elapsedTime * 10 ? elapsedTime * 10 : value;

	        // The branches exclude each other. A 360 turn moves along the heading, ignoring the
	        // waypoint and the CanMove check, and skips arrival handling.
	        if (_turn360 != Turn360.None) {
		        UpdateHeading360(elapsedTime);
		        SetPosition( Position +
                                  new Vector2(
                                         (float)(-Math.Cos(this.Heading) * this.Speed(elapsedTime)),
				                         (float)( Math.Sin(this.Heading) * this.Speed(elapsedTime))));
	        } else if (isLoading) {
		        // Each stage lasts LOADING_TIMER: unloading, then refuelling, then loading. The
		        // last step awards the remaining value, counts the flight and resets value for
		        // take-off. WaitingForPlayer holds until SetLoading(false), and the plane does not
		        // move meanwhile.
		        if (loadingState != LoadingState.WaitingForPlayer) {
			        loadingTimer += elapsedTime;

			        if (loadingTimer > LOADING_TIMER) {
				        loadingTimer = 0;
				        if (loadingState == LoadingState.UnloadingPassengers) {
					        loadingState = LoadingState.Refuelling;
					        _status = strRefueling;
				        } else if (loadingState == LoadingState.Refuelling) {
					        loadingState = LoadingState.LoadingPassengers;
					        _status = strLoadingPassengers;
				        } else if (loadingState == LoadingState.LoadingPassengers) {
					        loadingState = LoadingState.WaitingForPlayer;
					        _status = strWaitingToTaxi;
					        AddScore((int)(value));
					        AddCompleteFlight();
					        value = AirplaneController.TAKEOFF_VALUE;
					        SoundFX.Play("ready");
				        }
			        }
		        }
	        } else if (needLineUp && !CanLineup()) {
                UpdateHeading(elapsedTime);
            } else if (needTakeOff && !CanTakeOff()) {
		        UpdateHeading(elapsedTime);
	        }else {
		        UpdateHeading(elapsedTime);
		        // When a plane must face its waypoint first, it stays put until UpdateHeading
		        // reports no turn. Only then may it become airborne.
		        if (WaitUntilFacingWaypoint & !_hasTurned) {
			        WaitUntilFacingWaypoint = false;
			        if (SetInAirAfterTurn) {
				        SetInAirAfterTurn = false;
				        IsInAir = true;
			        }
		        } else if (!WaitUntilFacingWaypoint) {
			        // A plane waiting for an allocator slot keeps flying if airborne but holds
			        // still on the ground.
			        if (!IsWaitingForWaypoint || IsInAir) {    // keep in the air waiting for next waypoint
                        Vector2 oldPosition = this.Position;

				        SetPosition(this.Position +
                                    new Vector2(
					                    (float)(-Math.Cos(this.Heading) * this.Speed(elapsedTime)),
					                    (float)( Math.Sin(this.Heading) * this.Speed(elapsedTime))));


				        // If the controller refuses the move, the old position is restored; the
				        // new heading from this frame stays.
				        if (!_apt.AController.CanMove(this)) {
					        SetPosition(oldPosition);
				        }
			        }
		        }
		        if (this.IsChangeSpeed) {
			        // Rate path: speed moves toward targetSpeed by speedRateOfChange per 60
			        // frames, and the change ends only when the two are equal.
			        if (this.speedRateOfChange > 0) {
				        float rateModifier = this.speedRateOfChange / 60 * ( elapsedTime * 60 );
				        this.speed =
					        this.targetSpeed > this.speed ? this.speed + rateModifier : this.speed - rateModifier;
                        MathHelper.Clamp(this.speed, MathHelper.Min(this.speed, this.targetSpeed),  MathHelper.Max(this.speed, this.targetSpeed));
				        if (this.speed == this.targetSpeed) {
					        this.IsChangeSpeed = false;
				        }
			        } else {
				        
				        // Distance path: speed goes from _startSpeed at the leg start to _endSpeed
				        // at the waypoint. Example: start 100, end 50, half the leg left gives
				        // Lerp(50, 100, 0.5) = 75.
				        float totalDistance = Math.Abs(Vector2.Distance(_lastPosition, Destination.Position));
				        float distanceLeft = Math.Abs(Vector2.Distance(this.Position, this.Destination.Position));
					    this.speed = MathHelper.Lerp(this._endSpeed, this._startSpeed, distanceLeft / totalDistance);
			        }
		        }
		        // After an abort the plane climbs at AbortAltitudeRate and is capped at the
		        // default altitude, instead of following the leg's altitude change.
		        if (this.isAborted) {
			        if (this.Altitude != CyviLixG.DefaultAltitude) {
                        double delta = CyviLixG.AbortAltitudeRate * elapsedTime;
				        this.Altitude = this.Altitude + delta > CyviLixG.DefaultAltitude ? CyviLixG.DefaultAltitude : this.Altitude + (float)delta;
			        }
		        } else if (this.IsChangeAltitude) {
			        float totalDistance = Math.Abs(Vector2.Distance(_lastPosition, Destination.Position));
                    float distanceLeft = Math.Abs(Vector2.Distance(Position, Destination.Position));

                    // Linear in the distance covered: start 100, end 0, with 75 percent of the leg
                    // covered gives 100 + 0.75 * -100 = 25.
                    this.Altitude = this._startAltitude + (( (totalDistance - distanceLeft) / totalDistance) * (this._endAltitude - this._startAltitude));
		        }
                // Plays the waypoint's sound once per leg, when the estimated time to arrive falls
                // to SoundFXTime; ResetFlags re-arms it.
                if (!playedWaypointSoundFX && Destination.SoundFX != "" && Destination.SoundFXTime > 0 && TimeToWaypoint() <= Destination.SoundFXTime) {
                    SoundFX.Play(Destination.SoundFX);
                    playedWaypointSoundFX = true;
                }
		        if (this.isAtWaypoint(elapsedTime)) {
			        // While waiting for a free slot this bookkeeping is skipped, so the leg start,
			        // flag changes and slot release are not repeated each frame.
			        if (!this.IsWaitingForWaypoint) {
				        this._lastPosition = this.Position;
				        this.ResetFlags();
				        this.Destination.doFlags(this);
				        // Frees the allocator slot this waypoint names, so another plane can claim
				        // it.
				        if (this.Destination.ClearAllocator != null && this.Destination.ClearAllocatorDestination != null) {
					        this.wc.allocators[this.Destination.ClearAllocator].destinations[this.Destination.ClearAllocatorDestination].isFree = true;
				        }
			        }
			        // A plain waypoint links to the next by name. An allocator hands out a free
			        // spot, and null keeps the current Destination and marks the plane waiting, to
			        // retry next frame.
			        if (this.Destination.Allocator == null) {
				        this.Destination = this.wc.waypoints[this.Destination.NextWaypoint];
			        } else {
				        String waypoint = this.wc.allocators[this.Destination.Allocator].NextFreeSpot();
				        if (waypoint == null) {
					        this.IsWaitingForWaypoint = true;
				        } else {
					        this.Destination.doFlags(this);
					        this.Destination = this.wc.waypoints[waypoint];
					        this.IsWaitingForWaypoint = false;
				        }
			        }
		        }
	        }
	        // Higher planes get a larger depth, by Layer_SubInc per unit of altitude, so the draw
	        // order follows altitude.
	        this.Depth = CyviLixG.Layer_Airplane + this.Altitude * CyviLixG.Layer_SubInc;
        }
        /// <summary>
        /// Speed(1.0f) is the distance per unit of time, so for example 120 units left at 120 per
        /// unit gives 1.
        /// </summary>
        public float TimeToWaypoint() {
	        return (float)(Math.Abs(Vector2.Distance(this.Position, this.Destination.Position)) / this.Speed(1.0f));
        }

        public override void Draw(SpriteBatch theSpriteBatch) {
	        // The sprite is raised by 10 pixels at default altitude, in proportion to altitude.
	        DrawAt(theSpriteBatch, Position + new Vector2(0, -10 * Altitude / CyviLixG.DefaultAltitude));
	        // The shadow is offset by the shadow steps scaled by altitude. Its depth strips the
	        // altitude term back out of Depth and drops a tiny bit more, so it sits just below a
	        // grounded plane's layer.
	        theSpriteBatch.Draw(this.mTexture, 
			        Position + new Vector2(CyviLixG.XShadowStep * Altitude / CyviLixG.DefaultAltitude, CyviLixG.YShadowStep * Altitude / CyviLixG.DefaultAltitude) + new Vector2(0, -10 * Altitude / CyviLixG.DefaultAltitude),
			        null, Color.Black, Rotation, 
				        Origin, Scale, SpriteEffects.None, Depth - Altitude * CyviLixG.Layer_SubInc  - 0.0000001f);
	        	
	        if (this.Debug) {
		        theSpriteBatch.Draw(_apt.NoseMap, this.Position, Viewport,
										        this.Col, this.Rotation, this.Origin, this.Scale,
										        SpriteEffects.None, this.Depth + CyviLixG.Layer_Inc);

                theSpriteBatch.Draw(_apt.TailMap, this.Position, Viewport,
										        this.Col, this.Rotation, this.Origin, this.Scale,
										        SpriteEffects.None, this.Depth + CyviLixG.Layer_Inc);
	        }

	        // A plane outside the visible area gets an offscreen marker instead, with its position
	        // clamped to 16..1264 by 16..704.
	        if ( Position.X > -14  && Position.X < 1294 && 
				        Position.Y > -4 && Position.Y < 744) {
	        } else {
                Vector2 pos = Position + new Vector2(0, -10 * Altitude / CyviLixG.DefaultAltitude);
                pos.X = MathHelper.Clamp(pos.X, 16, 1264);
                pos.Y = MathHelper.Clamp(pos.Y, 16, 704);
		        Sprites.airplaneOffscreen.DrawAt(theSpriteBatch, pos);
	        }
	        // The bar is 32 pixels at full, with width loadingTimer * 32 / LOADING_TIMER; 2.5 of 5
	        // gives 16. Its colour marks the stage.
	        if (this.isLoading) {
		        switch(this.loadingState) {
			        case LoadingState.UnloadingPassengers : 
    			        theSpriteBatch.Draw(Sprites.dot, Position + new Vector2(-32 / 2, 14),
    					        new Rectangle(0,0, (int)(this.loadingTimer * 32f / LOADING_TIMER), 3),
    					        Color.Red, 0 , new Vector2(0,0) , 1 , SpriteEffects.None, this.Depth + CyviLixG.Layer_SubInc);
				        break;
			        case LoadingState.Refuelling :
				        theSpriteBatch.Draw(Sprites.dot, Position + new Vector2(-32 / 2, 14),
					         new Rectangle(0,0, (int)(this.loadingTimer * 32f / LOADING_TIMER), 3),
					         Color.Yellow, 0 , new Vector2(0,0) , 1 , SpriteEffects.None, this.Depth + CyviLixG.Layer_SubInc);
				        break;
			        case LoadingState.LoadingPassengers :
				        theSpriteBatch.Draw(Sprites.dot, Position + new Vector2(-32 / 2, 14),
					        new Rectangle(0,0, (int)(this.loadingTimer * 32f / LOADING_TIMER), 3),
					        Color.Green, 0 , new Vector2(0,0) , 1 , SpriteEffects.None, this.Depth + CyviLixG.Layer_SubInc);
				        break;
			        case LoadingState.WaitingForPlayer :
				        theSpriteBatch.Draw(Sprites.passengersLoaded, Position + new Vector2(-32/2, -32/2), null, 
					        Color.White, 0,
					        new Vector2(0,0), 0.5f, SpriteEffects.None, Depth + CyviLixG.Layer_SubInc);
				        break;
		        }
	        }
        }

        /// <summary>
        /// Frees the slot the current destination names and returns the ID to the pool for later
        /// planes.
        /// </summary>
        public void DeActivate() {
	        if (Destination.ClearAllocator != null && Destination.ClearAllocatorDestination != null) {
		        wc.allocators[Destination.ClearAllocator].destinations[Destination.ClearAllocatorDestination].isFree = true;
	        }
	        UniqueID.ReturnID(_id);
	        Active = false;
        }
        /// <summary>
        /// Restarts the angle count. Clearing the turn restores status by priority: passing
        /// through, then aborted, then on approach.
        /// </summary>
        public void Set360Turn(Turn360 theTurn) {
	        _turn360 = theTurn;
	        _turned360 = 0;
	        if (theTurn == Turn360.Left) {
                _status = strTurning360Left;
	        }
	        else if (theTurn == Turn360.Right) {
                _status = strTurning360Right;
	        }
	        else if (passThrough) {
                _status = strPassingThrough;
	        }
	        else if (isAborted) {
                _status = strLandingAborted;
	        }
	        else {
                _status = strOnApproach;
	        }
        }
        /// <summary>
        /// Blocked while a 360 turn is already running.
        /// </summary>
        public Boolean Can360() {
	        return can360 & _turn360 == Turn360.None;
        }
        public void SetCan360(Boolean theVal) {
	        can360 = theVal;
        }
        /// <summary>
        /// Puts the plane straight into the ready-to-taxi state on the ground, skipping the three
        /// timed loading stages.
        /// </summary>
        public void SetLoadingStateWaitingForPlayer() {
	        loadingState = LoadingState.WaitingForPlayer;
	        _status = strWaitingToTaxi;
	        value = AirplaneController.TAKEOFF_VALUE;
	        isLoading = true;
	        Altitude = 0;
	        IsInAir = false;
        }
        public void SetLoading(Boolean theval) {
	        isLoading = theval;
	        if ( theval ) {
		        loadingState = LoadingState.UnloadingPassengers;
                loadingTimer = 0;
		        _status = strUnloadingPassengers;
	        } else {
		        _status = strTaxiingRunway;
	        }
        }
        public Boolean IsLoaded() {
            return isLoading && loadingState == LoadingState.WaitingForPlayer;
        }
        public Boolean CanSpeedUp() {
	        return canChangeSpeed && speed < SPEEDUP;
        }
        public Boolean CanSlowDown() {
	        return canChangeSpeed && speed > SLOWDOWN;
        }
        /// <summary>
        /// Steps of two: 90 goes to 100 and 100 goes to 110. The change is applied at once, not
        /// eased.
        /// </summary>
        public void PlayerSpeedUp() {
	        speed = speed < 100 ? 100 : SPEEDUP;
        }
        /// <summary>
        /// Mirror of PlayerSpeedUp: 110 goes to 100 and 100 goes to 90.
        /// </summary>
        public void PlayerSlowDown() {
	        speed = speed > 100 ? 100 : SLOWDOWN;
        }
        public void SetCanChangeSpeed(Boolean theVal) {
	        canChangeSpeed = theVal;
        }
        public void SetCanAbort(Boolean theval) {
	        this.canAbort = theval;
        }
        /// <summary>
        /// Requires a special waypoint, because AbortLanding and ChangeRunway both jump to it.
        /// </summary>
        public Boolean CanAbort() {
	        return canAbort && Destination.SpecialWaypoint != null;
        }
        public String GetLandingSound() {
            return Destination.SoundFX;
        }
        public void ChangeRunway() {
            Destination = wc.waypoints[Destination.SpecialWaypoint];
            _canChangeRunway = false;
            _status = strChangingRunway;
        }
        /// <summary>
        /// Applies the abort score, and in endless mode several spawn-decay calls. It then
        /// redirects to the special waypoint; isAborted makes Update climb back to the default
        /// altitude.
        /// </summary>
        public void AbortLanding() {
	        AddScore(Const.ABORT_LANDING);
	        if (_apt.AController.player.GetAirport().GetMode() == Menu.ENDLESS) {
		        for (int i = 0; i < Const.ABORT_LANDING_PENALTY_COUNT; i++) {
			        _apt.AController.DoSpawnDecay();
		        }
	        }
	        this.Destination = wc.waypoints[Destination.SpecialWaypoint];
	        _endAltitude = CyviLixG.DefaultAltitude;
	        isAborted = true;
	        _status = strLandingAborted;
        }
        public void IsAborted(Boolean thevalue) {
            isAborted = thevalue;
        }
        public String Status() {
            return this._status;
        }

        /// <summary>
        /// The waiting status is shown only when line-up clearance is not already given.
        /// </summary>
        public void SetNeedLineup(Boolean theval) {
	        needLineUp = theval;
	        if (theval && !CanLineup()) {
		        _status = strWaitingToLineup;
	        }
        }

        public Boolean NeedLineup() {
	        return needLineUp;
        }
        public void SetNeedTakeOff(Boolean theval) {
	        needTakeOff = theval;
	        if (theval && !CanTakeOff()) {
		        _status = strWaitingToTakeoff;
	        }
        }
        public Boolean NeedTakeOff() {
	        return needTakeOff;
        }
        public void SetCanSetTakeoff(Boolean theval) {
	        canSetTakeOff = theval;
        }
        /// <summary>
        /// canSetTakeOff gates both clearances; these flags also decide whether Update holds the
        /// plane in place.
        /// </summary>
        public Boolean CanLineup() {
	        return canSetTakeOff && canLineUp;
        }
        public void CanLineup(Boolean theval) {
	        canLineUp = theval;
	        if (theval) {
		        _status = strLiningRunway;
	        }
        }
        public Boolean CanSetLineup() {
	        return canSetTakeOff && !canLineUp && !canTakeOff;
        }
        public Boolean CanTakeOff() {
	        return canSetTakeOff && canTakeOff;
        }
        /// <summary>
        /// Take-off clearance also marks line-up as done, so CanLineup becomes true too.
        /// </summary>
        public void CanTakeOff(Boolean theval) {
	        canTakeOff = theval;
	        if (theval) {
		        _status = strClearedTakeoff;
		        this.canLineUp = true;
	        }
        }
        public Boolean CanSetTakeOff() {
	        return canSetTakeOff && !canTakeOff;
        }
        public void Status(String theString) {
            _status = theString;
        }
        public void SetPassThrough(Boolean theVal) {
	        passThrough = theVal;
	        if (passThrough) {
		        Status(strPassingThrough);
	        }
        }
        public Color[][] CollisionArray() {
	        return _apt.CollisionArray;
        }
        public Color[][] NoseArray() {
	        return _apt.NoseArray;
        }

        public Color[][] TailArray() {
	        return _apt.TailArray;
        }
        public void AddScore() {
	        AddScore((int)value);
        }
        /// <summary>
        /// Scores apply only in arcade mode, and scores from 0 to 999 are raised to 1000 (250
        /// becomes 1000). The sound is skipped for the loading award, which sets the
        /// waiting-to-taxi status first and plays its own sound.
        /// </summary>
        public void AddScore(int theScore) {
	        if (_apt.AController.player.GetAirport().GetMode() == Menu.ARCADE) {
		        if (theScore >= 0 && theScore < 1000) {
			        theScore = 1000;
		        }
		        Floater.Add(theScore, Position + new Vector2(0, -10 * Altitude / CyviLixG.DefaultAltitude));
		        _apt.AController.player.AddScore(theScore);
		        if (theScore > 0 && _status != strWaitingToTaxi) {
                    SoundFX.Play("scoreup");
		        }
	        }
        }
        public void SetCanChangeRunway(Boolean theVal) {
	        _canChangeRunway = theVal;
        }
        /// <summary>
        /// Also needs Can360, so it is refused during a 360 turn.
        /// </summary>
        public Boolean CanChangeRunway() {
	        return _canChangeRunway && Can360();
        }
        public void AddCompleteFlight() {
	        _apt.AController.player.AddCompleteFlight();
        }
        public Airport Airport() {
	        return _apt.AController.player.GetAirport();
        }
    }

}
