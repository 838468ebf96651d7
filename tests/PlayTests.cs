/*
 * Plays the game through the shared GameFixture. Each test starts a mode from the title menu with
 * the pad. It then either drives the simulation directly inside Do/Get, stepping Player.Update at
 * a fixed 1/60 s through RunUntil, or presses keys so the real frame loop reads them. Helpers
 * clear the sky and hold back spawns so a single plane can be followed. ScoreOf and TimerOf read
 * Player's private scoreString and timer by reflection. A RunUntil loop inside a Do action runs
 * within one Driver.Update, so the game's own frames wait until it returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CyviLix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AirportAnarchy.Tests
{
    /// <summary>
    /// Shares the one GameFixture with the other classes of the "game" collection, and the assembly
    /// attribute runs them one at a time, so each test begins from whatever state the previous one
    /// left.
    /// </summary>
    [Collection("game")]
    public class PlayTests
    {
        /// <summary>
        /// One frame at 60 fps, passed as elapsed seconds to Player.Update and
        /// AirplaneController.Update; a limit of 20000 steps is therefore about 333 seconds of game
        /// time.
        /// </summary>
        const float STEP = 1.0f / 60.0f;
        readonly GameFixture game;
        public PlayTests(GameFixture theGame) { game = theGame; }

        /// <summary>Runs the player's update (airport, planes, timer) until the condition holds.</summary>
        static int RunUntil(Player player, Func<bool> theCondition, int theLimit)
        {
            int steps = 0;
            // The condition is checked before every step, so one that already holds costs zero
            // steps, and the return value is the number of updates it took.
            while (!theCondition() && steps < theLimit)
            {
                player.Update(STEP);
                steps++;
            }
            // On a timeout the message lists the game state and, for every plane, its status,
            // position, active flag and destination label.
            Assert.True(theCondition(), "not reached in " + theLimit + " steps " + Game1.State + " " + string.Join(";", player.GetAirport().AirplaneController().airplanes.Select(a => a.Status() + a.Position + a.Active + a.Destination.Label)));
            return steps;
        }

        /// <summary>Stops further spawns and brings in one plane that lands here.</summary>
        static Airplane SpawnArrival(AirplaneController ac)
        {
            return Spawn(ac, false);
        }

        /// <summary>
        /// Clears the sky, stops further spawns and draws spawns until one passes through, or
        /// lands, as asked.
        /// </summary>
        static Airplane Spawn(AirplaneController ac, bool passThrough)
        {
            // Only active planes in the air are removed; planes standing at gates stay where they
            // are.
            foreach (Airplane a in ac.airplanes.Where(a => a.Active && a.IsInAir)) a.DeActivate();
            ac.SetDelayDecay(100000);
            // One controller update after the decay change; the last plane in the list afterwards
            // is the first candidate.
            ac.Update(STEP);
            Airplane plane = ac.airplanes.Last();
            // For an arrival (passThrough false) this loops while the candidate passes through,
            // and the reverse for a pass-through. Each rejected plane is deactivated before the
            // next draw so it does not stay in the sky.
            while ((plane.Status() == "Passing Through") != passThrough)
            {
                plane.DeActivate();
                ac.SpawnPlane();
                plane = ac.airplanes.Last();
            }
            return plane;
        }

        /// <summary>Puts a second plane the offset away from the first one, at its height.</summary>
        static Airplane SpawnOnTopOf(AirplaneController ac, Airplane one, Vector2 theOffset)
        {
            // SpawnPlane appends, so Last is the new plane; its spawned position and altitude are
            // then overwritten.
            ac.SpawnPlane();
            Airplane two = ac.airplanes.Last();
            two.SetPosition(one.Position + theOffset);
            two.Altitude = one.Altitude;
            return two;
        }

        [Fact]
        public void ArcadeStartsWithPlanesAtTheGatesAndAPlaneFliesAWholeFlight()
        {
            // Arcade mode, Normal difficulty (1), first airport (0).
            Player player = game.StartGame(Menu.ARCADE, 1, 0);
            game.Do(() =>
            {
                Assert.Equal(GameState.Playing, Game1.State);
                AirplaneController ac = player.GetAirport().AirplaneController();
                // An arcade start is expected to put exactly two loaded planes at the gates before
                // anything flies in.
                Assert.Equal(2, ac.airplanes.Count(a => a.Active && a.IsLoaded()));

                Airplane plane = SpawnArrival(ac);
                var seen = new HashSet<string>();
                // The condition also records every status the plane shows on the way in. Subset
                // then checks that none of them falls outside the listed ones, not that each was
                // shown.
                RunUntil(player, () => { seen.Add(plane.Status()); return plane.IsLoaded(); }, 20000);
                Assert.Subset(seen, new HashSet<string> { "Landing", "Taxiing", "Unloading Passengers", "Refueling", "Loading Passengers", "Waiting to taxi" });
                // With spawns held back, at most the two gate planes and this arrival are active.
                Assert.False(player.GetAirport().AirplaneController().airplanes.Count(a => a.Active) > 3);

                var gate = plane.Position;
                // The trailing comments name the pad button a player would use; here the plane's
                // methods are called directly.
                plane.SetLoading(false);                  // Y: taxi to the runway
                RunUntil(player, () => plane.CanSetLineup(), 20000);
                Assert.Equal("Waiting to line up", plane.Status());
                plane.CanLineup(true);                    // Y: line up
                RunUntil(player, () => plane.Status() == "Waiting to takeoff", 20000);
                plane.CanTakeOff(true);                   // X: cleared for takeoff
                RunUntil(player, () => plane.Altitude > 4000, 20000);
                // The score is read once the plane has climbed past 4000, and must have grown by
                // the time the plane leaves play.
                int score = ScoreOf(player);
                RunUntil(player, () => !plane.Active, 20000);
                Assert.True(ScoreOf(player) > score);
                Assert.Equal(GameState.Playing, Game1.State);
            });
        }

        [Fact]
        public void AFastPlaneReachesItsWaypointInsteadOfCirclingIt()
        {
            Player player = game.StartGame(Menu.ENDLESS, 1, 0);
            game.Do(() =>
            {
                Airplane plane = SpawnArrival(player.GetAirport().AirplaneController());
                Waypoint first = plane.Destination;
                // Three units a frame, heading straight at the waypoint from four and a half away.
                plane.maxSpeed = 3;
                plane.SetPosition(first.Position + new Vector2(4.5f, 0));
                plane.Heading = plane.getWaypointDirection();
                // Per the comment's three units a frame, the first step leaves 1.5 to go and the
                // second would carry the plane 1.5 beyond. The waypoint must therefore count as
                // reached within five steps rather than the plane turning back round it.
                RunUntil(player, () => plane.Destination != first, 5);
            });
        }

        [Fact]
        public void TheReticuleSelectsAPlaneAndYSendsItToTheRunway()
        {
            Player player = game.StartGame(Menu.ARCADE, 1, 0);
            // Puts the player's position on the first gate plane, then the A and Y presses go
            // through the real frame loop.
            Airplane plane = game.Get(() =>
            {
                Airplane atGate = player.GetAirport().AirplaneController().airplanes[0];
                player.SetPosition(atGate.Position);
                return atGate;
            });
            game.Press(Keys.A);
            Assert.True(game.Get(() => player.IsPlaneSelected));
            game.Press(Keys.Y);
            Assert.Equal("Taxiing to Runway", game.Get(() => plane.Status()));
        }

        [Fact]
        public void APassThroughPlaneCrossesWithoutLanding()
        {
            Player player = game.StartGame(Menu.ENDLESS, 1, 0);
            game.Do(() =>
            {
                Airplane plane = Spawn(player.GetAirport().AirplaneController(), true);
                RunUntil(player, () => !plane.Active || plane.Altitude < 5000, 20000);
                Assert.False(plane.Active);
                Assert.Equal(GameState.Playing, Game1.State);
            });
        }

        [Fact]
        public void ThePanelTurnsSpeedsUpAndReroutesASelectedPlane()
        {
            Player player = game.StartGame(Menu.ENDLESS, 1, 0);
            Airplane plane = game.Get(() =>
            {
                // RunUntil waits until the arrival allows a runway change, so Y below has
                // something to do.
                Airplane arrival = SpawnArrival(player.GetAirport().AirplaneController());
                RunUntil(player, () => arrival.CanChangeRunway(), 20000);
                // Ten units above the plane on screen, close enough for A to select it.
                player.SetPosition(arrival.Position + new Vector2(0, -10));
                return arrival;
            });
            game.Press(Keys.A);
            game.Press(Keys.Up);
            // After Up, the selected arrival is expected to refuse a further speed-up.
            Assert.False(game.Get(() => plane.CanSpeedUp()));
            game.Press(Keys.Y);
            // Y sends the arrival to the other final approach, and Right then starts a right-hand
            // 360 turn.
            Assert.Equal("FINAL2", game.Get(() => plane.Destination.Label));
            game.Press(Keys.Right);
            Assert.Equal("Turning 360 Right", game.Get(() => plane.Status()));
        }

        [Fact]
        public void TipsScoreAndSpeedFollowTheirButtonsAndStartPauses()
        {
            Player player = game.StartGame(Menu.ARCADE, 1, 0);
            // On start, the in-game tip follows the saved ShowTip setting; B hides it and Escape
            // brings it back.
            Assert.Equal(game.Get(() => Game1.saveGameData.ShowTip), game.Get(() => player.ShowTip));
            game.Press(Keys.B);
            Assert.False(game.Get(() => player.ShowTip));
            game.Press(Keys.Escape);
            Assert.True(game.Get(() => player.ShowTip));

            // Z is added and removed by hand, not through Hold, so the checks run while it is
            // still down.
            game.Do(() => game.Pad.Held.Add(Keys.Z));
            game.Frames(5);
            Assert.True(game.Get(() => player.IsSpedUp));
            // While sped up, a frame's target time is one second divided by SPEEDUP_FACTOR.
            Assert.Equal(TimeSpan.FromSeconds(1.0 / CyviLixG.SPEEDUP_FACTOR), game.Get(() => game.Game.TargetElapsedTime));
            game.Do(() => game.Pad.Held.Remove(Keys.Z));
            game.Frames(5);
            Assert.False(game.Get(() => player.IsSpedUp));

            // Enter pauses and Enter resumes. Enter followed by Escape leaves from the pause
            // screen to the title.
            game.Press(Keys.Enter);
            Assert.Equal(GameState.Paused, game.Get(() => Game1.State));
            game.Press(Keys.Enter);
            Assert.Equal(GameState.Playing, game.Get(() => Game1.State));
            game.Press(Keys.Enter);
            game.Press(Keys.Escape);
            Assert.Equal(GameState.Title, game.Get(() => Game1.State));
        }

        [Fact]
        public void PlanesThatMeetAtTheSameHeightCrash()
        {
            Player player = game.StartGame(Menu.ARCADE, 1, 0);
            game.Do(() =>
            {
                AirplaneController ac = player.GetAirport().AirplaneController();
                Airplane one = SpawnArrival(ac);
                // Five units apart at the same altitude is close enough to count as a meeting.
                Airplane two = SpawnOnTopOf(ac, one, new Vector2(5, 0));
                player.SetScore(0);
                player.Update(STEP);
                Assert.False(one.Active);
                Assert.False(two.Active);
                // The score was zeroed just before, so after the one update it equals exactly
                // Const.CRASH; in arcade the game carries on.
                Assert.Equal(Const.CRASH, ScoreOf(player));
                Assert.Equal(GameState.Playing, Game1.State);
            });

            game.StartGame(Menu.ENDLESS, 1, 0);
            game.Do(() =>
            {
                AirplaneController ac = player.GetAirport().AirplaneController();
                // In endless the same kind of meeting, here at zero offset, ends the game at once.
                SpawnOnTopOf(ac, SpawnArrival(ac), Vector2.Zero);
                player.Update(STEP);
                Assert.Equal(GameState.GameOver, Game1.State);
            });
        }

        [Fact]
        public void APlaneOnTheGroundWaitsBehindAnotherOnesTail()
        {
            Player player = game.StartGame(Menu.ARCADE, 1, 0);
            game.Do(() =>
            {
                AirplaneController ac = player.GetAirport().AirplaneController();
                Airplane front = ac.airplanes[0], back = ac.airplanes[1];
                // Both face up the screen, the back one's nose just short of the front one's tail.
                back.SetRotation(0);
                front.SetRotation(0);
                // Rotation 0 faces up the screen, so +30 in y puts the back plane behind the front
                // one. At 30 it may not move, and at 60 it may; the front plane has nothing ahead
                // of it.
                back.SetPosition(front.Position + new Vector2(0, 30));
                Assert.False(ac.CanMove(back));
                Assert.True(ac.CanMove(front));
                back.SetPosition(front.Position + new Vector2(0, 60));
                Assert.True(ac.CanMove(back));
            });
        }

        [Fact]
        public void AbortingALandingCostsPointsInArcadeAndTimeInEndless()
        {
            Player player = game.StartGame(Menu.ARCADE, 1, 0);
            game.Do(() =>
            {
                Airplane plane = SpawnArrival(player.GetAirport().AirplaneController());
                RunUntil(player, () => plane.CanAbort(), 20000);
                player.SetScore(0);
                plane.AbortLanding();
                // From a zeroed score an arcade abort costs 5000 points. The plane then goes back
                // round to On Approach at altitude 5000.
                Assert.Equal(-5000, ScoreOf(player));
                Assert.Equal("** Landing Aborted **", plane.Status());
                RunUntil(player, () => plane.Status() == "On Approach" && plane.Altitude == 5000, 20000);
            });

            game.StartGame(Menu.ENDLESS, 1, 0);
            Airplane endless = game.Get(() =>
            {
                Airplane plane = SpawnArrival(player.GetAirport().AirplaneController());
                RunUntil(player, () => plane.CanAbort(), 20000);
                // The timer is set to 40 so the 30-second cost below has room to come off.
                player._updateTimer(40);
                // The offset above the plane scales with its altitude: at 5000 it is 10 units, at
                // 2500 it is 5.
                player.SetPosition(plane.Position + new Vector2(0, -10 * plane.Altitude / 5000));
                return plane;
            });
            game.Press(Keys.A);
            float before = game.Get(() => TimerOf(player));
            game.Press(Keys.Y);
            Assert.Equal("** Landing Aborted **", game.Get(() => endless.Status()));
            // The timer must drop by 29 to 30. This leaves up to a second for the frames that pass
            // during the Y press.
            Assert.InRange(game.Get(() => TimerOf(player)) - before, -30f, -29f);
        }

        [Fact]
        public void ArcadeEndsWhenItsTenMinutesRunOut()
        {
            Player player = game.StartGame(Menu.ARCADE, 1, 0);
            game.Do(() =>
            {
                int steps = RunUntil(player, () => Game1.State == GameState.GameOver, 40000);
                // Ten minutes at 60 steps a second is 36000 steps; the range allows one second
                // either side, and the limit of 40000 lies above it.
                Assert.InRange(steps, 599 * 60, 601 * 60);
            });
        }

        [Fact]
        public void TheTrialLocksTheOtherAirportsAndOffersThePurchase()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // Console output is captured because the purchase offer is checked by the text it
            // writes there.
            Console.SetOut(output);
            // In trial mode, choosing the second airport (1) keeps the game on the airport choice.
            game.StartGame(Menu.ARCADE, 1, 1);
            Assert.Equal(GameState.ChooseAirport, game.Get(() => Game1.State));
            game.Press(Keys.X);
            Assert.Contains("Valid Xbox LIVE account Required", output.ToString());

            game.Do(() => Guide.SimulateTrialMode = false);
            try
            {
                // After trial mode is turned off, two frames pass before A starts play on the same
                // airport.
                game.Frames(2);
                game.Press(Keys.A);
                Assert.Equal(GameState.Playing, game.Get(() => Game1.State));
            }
            finally
            {
                // Trial mode and the console are put back even when an assertion fails, since
                // later tests share this game.
                game.Do(() => Guide.SimulateTrialMode = true);
                Console.SetOut(console);
            }
        }

        static int ScoreOf(Player player)
        {
            // Parses the private scoreString as an int, so it throws if that field holds anything
            // but a plain whole number.
            return int.Parse(typeof(Player).GetField("scoreString", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(player).ToString());
        }

        static float TimerOf(Player player)
        {
            // Unboxes the private timer field; this cast only works if the field is a float.
            return (float)typeof(Player).GetField("timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(player);
        }
    }
}
