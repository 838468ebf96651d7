using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


/// <summary>
/// Globals... 
/// </summary>
namespace CyviLix
{
    /// <summary>
    /// Static settings and helpers that the whole game reads. The values here are compile-time
    /// constants, so changing one means rebuilding everything that uses it.
    /// </summary>
    static internal class CyviLixG
    {
        // Version Number
        private const string CYVILIX_VER = "CYVILIX v20111121_01_AA";

        //
        // Globals
        //

        // Screen resolution:
        public const int    XRes      = 1280;
        /// <summary>
        /// Screen size in pixels, 1280 x 720. Every layout that uses XRes and YRes assumes this
        /// 16:9 ratio.
        /// </summary>
        public const int    YRes      = 720;

        // Waypoint debugging        
        public const bool WAYPOINT_DEBUG = false;

        // Gamepad Dead Zone
        public const GamePadDeadZone GDDeadZone = GamePadDeadZone.Circular;

        // Absolute Maximum Volume... our sound effects tend to be too loud
        public const float    MaxVolume         = 0.2f;

        // Our layer depths
        public const float Layer_Background     = 0.05f;
        /// <summary>
        /// SpriteBatch depth runs from 0 at the back to 1 at the front. Layer_Top and Layer_Player
        /// both sit above Layer_UI, so the player is drawn over the interface.
        /// </summary>
        public const float Layer_Top            = 0.995f;
        public const float Layer_Player         = 0.99995f;
        public const float Layer_Airplane       = 0.6f;
        public const float Layer_Floater        = 0.7f;
        public const float Layer_UI             = 0.9f;

        /// <summary>
        /// Depths are built as a layer base plus multiples of Layer_Inc. Keep the total offset
        /// under the gap to the next layer, for example 0.1 / 0.0001 = 1000 steps from Floater to
        /// UI, or items will sort into the wrong layer.
        /// </summary>
        public const float Layer_Inc            = 0.0001f;     // Increment depths
        /// <summary>
        /// Sub-step used to order items inside one layer. DrawStringShadow takes this off the text
        /// depth so the shadow always sorts just behind the text it belongs to.
        /// </summary>
        public const float Layer_SubInc         = 0.00001f;     // Increment inside layers


        //
        // The height and angles of the shadows.. same across the game
        //

        public const float XShadowStep        = 35.0f;
        /// <summary>
        /// Shadow offset factors. Keep them the same everywhere so that all shadows agree on the
        /// light direction.
        /// </summary>
        public const float YShadowStep        = 30.0f;
        public const float DefaultAltitude    = 5000.0f;
        public const float GroundSpeed        = 0.2f;
        public const double GroundTurn         = 0.1;      // ratio

        // Altitude rate for abort..
        public const double AbortAltitudeRate = 2000;

         // Life left when wreck has faded
        public const int DEADTTL              = -4;

        // Colour on wrecked planes
        public const float DEADCOLFACTOR      = 0.7f;

        // Factor to speed up time mode
        public const float SPEEDUP_FACTOR     = 90;

        //
        // Variables for the game that must be outside of the "GameThings" - e.g. fade outs etc
        //

        public static GraphicsDeviceManager graphics;



        // Simple string split function
        public static List<string> SplitChars(string s)
        {
            // Breaks a string into pieces of at most SplitCharLength characters, with at most 20
            // pieces. An empty string gives an empty list. A null string throws.
            List<string> charArray = new List<string>();

            // Input is trimmed to 20 * 65 = 1300 characters, so the last piece holds 65.
            if (s.Length > 20 * SplitCharLength)
                s = s.Substring(0, 20 * SplitCharLength);

            // Every piece starts at a multiple of SplitCharLength. For example, 140 characters
            // give pieces of 65, 65 and 10.
            for (int count = 0; count < s.Length; count += SplitCharLength)
            {
                int length = SplitCharLength;
                // The last piece is shortened so Substring never reads past the end of the string.
                if ((count + SplitCharLength) > s.Length)
                    length = s.Length - count;

                charArray.Add(s.Substring(count, length));
            }

            return charArray;
        }

        // Number of characters per line when splitting
        public static int SplitCharLength = 65;
    }

