#region File Description
//-----------------------------------------------------------------------------
// WaypointController.cs
//
// This object manages Waypoints and their lifetimes
//
// Created 4/5/13
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace AirportAnarchy
{
    class WaypointController : IController
    {
        /// <summary>
        /// Both maps are keyed by the label passed to Add, and Dictionary.Add throws on a duplicate
        /// label.
        /// </summary>
        public Dictionary<string, Waypoint> waypoints;
        public Dictionary<string, WaypointAllocator> allocators;
        private SpriteFont _font;
        List<Color> _colarray;
        int _colarray_ptr;
        
        public WaypointController()
        {
            waypoints = new Dictionary<string, Waypoint>();
            allocators = new Dictionary<string, WaypointAllocator>();
        }
        
        public void SetFont(SpriteFont theFont)
        {
            _font = theFont;
        }
        
        private void Add(Waypoint wpoint, string label)
        {
            waypoints.Add(label, wpoint);
        }
        private void Add(WaypointAllocator alloc, string label)
        {
            allocators.Add(label, alloc);
        }
        /// <summary>
        /// Sends obj to the matching map by its runtime type. Any object that is neither a Waypoint
        /// nor a WaypointAllocator throws.
        /// </summary>
        public void Add(object obj, string label)
        {
            if(!(obj is Waypoint) && !(obj is WaypointAllocator)) {
                throw new Exception();
            }
            if(obj is Waypoint) {
                Add((Waypoint)obj, label);
            }
            if(obj is WaypointAllocator) {
                Add((WaypointAllocator)obj, label);
            }
        }

        public void Draw(SpriteBatch sbatch)
        {
        }

        /// <summary>
        /// Links each destination's exit waypoint back to the allocator key and destination key
        /// that own it. Call this after all waypoints and allocators are added, because an Exit
        /// label missing from waypoints throws KeyNotFoundException. If two destinations share an
        /// exit, the last one visited wins.
        /// </summary>
        public void SetupAllocatorExits() {
            foreach(var a in allocators) {
                foreach(var wd in allocators[a.Key].destinations) {
                    waypoints[wd.Value.Exit].ClearAllocator = a.Key;
                    waypoints[wd.Value.Exit].ClearAllocatorDestination = wd.Key;
                }
            }
        }

        /// <summary>
        /// Matches destinations by Label across every allocator, so a waypoint listed in several
        /// allocators is marked taken in all of them. Assigning through wd.Value compiles only
        /// because the destination is a reference type, so the change persists.
        /// </summary>
        public void MarkWaypointNotFreeInAllocator(string theWaypoint) {
            foreach(var a in allocators) {
                foreach(var wd in a.Value.destinations) {
                    if(wd.Value.Label == theWaypoint) {
                        wd.Value.isFree = false;
                    }
                }
            }
        }

        /// <summary>
        /// Marks every destination in every allocator free again, undoing all earlier
        /// MarkWaypointNotFreeInAllocator calls.
        /// </summary>
        public void ResetAllAllocators() {
            foreach(var a in allocators) {
                foreach(var wd in a.Value.destinations) {
                    wd.Value.isFree = true;
                }
            }
        }
    }
}
