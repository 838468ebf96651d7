using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AirportAnarchy
{
    /// <summary>
    /// What every plane of one type shares: its airline, speed, turn rate, texture and the pixel
    /// maps that the collision tests read.
    /// </summary>
    class AirplaneTemplate
    {
        public string Label;
        public string Airline;
        public float maxSpeed;
        public double maxTurn;
        public Texture2D Texture;
        public Texture2D NoseMap;
        public Texture2D TailMap;
        public AirplaneController AController;

        public Color[][] CollisionArray;
        public Color[][] NoseArray;
        public Color[][] TailArray;

        public void CreateCollisionMaps()
        {
            CollisionArray = ToArray(Texture);
            NoseArray = ToArray(NoseMap);
            TailArray = ToArray(TailMap);
        }

        /// <summary>
        /// Turns the row-major texture data into [x][y], the layout CollisionHelper reads.
        /// </summary>
        static Color[][] ToArray(Texture2D theTexture)
        {
            Color[] data = new Color[theTexture.Width * theTexture.Height];
            theTexture.GetData(data);

            Color[][] colors = new Color[theTexture.Width][];
            for (int x = 0; x < theTexture.Width; x++)
            {
                colors[x] = new Color[theTexture.Height];
                for (int y = 0; y < theTexture.Height; y++)
                {
                    colors[x][y] = data[x + y * theTexture.Width];
                }
            }
            return colors;
        }
    }
}
