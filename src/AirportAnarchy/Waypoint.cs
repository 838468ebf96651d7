/*
 * Represents a route point drawn as a sprite that carries a set of behaviour flags, which doFlags
 * applies to the airplane passed to it. Flags arrive from XML as names, are mapped to bits through
 * WaypointFlag and are stored OR-ed together in one ulong. doFlags tests every known bit and calls
 * the matching Airplane setters. The string fields name other waypoints, allocators and a sound by
 * label, for other code to resolve.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyviLix;


namespace AirportAnarchy
{
    class Waypoint : Sprite
    {
        /// <summary>
        /// Each name maps to a distinct single bit, so several flags can combine in one value; the
        /// last entry writes its bit as 1 &lt;&lt; 21, the next power of two after 1048576. A new
        /// flag needs a fresh bit here and a case in doFlags, otherwise doFlags matches the bit and
        /// does nothing with it.
        /// </summary>
        public static Dictionary<string, ulong> WaypointFlag = new Dictionary<string, ulong>() {
            {"SET_LANDING", 1},
            {"SET_TAKEOFF", 2},
            {"SLOWDOWN", 4},
            {"FACE_WAYPOINT", 8},
            {"DEACTIVATE", 16},
            {"SET_LANDED", 32},
            {"SPEEDUP", 64},
            {"CAN_360", 128},
            {"CANNOT_360", 256},
            {"CAN_CHANGE_SPEED", 512},
            {"CANNOT_CHANGE_SPEED", 1024},
            {"DO_LOADING", 2048},
            {"SET_STATUS_DEST", 4096},
            {"NEED_LINEUP", 8192},
            {"NEED_TAKEOFF", 16384},
            {"CAN_SET_TAKEOFF", 32768},
            {"PASSTHROUGH", 65536},
            {"ADD_SCORE", 131072},
            {"ADD_FLIGHT", 262144},
            {"CAN_CHANGE_RUNWAY", 524288},
            {"CANNOT_CHANGE_RUNWAY", 1048576},
            {"SET_STATUS_ON_APPROACH", 1 << 21},
        };
        public const float WAYPOINT_RADIUS = 1.0f;
        public string NextWaypoint;
        public string Allocator;
        public string ClearAllocator;
        public string ClearAllocatorDestination;
        public string SpecialWaypoint;
        public string SoundFX;
        public float SoundFXTime;
        /// <summary>
        /// Bit set of the WaypointFlag values added by addFlag.
        /// </summary>
        private ulong flags;

        public Waypoint()
            : base()
        {
            this.flags = 0;
            this.SoundFX = "";
            this.SoundFXTime = 0;
        }

        public void addFlag(string theFlag)
        {
            // Subtracting the bit if it is already present and then adding it equals a bitwise OR,
            // so adding a flag twice has no extra effect. Example: with flags 5 and SLOWDOWN (4),
            // 5 - 4 + 4 stays 5, while flags 1 becomes 1 - 0 + 4 = 5. An unknown name makes the
            // dictionary lookup throw KeyNotFoundException.
            this.flags = (this.flags - (this.flags & Waypoint.WaypointFlag[theFlag])) + Waypoint.WaypointFlag[theFlag];
        }

        public void doFlags(Airplane ap)
        {
            // Each bit is tested separately, so every set flag's case runs once per call. If
            // paired flags such as CAN_360 and CANNOT_360 are both set, both cases run and the
            // final value depends on the dictionary's enumeration order.
            foreach (KeyValuePair<string, ulong> kvs in WaypointFlag)
            {
                if ((this.flags & kvs.Value) == kvs.Value)
                {
                    switch(kvs.Key)
                    {
                        case "SET_LANDING":
                            {
                                // Passes the current altitude and 0 to SetChangeAltitude, and
                                // allows the airplane to abort while it is landing.
                                ap.SetChangeAltitude(ap.Altitude, 0);
                                ap.SetCanAbort(true);
                                ap.Status("Landing");
                                break;
                            }

                        case "SET_TAKEOFF":
                            {
                                // Uses CyviLixG.DefaultAltitude as the target instead of 0.
                                ap.SetChangeAltitude(ap.Altitude, CyviLixG.DefaultAltitude);
                                break;
                            }

                        case "SET_STATUS_DEST":
                            {
                                ap.Status("Flying to Destination");
                                break;
                            }

                        case "SET_STATUS_ON_APPROACH":
                            {
                                // Clears any earlier abort before setting the approach status.
                                ap.IsAborted(false);
                                ap.Status("On Approach");
                                break;
                            }
                        case "SLOWDOWN":
                            {
                                ap.SetSpeedChange(ap.groundSpeed, false);
                                break;
                            }
                        case "SPEEDUP":
                            {
                                ap.SetSpeedChange(100);
                                // When FACE_WAYPOINT is active, the airplane becomes airborne only
                                // after its turn, through SetInAirAfterTurn; otherwise it is in
                                // the air at once. The two status texts differ only in
                                // capitalisation.
                                if (ap.WaitUntilFacingWaypoint)
                                {
                                    ap.SetInAirAfterTurn = true;
                                    ap.Status("Taking off");
                                }
                                else
                                {
                                    ap.IsInAir = true;
                                    ap.Status("Taking Off");
                                }
                                break;
                            }

                        case "DEACTIVATE":
                            {
                                ap.DeActivate();
                                break;
                            }


                        case "SET_LANDED":
                            {
                                // Clears the in-air state and ends the abort window that
                                // SET_LANDING opened.
                                ap.IsInAir = false;
                                ap.SetCanAbort(false);
                                ap.Status("Taxiing");
                                break;
                            }

                        case "DO_LOADING":
                            {
                                ap.SetLoading(true);
                                break;
                            }

                        case "FACE_WAYPOINT":
                            {
                                ap.WaitUntilFacingWaypoint = true;
                                break;
                            }

                        case "CAN_360":
                            {
                                ap.SetCan360(true);
                                break;
                            }

                        case "CANNOT_360":
                            {
                                ap.SetCan360(false);
                                break;
                            }

                        case "CAN_CHANGE_SPEED":
                            {
                                ap.SetCanChangeSpeed(true);
                                break;
                            }

                        case "CANNOT_CHANGE_SPEED":
                            {
                                ap.SetCanChangeSpeed(false);
                                break;
                            }

                        case "NEED_LINEUP":
                            {
                                ap.SetNeedLineup(true);
                                break;
                            }

                        case "NEED_TAKEOFF":
                            {
                                ap.SetNeedTakeOff(true);
                                break;
                            }

                        case "CAN_SET_TAKEOFF":
                            {
                                ap.SetCanSetTakeoff(true);
                                break;
                            }

                        case "PASSTHROUGH":
                            {
                                ap.SetPassThrough(true);
                                break;
                            }

                        case "ADD_SCORE":
                            {
                                ap.AddScore();
                                break;
                            }

                        case "ADD_FLIGHT":
                            {
                                ap.AddCompleteFlight();
                                break;
                            }

                        case "CAN_CHANGE_RUNWAY":
                            {
                                ap.SetCanChangeRunway(true);
                                break;
                            }

                        case "CANNOT_CHANGE_RUNWAY":
                            {
                                ap.SetCanChangeRunway(false);
                                break;
                            }
                    }
                }
            }

            return;
        }
    }
}
