/*
 * Reads the game's XML files with a forward-only XmlReader and turns their elements into game
 * objects. Each LoadXML overload scans a whole file and dispatches on element name, ignoring names
 * it does not know. The matching Read helper then consumes the shared reader up to that element's
 * closing tag, fills a new object field by field, and either returns it or hands it to its owner.
 * The outer loop then resumes just after the element the helper consumed. Nested values such as
 * positions and destinations are read the same way, one level deeper.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input;

namespace AirportAnarchy
{
    static class XMLParser
    {
        /// <summary>
        /// Serves both the airport file and the airplane template file that Airport.Load reads; an
        /// airplane_template element needs ap's airplane controller to exist already.
        /// </summary>
        public static void LoadXML(ContentManager content, Airport ap, string filename)
        {
            using XmlReader reader = XmlReader.Create(filename);

            // Only element start nodes matter here; text, whitespace and end tags at this level
            // fall through the loop.
            while (reader.Read())
            {

                // look for start of an XML element
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "airport":
                            ReadAirport(reader, content, ap);
                            break;
                        case "airplane_template":
                            // The template goes to the controller returned by
                            // AirplaneController(), which is the Airport's ac field.
                            ReadAirplaneTemplate(reader, content, ap.AirplaneController());
                            break;
                    }
                }

            }

        }

        /// <summary>
        /// Fills any IController, and the element name alone decides what is built. That lets an
        /// allocator file and a waypoint file both feed the same WaypointController. An object the
        /// controller does not accept is rejected by its Add, as SpawnPointController.Add throws
        /// for anything but a SpawnPoint.
        /// </summary>
        public static void LoadXML(ContentManager content, IController theObj, string filename)
        {
            using XmlReader reader = XmlReader.Create(filename);

            while (reader.Read())
            {
                // look for start of an XML element
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "waypoint":
                            ReadWaypoint(reader, content, theObj);
                            break;

                        case "spawnpoint":
                            ReadSpawnPoint(reader, content, theObj);
                            break;

                        case "allocator":
                            ReadAllocator(reader, content, theObj);
                            break;

                    }
                }
            }

        }

        /// <summary>
        /// Adds one input binding to gInp per control element, in file order.
        /// </summary>
        public static void LoadXML(GameInput gInp, string filename)
        {
            using XmlReader reader = XmlReader.Create(filename);

            while (reader.Read())
            {
                // look for start of an XML element
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "control":
                            ReadControl(reader, gInp);
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// Reads the general settings file: defaults go into the save data, and each tip becomes a
        /// list of lines for TipController. An unlock element is matched, but nothing is read from
        /// it.
        /// </summary>
        public static void LoadXML(ContentManager theContent, string filename)
        {
            using XmlReader reader = XmlReader.Create(filename);

            while (reader.Read())
            {
                // look for start of an XML element
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "unlock":
                            break;
                        case "defaults":
                            ReadDefaults(reader);
                            break;
                        case "tip":
                            TipController.Add(ReadXMLTip(reader));
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Writes default settings and seeds high score tables straight into Game1.saveGameData.
        /// </summary>
        static void ReadDefaults(XmlReader reader)
        {
            string nodeName = String.Empty;
            // These placeholders hold until default_name, default_display and default_score are
            // read. A highscorekey seen earlier seeds its table with them, so the defaults must
            // come first in the file.
            string defaultName = "yuck";
            int defaultScore = 0;
            string defaultDisplay = "yuck";
            int whichkey = -1;

            while (reader.Read())
            {
                // break when you reach the end of a defaults element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("defaults", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "brightness":
                           Game1.saveGameData.Brightness = reader.ReadElementContentAsFloat();
                            break;
                        case "screensize":
                            // Each of these settings is a single float taken from the element's
                            // text.
                            Game1.saveGameData.ScreenSize = reader.ReadElementContentAsFloat();
                            break;
                        case "musicvolume":
                            Game1.saveGameData.MusicVolume = reader.ReadElementContentAsFloat();
                            break;
                        case "soundvolume":
                            Game1.saveGameData.SoundVolume = reader.ReadElementContentAsFloat();
                            break;
                        case "screenposition":
                            // The screen position is a nested element with x and y children, which
                            // ReadVector2 reads up to the closing screenposition tag.
                            Game1.saveGameData.ScreenPosition = ReadVector2(reader, "screenposition");
                            break;
                        case "default_name":
                            defaultName = reader.ReadElementContentAsString();
                            break;
                        case "default_display":
                            defaultDisplay = reader.ReadElementContentAsString();
                            break;
                        case "default_score":
                            defaultScore = reader.ReadElementContentAsInt();
                            break;
                        case "showtips":
                            Game1.saveGameData.ShowTip = reader.ReadElementContentAsBoolean();
                            break;
                        case "highscorekey":
                            // Seeds the table at this key with six identical entries built from
                            // the defaults read so far, replacing whatever the key held. Example:
                            // default_score 500 followed by highscorekey 2 gives table 2 six
                            // entries scoring 500.
                            whichkey = reader.ReadElementContentAsInt();
                            Game1.saveGameData.ScoreList[whichkey] = new System.Collections.Generic.List<CyviLix.HighScore>()
                            {
                                new CyviLix.HighScore{Score = defaultScore, ScoreString = defaultDisplay, Name = defaultName}
                                , new CyviLix.HighScore{Score = defaultScore, ScoreString = defaultDisplay, Name = defaultName}
                                , new CyviLix.HighScore{Score = defaultScore, ScoreString = defaultDisplay, Name = defaultName}
                                ,new CyviLix.HighScore{Score = defaultScore, ScoreString = defaultDisplay, Name = defaultName}
                                ,new CyviLix.HighScore{Score = defaultScore, ScoreString = defaultDisplay, Name = defaultName}
                                ,new CyviLix.HighScore{Score = defaultScore, ScoreString = defaultDisplay, Name = defaultName}
                            };
                            break;

                    }
                }

            }
        }
        /// <summary>
        /// Builds one GameInputHelper from a control element and adds it when the closing tag is
        /// reached; if the file ends first, nothing is added. isReleasedPreviously starts as true,
        /// so a control without ispreviouslyreleased keeps that value.
        /// </summary>
        static void ReadControl(XmlReader reader, GameInput gInp)
        {
            string nodeName = String.Empty;
            var gip = new GameInputHelper();
            gip.isReleasedPreviously = true;

            while (reader.Read())
            {
                // break when you reach the end of a control element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("control", StringComparison.OrdinalIgnoreCase))
                {
                    gInp.AddInput(gip);
                    return;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "action":
                            // Enum names are matched ignoring case; a name that is not a member of
                            // the enum makes Enum.Parse throw and stops the load.
                            gip.Action = (CyviLix.Const.Action)Enum.Parse(typeof(CyviLix.Const.Action), reader.ReadElementContentAsString(), true);
                            break;
                        case "button":
                            gip.Button = (Buttons)Enum.Parse(typeof(Buttons), reader.ReadElementContentAsString(), true);
                            break;
                        case "key":
                            // For example, "space" parses as Keys.Space.
                            gip.Key = (Keys)Enum.Parse(typeof(Keys), reader.ReadElementContentAsString(), true);
                            break;
                        case "ispreviouslyreleased":
                            gip.isReleasedPreviously = reader.ReadElementContentAsBoolean();
                            break;
                        case "inputtype":
                            gip.InputType = (InputType)Enum.Parse(typeof(InputType), reader.ReadElementContentAsString(), true);
                            break;
                    }

                }
            }

        }

        /// <summary>
        /// Builds one airplane template and hands it to the controller under its label when the
        /// closing tag is reached.
        /// </summary>
        static void ReadAirplaneTemplate(XmlReader reader, ContentManager theContent, IController ap)
        {
            string nodeName = String.Empty;
            AirplaneTemplate aT = new AirplaneTemplate();

            // The nose and tail maps are loaded by the same asset names for every template, before
            // any child element is read.
            aT.NoseMap = theContent.Load<Texture2D>("nose");
            aT.TailMap = theContent.Load<Texture2D>("tail");

            while (reader.Read())
            {
                // break when you reach the end of an airplane_template element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("airplane_template", StringComparison.OrdinalIgnoreCase))
                {
                    // CreateCollisionMaps runs at the closing tag, after every child element has
                    // been applied and before the template is registered.
                    aT.CreateCollisionMaps();
                    // Registered under its label; a template without a label element is added with
                    // whatever Label the constructor left.
                    ap.Add(aT, aT.Label);
                    return;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "label":
                            aT.Label = reader.ReadElementContentAsString();
                            break;
                        case "airline":
                            aT.Airline = reader.ReadElementContentAsString();
                            break;
                        case "maxspeed":
                            // The file value is multiplied by the global factor on load. Example:
                            // a file value of 2 is stored as 2 × GLOBAL_SPEED_FACTOR.
                            aT.maxSpeed = reader.ReadElementContentAsFloat()*AirplaneController.GLOBAL_SPEED_FACTOR;
                            break;
                        case "maxturn":
                            aT.maxTurn = reader.ReadElementContentAsDouble();
                            break;
                        case "texture":
                            aT.Texture = AirplaneController.CreateTexture(theContent.Load<Texture2D>(reader.ReadElementContentAsString()));
                            break;
                    }

                }
            }

        }

        /// <summary>
        /// Fills the Airport's own fields from an airport element; the xml_ entries are file names
        /// that Airport.Load reads next.
        /// </summary>
        static void ReadAirport(XmlReader reader, ContentManager theContent, Airport ap)
        {
            string nodeName = String.Empty;

            while (reader.Read())
            {
                // break when you reach the end of an airport element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("airport", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "name":
                            ap.Name = reader.ReadElementContentAsString();
                            HighScoreController.AddAirportName(ap.Name);
                            break;
                        case "xml_waypoints":
                            ap.XML_Waypoints = reader.ReadElementContentAsString();
                            break;
                        case "xml_waypointallocators":
                            ap.XML_WaypointAllocators = reader.ReadElementContentAsString();
                            break;
                        case "xml_spawnpoints":
                            ap.XML_SpawnPoints = reader.ReadElementContentAsString();
                            break;
                        case "sprite":
                            // Each sprite element adds one sprite. Airport.Draw later draws them
                            // in this order, and DrawBackground picks out those labelled
                            // background.
                            ap.AddSprite(ReadSprite(reader, theContent));
                            break;
                        case "arcade_spawn":
                            // These three lists grow by one per element, so the nth arcade_spawn,
                            // endless_spawn or endless_decay element becomes the value for
                            // difficulty n-1 in SetModeDiff.
                            ap.arcade_spawn.Add(reader.ReadElementContentAsFloat());
                            break;
                        case "endless_spawn":
                            ap.endless_spawn.Add(reader.ReadElementContentAsFloat());
                            break;
                        case "endless_decay":
                            ap.endless_decay.Add(reader.ReadElementContentAsFloat());
                            break;
                        case "ui_topleft_x":
                            // Unlike the spawn values, these are single numbers, so a later
                            // ui_topleft_x overwrites an earlier one.
                            ap.UITopLeftX = reader.ReadElementContentAsInt();
                            break;
                        case "ui_topleft_y":
                            ap.UITopLeftY = reader.ReadElementContentAsInt();
                            break;

                    }

                }
            }
        }

        /// <summary>
        /// Builds one SpawnPoint and adds it to the controller at the closing tag; fields absent
        /// from the file keep whatever the constructor set.
        /// </summary>
        static void ReadSpawnPoint(XmlReader reader, ContentManager theContent, IController theController)
        {
            string nodeName = String.Empty;
            SpawnPoint theObj = new SpawnPoint();

            while (reader.Read())
            {
                // break when you reach the end of a spawnpoint element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("spawnpoint", StringComparison.OrdinalIgnoreCase))
                {
                    // Passed as object, so the controller's Add overload performs the type check.
                    theController.Add(theObj, theObj.Label);
                    return;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "label":
                            theObj.Label = reader.ReadElementContentAsString();
                            break;
                        case "chance":
                            theObj.Chance = reader.ReadElementContentAsInt();
                            break;
                        case "airplane_type":
                            theObj.AirplaneType = reader.ReadElementContentAsString();
                            break;
                        case "value":
                            theObj.Value = reader.ReadElementContentAsInt();
                            break;
                        case "islanded":
                            // When true, SpawnPointController also lists this point among the
                            // arcade start spawns.
                            theObj.IsLanded = reader.ReadElementContentAsBoolean();
                            break;

                    }

                }
            }

        }

        /// <summary>
        /// Every waypoint gets the same "waypoint" texture, a centred origin and depth 0.1 before
        /// its fields are read.
        /// </summary>
        static void ReadWaypoint(XmlReader reader, ContentManager theContent, IController theObj)
        {
            string nodeName = String.Empty;

            Waypoint wp = new Waypoint();
            wp.LoadContent(theContent, "waypoint");
            wp.centreOrigin();
            wp.Depth = 0.1f;

            while (reader.Read())
            {
                // break when you reach the end of a waypoint element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("waypoint", StringComparison.OrdinalIgnoreCase))
                {
                    // Added under its label, in the order the waypoints appear in the file.
                    theObj.Add(wp, wp.Label);
                    return;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "label":
                            wp.Label = reader.ReadElementContentAsString();
                            break;
                        case "next":
                            wp.NextWaypoint = reader.ReadElementContentAsString();
                            break;
                        case "special":
                            wp.SpecialWaypoint = reader.ReadElementContentAsString();
                            break;
                        case "soundfx":
                            wp.SoundFX = reader.ReadElementContentAsString();
                            break;
                        case "soundfxtime":
                            wp.SoundFXTime = reader.ReadElementContentAsFloat();
                            break;
                        case "position":
                            // Position is read from nested x and y elements, and a missing
                            // coordinate stays 0.
                            wp.Position = ReadVector2(reader, "position");
                            break;
                        case "allocator":
                            wp.Allocator = reader.ReadElementContentAsString();
                            break;
                        case "flag":
                            // A waypoint may list several flag elements; each one is OR-ed in, and
                            // an unknown name throws from addFlag's dictionary lookup.
                            wp.addFlag(reader.ReadElementContentAsString());
                            break;
                    }

                }
            }

        }

        /// <summary>
        /// Builds one WaypointAllocator, adding each destination under its own label, and hands it
        /// to the controller at the closing tag.
        /// </summary>
        static void ReadAllocator(XmlReader reader, ContentManager theContent, IController theObj)
        {
            string nodeName = String.Empty;

            WaypointAllocator wa = new WaypointAllocator();

            while (reader.Read())
            {
                // break when you reach the end of an allocator element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("allocator", StringComparison.OrdinalIgnoreCase))
                {
                    theObj.Add(wa, wa.Label);
                    return;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    WaypointAllocatorDestination aD;

                    switch (nodeName)
                    {
                        case "label":
                            wa.Label = reader.ReadElementContentAsString();
                            break;

                        case "ignorelast":
                            // Read as an XML boolean, so "true", "false", "1" and "0" are
                            // accepted, and any other text throws.
                            wa.ignoreLast = reader.ReadElementContentAsBoolean();
                            break;

                        case "destination":
                            // ReadDestination consumes the whole destination element, including
                            // its own label child, so that label never reaches the allocator's
                            // label case.
                            aD = ReadDestination(reader);
                            wa.AddDestination(aD.Label, aD);
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Shared by sprite, waypoint and screen positions. The caller names the closing tag, so
        /// the loop stops at the right element. A missing x or y stays 0, and if the file ends
        /// before the tag, the partial vector is returned.
        /// </summary>
        static Vector2 ReadVector2(XmlReader reader, string openingTag)
        {
            string nodeName = String.Empty;
            Vector2 vec = new Vector2(0, 0);

            while (reader.Read())
            {
                // break when you reach the end of a position element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals(openingTag, StringComparison.OrdinalIgnoreCase))
                {
                    return vec;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "x":
                            vec.X = reader.ReadElementContentAsFloat();
                            break;

                        case "y":
                            vec.Y = reader.ReadElementContentAsFloat();
                            break;
                    }

                }
            }

            return vec;
        }

        /// <summary>
        /// Reads one destination: its label, its entry and exit names and its integer id. Fields
        /// absent from the file keep their defaults.
        /// </summary>
        static WaypointAllocatorDestination ReadDestination(XmlReader reader)
        {
            string nodeName = String.Empty;
            WaypointAllocatorDestination wad = new WaypointAllocatorDestination();

            while (reader.Read())
            {
                // break when you reach the end of a destination element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("destination", StringComparison.OrdinalIgnoreCase))
                {
                    return wad;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "label":
                            wad.Label = reader.ReadElementContentAsString();
                            break;

                        case "entry":
                            wad.Entry = reader.ReadElementContentAsString();
                            break;

                        case "exit":
                            wad.Exit = reader.ReadElementContentAsString();
                            break;

                        case "id":
                            wad.Id = reader.ReadElementContentAsInt();
                            break;
                    }

                }
            }

            return wad;
        }

        /// <summary>
        /// Reads one sprite; the texture child is the only one that loads content, and center calls
        /// centreOrigin only when its value is true.
        /// </summary>
        static Sprite ReadSprite(XmlReader reader, ContentManager content)
        {
            string nodeName = String.Empty;
            Sprite sp = new Sprite();

            while (reader.Read())
            {
                // break when you reach the end of a sprite element
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("sprite", StringComparison.OrdinalIgnoreCase))
                {
                    return sp;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "position":
                            sp.Position = ReadVector2(reader, "position");
                            break;
                        case "depth":
                            sp.Depth = reader.ReadElementContentAsFloat();
                            break;
                        case "texture":
                            sp.LoadContent(content, reader.ReadElementContentAsString());
                            break;
                        case "label":
                            sp.Label = reader.ReadElementContentAsString();
                            break;
                        case "center":
                            if (reader.ReadElementContentAsBoolean())
                            {
                                sp.centreOrigin();
                            }
                            break;
                    }

                }
            }

            return sp;
        }

        /// <summary>
        /// Collects the text of each line child, in order, until the closing tip tag. Other
        /// children are skipped, and if the file ends first, the lines read so far are returned.
        /// </summary>
        public static System.Collections.Generic.List<String> ReadXMLTip(XmlReader reader)
        {
            string nodeName = String.Empty;
            System.Collections.Generic.List<String> nLines = new System.Collections.Generic.List<string>();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("tip", StringComparison.OrdinalIgnoreCase))
                {
                    return nLines;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    nodeName = reader.Name;

                    switch (nodeName)
                    {
                        case "line":
                            nLines.Add(reader.ReadElementContentAsString());
                            break;
                    }
                }
            }

            return nLines;
        }

    }
}
