/*
 * Holds one playable airport. It reads the airport's XML description, builds the waypoint,
 * spawn-point and airplane controllers from the file names that description supplies, and then
 * forwards per-frame updates and drawing to them. Load must run before any other method, because
 * Reset, SetModeDiff, Update and Draw all use the controllers it creates. SetModeDiff picks spawn
 * timing from lists filled in file order, and Reset recomputes spawn weights and clears per-round
 * state before play.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace AirportAnarchy
{
    class Airport
    {
        private List<Sprite> sprites;
        private WaypointController wc;
        private SpawnPointController spc;
        public AirplaneController ac;

        public string XML_Waypoints;
        public string XML_WaypointAllocators;
        public string XML_SpawnPoints;

        public string Name;

        /// <summary>
        /// Each list gets one entry per matching element in the airport XML, in file order, and
        /// SetModeDiff indexes them by difficulty, so the first arcade_spawn element serves
        /// difficulty 0.
        /// </summary>
        public List<float> arcade_spawn;
        public List<float> endless_spawn;
        public List<float> endless_decay;

        public int UITopLeftX;
        public int UITopLeftY;

        private int GameMode;
        private int GameDiff;

        public Airport()
        {
            sprites = new List<Sprite>();

            this.arcade_spawn = new List<float>();
            this.endless_spawn = new List<float>();
            this.endless_decay = new List<float>();

            this.UITopLeftX = 0;
            this.UITopLeftY = 0;
        }

        public AirplaneController AirplaneController()
        {
            return ac;
        }

        public void SpawnArcadeStartPlanes()
        {
            ac.SpawnArcadeStartPlanes();
        }

        public void AddSprite(Sprite theSprite)
        {
            sprites.Add(theSprite);
        }

        public void Load(ContentManager content, string filename, string airplaneTemplateFname, ExplosionController ec)
        {
            SpriteFont debugFont = content.Load<SpriteFont>("fonts/debug");

            // Fills Name, the XML_ file names, the sprites and the spawn lists; every load below
            // depends on those file names being set here.
            XMLParser.LoadXML(content, this, filename);

            this.wc = new WaypointController();

            XMLParser.LoadXML(content, this.wc, this.XML_WaypointAllocators);
            XMLParser.LoadXML(content, this.wc, this.XML_Waypoints);

            spc = new SpawnPointController();

            XMLParser.LoadXML(content, this.spc, this.XML_SpawnPoints);

            // The controller must exist before the template file is read, because the
            // airplane_template handler reaches it through AirplaneController().
            ac = new AirplaneController();
            ac.Init(this.spc, this.wc, content);

            // The template file goes through the same Airport overload of LoadXML, and its
            // airplane_template elements are registered with ac.
            XMLParser.LoadXML(content, this, airplaneTemplateFname);

            ac.ExplosionController(ec);
            wc.SetupAllocatorExits();

            wc.SetFont(debugFont);

        }

        public void Reset()
        {
            // Recomputes the weight total from the currently active spawn points; NextSpawn draws
            // against this total, so it has to be current before any plane spawns.
            this.spc.CalcTotalChance();

            TipController.RandomizePtr();

            ac.Reset();

            Floater.Reset();

            wc.ResetAllAllocators();

            System.GC.Collect();

        }

        public void SetModeDiff(int mode, int diff)
        {
            this.GameMode = mode;
            this.GameDiff = diff;

            // Any mode other than arcade uses the endless lists. Example: an endless mode with
            // diff 1 passes endless_spawn[1] and endless_decay[1]; a diff beyond the entries read
            // from XML throws ArgumentOutOfRangeException.
            if (this.GameMode == Menu.ARCADE)
            {
                ac.SetDelayDecay(arcade_spawn[GameDiff]);
            }
            else
            {
                ac.SetDelayDecay(endless_spawn[GameDiff], endless_decay[GameDiff]);
            }
        }

        public int GetMode()
        {
            return GameMode;
        }

        public int GetDiff()
        {
            return GameDiff;
        }

        public void Update(float elapsedTime)
        {
            ac.Update(elapsedTime);
            Floater.Update(elapsedTime);
        }

        public void Draw(SpriteBatch sbatch)
        {
            foreach (Sprite spr in sprites)
            {
                spr.Draw(sbatch);
            }


            wc.Draw(sbatch);
            ac.Draw(sbatch);

            Floater.Draw(sbatch);
        }

        /// <summary>
        /// Draws only the sprites labelled "background", passing the given position, tint and scale
        /// to DrawAt instead of using their own settings.
        /// </summary>
        public void DrawBackground(SpriteBatch sbatch, Vector2 thePos, Color? theCol, float theScale)
        {
            foreach (Sprite spr in sprites)
            {
                if (spr.Label == "background")
                {
                    spr.DrawAt(sbatch, thePos, theCol, theScale);
                }
            }
        }
    }
}