    /// <summary>
    /// A set of methods for determining texture collisions.
    /// Manual mirror of the Farseer code.
    /// </summary>
    static class CollisionHelper
    {
        /// <summary>
        /// Determines if there is overlap of the non-transparent pixels
        /// between two sprites.
        /// </summary>
        /// <param name="mat1">The first world transform.</param>
        /// <param name="mat2">The second world transform</param>
        /// <param name="tex1">The first 2d texture</param>
        /// <param name="tex2">The second 2d texture</param>
        /// <returns>True if non-transparent pixels overlap; false otherwise</returns>
        public static bool TexturesCollide(Color[][] tex1, Matrix mat1, Color[][] tex2, Matrix mat2)
        {
            // Maps a pixel of texture 1 into the pixel space of texture 2 by going world to local
            // through mat2. mat2 must be invertible, so a scale of zero cannot be used here.
            Matrix mat1to2 = mat1 * Matrix.Invert(mat2);
            // Textures are indexed [x][y], so the outer array length is the width. Both arrays
            // must be non-empty and rectangular.
            int width1 = tex1.GetLength(0);
            int height1 = tex1[0].GetLength(0);
            int width2 = tex2.GetLength(0);
            int height2 = tex2[0].GetLength(0);

            for (int x1 = 0; x1 < width1; x1++)
            {
                for (int y1 = 0; y1 < height1; y1++)
                {
                    // Only opaque pixels of texture 1 are tested. The cost is width1 * height1
                    // transforms in the worst case.
                    if (tex1[x1][y1].A > 0) // If this pixel is a solid
                    {
                        Vector2 pos1 = new Vector2(x1, y1);
                        Vector2 pos2 = Vector2.Transform(pos1, mat1to2);

                        // The cast truncates toward zero, so any value in (-1, 0) becomes 0 and
                        // still counts as inside texture 2.
                        int x2 = (int)pos2.X;
                        int y2 = (int)pos2.Y;
                        if ((x2 >= 0) && (x2 < width2))
                        {
                            if ((y2 >= 0) && (y2 < height2))
                            {
                                if (tex2[x2][y2].A > 0)
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }

    // Our own RNG generator to avoid platform issues
    static class RNG
    {
        /// <summary>
        /// One shared generator, seeded from the clock. Init must run before any rand call, or
        /// those calls throw a null reference.
        /// </summary>
        static System.Random generator;

        public static void Init()
        {
            generator = new System.Random();
        }

        /// <summary>
        /// Generates a random, unsigned integer.
        /// </summary>
        /// <returns>The 32-bit number.</returns>
        public static int randInt()
        {
            return generator.Next();
        }

        /// <summary>
        /// Generates a random integer from 0 to a given number (exclusive).
        /// </summary>
        /// <param name="var">The number to bound the random number.</param>
        /// <returns>The 32-bit number from [0, var).</returns>
        public static int randInt(int var)
        {
            return generator.Next(var);
        }

        /// <summary>
        /// Generates a random double from 0.0 to 1.0.
        /// </summary>
        /// <returns>The double precision value.</returns>
        public static double randDouble()
        {
            return generator.NextDouble();
        }

        /// <summary>
        /// Generates a random double from 0.0 to a given number (exclusive).
        /// </summary>
        /// <param name="var">The number to bound the random number.</param>
        /// <returns>The double precision value.</returns>
        public static double randDouble(double var)
        {
            return generator.NextDouble() * var;
        }

        /// <summary>
        /// Generates a random float from 0.0 to 1.0.
        /// </summary>
        /// <returns>The float value.</returns>
        public static float randFloat()
        {
            return (float)generator.NextDouble();
        }

        /// <summary>
        /// Generates a random float from 0.0 to the given number (exclusive).
        /// </summary>
        /// <param name="var">The number to bound the random number.</param>
        /// <returns>The float value.</returns>
        public static float randFloat(float var)
        {
            return ((float)generator.NextDouble() * var);
        }

        /// <summary>
        /// Treats X as the minimum and Y as the span: the result lies in [X, X + Y). For example,
        /// (10, 5) gives a value from 10 to under 15.
        /// </summary>
        public static float randFloat(Vector2 var)
        {
            return randFloat(var.Y) + var.X;
        }

        public static int randInt(Vector2 var)
        {
            // Same rule in integers: [X, X + Y). Both parts are truncated first, and Y must not be
            // negative after truncation.
            return randInt((int)var.Y) + (int)var.X;
        }
    }

    public static class SpriteBatchExtensions
    {
        /// <summary>
        /// Draws a string over a shadow to make it pop out.
        /// </summary>        
        public static void DrawStringShadow(this SpriteBatch spriteBatch, SpriteFont spriteFont, string theString, Vector2 position, Color mainColor, float rotation, Vector2 origin, float scale, SpriteEffects effect, float depth)
        {
            // The default shadow colour is DarkSlateGray.
            DrawStringShadow(spriteBatch, spriteFont, theString, position, mainColor, Color.DarkSlateGray, rotation, origin, scale, effect, depth);
        }

        /// <summary>
        /// Draws a string over a shadow to make it pop out.
        /// </summary>        
        public static void DrawStringShadow(this SpriteBatch spriteBatch, SpriteFont spriteFont, StringBuilder theString, Vector2 position, Color mainColor, float rotation, Vector2 origin, float scale, SpriteEffects effect, float depth)
        {
            DrawStringShadow(spriteBatch, spriteFont, theString, position, mainColor, Color.DarkSlateGray, rotation, origin, scale, effect, depth);
        }

        /// <summary>
        /// Draws a string over a shadow to make it pop out.
        /// </summary>        
        public static void DrawStringShadow(this SpriteBatch spriteBatch, SpriteFont spriteFont, string theString, Vector2 position, Color mainColor, Color shadowColor,float rotation, Vector2 origin, float scale, SpriteEffects effect, float depth)
        {
            // The shadow is drawn 2 pixels down and to the right, with a depth slightly lower so
            // it sorts behind the main text.
            spriteBatch.DrawString(spriteFont, theString, position + new Vector2(2, 2), shadowColor, rotation, origin, scale, effect, depth - CyviLixG.Layer_SubInc);
            spriteBatch.DrawString(spriteFont, theString, position, mainColor, rotation, origin, scale, effect, depth);
        }

        /// <summary>
        /// Draws a string over a shadow to make it pop out.
        /// </summary>        
        public static void DrawStringShadow(this SpriteBatch spriteBatch, SpriteFont spriteFont, StringBuilder theString, Vector2 position, Color mainColor, Color shadowColor, float rotation, Vector2 origin, float scale, SpriteEffects effect, float depth)
        {
            spriteBatch.DrawString(spriteFont, theString, position + new Vector2(2, 2), shadowColor, rotation, origin, scale, effect, depth - CyviLixG.Layer_SubInc);
            spriteBatch.DrawString(spriteFont, theString, position, mainColor, rotation, origin, scale, effect, depth);
        }

        /// <summary>
        /// Digit strings are kept ready so drawing a number does not create new strings every
        /// frame.
        /// </summary>
        static string[] digits={"0","1","2","3","4","5","6","7","8","9"};
        /// <summary>
        /// Shared scratch buffers. Ten slots hold every digit of an int, since int.MaxValue has 10
        /// digits. Being static, they are not safe if several threads draw at once.
        /// </summary>
        static string[] charBuffer = new string[10];
        static float[] xposBuffer = new float[10];
        /// <summary>
        /// This string is built once because the minimum int cannot be made positive by negation.
        /// </summary>
        static readonly string minValue = Int32.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Draws an int.
        /// </summary>
        /// <param name="spriteBatch">SpriteBatch to draw with. Must not be null.</param>
        /// <param name="spriteFont">SpriteFont to draw with. Must not be null.</param>
        /// <param name="value">The int to draw. May be negative</param>
        /// <param name="position">The location to draw at. This will be increased by the size of the rendered int</param>
        /// <param name="color">The color to draw with.</param>
        /// <returns>The next free position in which a character could be written, without guaranteeing that the character is on a readable part of the screen.</returns>
        public static Vector2 DrawInt32(this SpriteBatch spriteBatch, SpriteFont spriteFont, int value, Vector2 position, Color color, float depth)
        {
            if (spriteBatch == null) { throw new ArgumentNullException("spriteBatch"); }
            if (spriteFont == null) { throw new ArgumentNullException("spriteFont"); }
            Vector2 pos = position;

            if (value == Int32.MinValue) //special case because negating it overflows.
            {
                // Int32.MinValue is drawn as a whole, with no gaps between characters. The pen
                // position still moves past it afterwards.
                pos.X += spriteFont.MeasureString(minValue).X;  //shift target pos by the minvalue so we can continue writing
                spriteBatch.DrawString(spriteFont, minValue, position, color, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, depth);
                position = pos;
            }
            else
            {
                if (value < 0)
                {
                    //draw the minus sign to indicate negativity
                    pos.X += spriteFont.MeasureString("-").X;
                    spriteBatch.DrawString(spriteFont, "-", position, color, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, depth);

                    // This cannot overflow, because MinValue was already handled above.
                    value = -1 * value; //we are negative, lets get a positive number to work with
                    position = pos;
                }

                // The do/while runs at least once, so a value of 0 still draws "0".
                int cnt = 0;
                do
                {
                    // Digits come out least significant first and are drawn in reverse order
                    // below.
                    int digit = value % 10; //get lowest digit
                    value /= 10; //decimal shift right by 1
                    charBuffer[cnt] = digits[digit];
                    xposBuffer[cnt] = spriteFont.MeasureString(digits[digit]).X;
                    cnt++;
                }
                while (value > 0);

                //Once we have the numbers from least- to highest significance, lets start writing... from the most significant to least...
                for (int i = cnt - 1; i >= 0; i--) //cnt - 0 ==> writing a single digit.
                {
                    // The pen moves by the width of each digit plus 1 pixel, so the return value
                    // includes that extra spacing after the final digit.
                    pos.X += xposBuffer[i];  //the x amount of this digit
                    pos.X += 1; //lets add a bit of an offset to make it look natural: i dont like the look if 1111, nor got got, i prefer 1 1 1 1
                    // Each digit is drawn at the old position before `position` is moved on to the
                    // new pen position.
                    spriteBatch.DrawString(spriteFont, charBuffer[i], position, color, 0, new Vector2(0, 0), 1.0f, SpriteEffects.None, depth);
                    position = pos;
                }
            }
            return position;
        }

    }


    // from -- http://forums.create.msdn.com/forums/p/62753/399311.aspx
    // for serialization
    [System.Xml.Serialization.XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, System.Xml.Serialization.IXmlSerializable
    {
        #region IXmlSerializable Members

        /// <summary>
        /// Expected layout:
        /// &lt;item&gt;&lt;key&gt;…&lt;/key&gt;&lt;value&gt;…&lt;/value&gt;&lt;/item&gt;, repeated.
        /// WriteXml writes exactly this layout, and ReadXml reads it back.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            try
            {
                System.Xml.Serialization.XmlSerializer keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(TKey));
                System.Xml.Serialization.XmlSerializer valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TValue));

                // An empty <dictionary/> has no end tag, so the method returns before
                // ReadEndElement, which would otherwise fail.
                bool wasEmpty = reader.IsEmptyElement;
                reader.Read();

                if (wasEmpty)
                    return;

                // Each pass of this loop consumes one whole item, and MoveToContent skips any
                // whitespace between items.
                while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
                {
                    reader.ReadStartElement("item");

                    reader.ReadStartElement("key");
                    TKey key = (TKey)keySerializer.Deserialize(reader);
                    reader.ReadEndElement();

                    reader.ReadStartElement("value");
                    TValue value = (TValue)valueSerializer.Deserialize(reader);
                    reader.ReadEndElement();

                    // Add throws on a duplicate key. The catch below then stops reading, and any
                    // items already added stay in the dictionary.
                    this.Add(key, value);

                    reader.ReadEndElement();
                    reader.MoveToContent();
                }

                // Consumes the closing tag of the dictionary so the caller's reader is left after
                // this element.
                reader.ReadEndElement();
            }
            catch (Exception e) { AirportAnarchy.ExceptionHandler.SetException(e.Message); }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // New serializers are created on every call, one for the key type and one for the
            // value type.
            System.Xml.Serialization.XmlSerializer keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(TKey));
            System.Xml.Serialization.XmlSerializer valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TValue));

            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
