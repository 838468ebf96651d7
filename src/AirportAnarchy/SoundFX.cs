using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


using CyviLix;

namespace AirportAnarchy
{
    // A static class that holds all our sound effects
    static class SoundFX
    {
        // String references to each sound
        static Dictionary <string, SoundEffectInstance> sounds;

        // Initialise the dictionary and assign the sounds
        public static void Init(ContentManager cm)
        {
            // Each key owns a single instance, so playing a key that is already playing restarts
            // that one sound. The "2" keys are second instances of the same effect, so two can
            // overlap.
            sounds = new Dictionary<string, SoundEffectInstance>();

            // Init must run before any other method here, and only once. Calling it again reloads
            // every instance and replaces the dictionary.
            sounds.Add("landing",   cm.Load<SoundEffect>("Sounds/landing").CreateInstance());
            sounds.Add("landing2",  cm.Load<SoundEffect>("Sounds/landing").CreateInstance());            
            sounds.Add("landing_fade", cm.Load<SoundEffect>("Sounds/landing_fade").CreateInstance());
            sounds.Add("takeoff",   cm.Load<SoundEffect>("Sounds/takeoff").CreateInstance());
            sounds.Add("takeoff2",  cm.Load<SoundEffect>("Sounds/takeoff").CreateInstance());
            sounds.Add("abort",     cm.Load<SoundEffect>("Sounds/abort").CreateInstance());
            sounds.Add("speedup",   cm.Load<SoundEffect>("Sounds/speedup").CreateInstance());
            sounds.Add("speeddown", cm.Load<SoundEffect>("Sounds/speeddown").CreateInstance());
            sounds.Add("select",    cm.Load<SoundEffect>("Sounds/select").CreateInstance());
            // The menu sounds reuse the speed sounds with their own instances, so stopping one
            // does not stop the other.
            sounds.Add("menuup",    cm.Load<SoundEffect>("Sounds/speeddown").CreateInstance());
            sounds.Add("menudown",  cm.Load<SoundEffect>("Sounds/speedup").CreateInstance());
            sounds.Add("beep",      cm.Load<SoundEffect>("Sounds/select").CreateInstance());
            sounds.Add("explosion", cm.Load<SoundEffect>("Sounds/explosion").CreateInstance());
            sounds.Add("ready",     cm.Load<SoundEffect>("Sounds/ready").CreateInstance());
            sounds.Add("istrial",     cm.Load<SoundEffect>("Sounds/istrial").CreateInstance());
            sounds.Add("scoreup",     cm.Load<SoundEffect>("Sounds/scoreup").CreateInstance());
        }

        // A lil' helper to check if a sound instance has stopped playing
        public static SoundState State(string key)
        {
            // An unknown key throws KeyNotFoundException in State, Play and Stop.
            return sounds[key].State;
        }

        // Play the specified sound effect
        public static void Play(string key)
        {
            // Play on this instance restarts it from the start if it is already playing.
            sounds[key].Play();
        }

        // Stop the specifed sound effect
        public static void Stop(string key)
        {
            // There's some dodgy Xbox LIVE Indie Games platform idiosyncracy here
            if (key != "")
                sounds[key].Stop();
        }

        // Set the master volume
        public static void SetVolume(float theVol)
        {
            // The volume is capped: 1.0 in gives 0.2 as the global MasterVolume, which affects
            // every SoundEffect.
            SoundEffect.MasterVolume = theVol * CyviLixG.MaxVolume;
        }

        // Set all sounds to a pitch level
        public static void SetGlobalPitch(float theVal)
        {
            foreach (KeyValuePair<string, SoundEffectInstance> n in sounds)
            {
                // Pitch runs from -1 to 1 in XNA. Values outside that range throw.
                n.Value.Pitch = theVal;
            }
        }

        // Stop all the sounds
        public static void StopAll()
        {
            foreach (KeyValuePair<string, SoundEffectInstance> n in sounds)
            {
                n.Value.Stop();
            }
        }

        // Pausw all the sounds
        public static void PauseAll()
        {
            foreach (KeyValuePair<string, SoundEffectInstance> n in sounds)
            {
                // Only sounds that are playing are paused, so UnPauseAll resumes just those and
                // not sounds that were stopped.
                if (n.Value.State == SoundState.Playing)
                    n.Value.Pause();
            }
        }

        // Resume all the sounds
        public static void UnPauseAll()
        {
            foreach (KeyValuePair<string, SoundEffectInstance> n in sounds)
            {
                if (n.Value.State == SoundState.Paused)
                    n.Value.Resume();
            }
        }
    }
}
