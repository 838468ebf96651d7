/*
 * Checks rule-level pieces directly: rotated-rectangle overlap, collision maps, sprite rectangles,
 * font height and spawn choice. The pure geometry runs on the test thread. Tests that create a
 * Texture2D go through Do, because the GL device lives on the game thread.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace AirportAnarchy.Tests
{
    [Collection("game")]
    public class RulesTests
    {
        readonly GameFixture game;
        public RulesTests(GameFixture theGame) { game = theGame; }

        [Fact]
        public void RotatedRectanglesOverlapAsTurnedNotAsTheirBounds()
        {
            // Two 100 x 10 bars 40 apart: flat they overlap, both turned upright they are apart.
            var a = new RotatedRectangle(new Rectangle(-50, -5, 100, 10), 0);
            // Flat, a spans x from -50 to 50 and b from -10 to 90, so they share 40 to 50.
            var b = new RotatedRectangle(new Rectangle(-10, -5, 100, 10), 0);
            Assert.True(a.Intersects(b));
            a.Rotation = b.Rotation = MathHelper.PiOver2;
            Assert.False(a.Intersects(b));

            // Flat, one above the other, they are apart; one turned upright crosses the other.
            var c = new RotatedRectangle(new Rectangle(0, 30, 100, 10), 0);
            a.Rotation = 0;
            Assert.False(a.Intersects(c));
            c.SetPosition(new Vector2(-50, 30));
            c.Rotation = MathHelper.PiOver2;
            Assert.True(a.Intersects(c));
            Assert.True(c.Intersects(new Rectangle(-5, 60, 10, 10)));
            Assert.False(c.Intersects(new Rectangle(20, 30, 10, 10)));
        }

        [Fact]
        public void CollisionMapsAreIndexedByXThenY()
        {
            game.Do(() =>
            {
                var texture = new Texture2D(game.Game.GraphicsDevice, 4, 2);
                var data = new Color[8];
                // Color data is row-major, so index 3 on a 4-wide texture is x 3, y 0. The maps
                // are indexed [x][y]: four columns of two.
                data[3] = Color.White;                       // x 3, y 0
                texture.SetData(data);
                var template = new AirplaneTemplate { Texture = texture, NoseMap = texture, TailMap = texture };
                template.CreateCollisionMaps();
                Assert.Equal(4, template.CollisionArray.Length);
                Assert.Equal(2, template.CollisionArray[0].Length);
                Assert.True(template.CollisionArray[3][0].A > 0);
                // The same texture serves as the nose map, so it also has exactly one opaque
                // pixel.
                Assert.Equal(1, template.NoseArray.SelectMany(column => column).Count(c => c.A > 0));
            });
        }

        [Fact]
        public void SpritesKeepTheirCollisionRectangleAndFrameWithThem()
        {
            game.Do(() =>
            {
                var sprite = new Sprite();
                sprite.SetTexture(new Texture2D(game.Game.GraphicsDevice, 128, 64));
                // The viewport starts as the whole texture. SetAnimation's 64 x 64 frames then
                // shrink the collision rectangle, and Spawn moves it to the given position.
                Assert.Equal(new Rectangle(0, 0, 128, 64), sprite.Viewport);
                sprite.SetAnimation(64, 64, new[] { new Vector3(0, 0, 1), new Vector3(64, 0, 1) }, true);
                Assert.Equal(new Rectangle(0, 0, 64, 64), sprite.BoundingRectangle.CollisionRectangle);
                sprite.Spawn(new Vector2(300, 200));
                Assert.Equal(new Rectangle(300, 200, 64, 64), sprite.BoundingRectangle.CollisionRectangle);
            });
        }

        [Fact]
        public void FontGlyphsSpanEveryRowOfTheirInk()
        {
            game.Do(() =>
            {
                var texture = new Texture2D(game.Game.GraphicsDevice, 5, 4);
                var data = new Color[20];
                // On a 5-wide texture, indices 5 and 7 are row 1 and indices 10 and 12 are row 2,
                // both at columns 0 and 2. The ink covers two rows, so the measured height is 2.
                data[5] = data[10] = data[7] = data[12] = Color.White;   // columns 0 and 2, rows 1 and 2
                texture.SetData(data);
                var font = new CyviLix.PrettyFont();
                font.Init(texture, "AZ");
                Assert.Equal(2, font.MeasureStringY());
            });
        }

        [Fact]
        public void OnlyActiveSpawnsAreDrawnAndLandedOnesNever()
        {
            game.Do(() =>
            {
                var spawns = new SpawnPointController();
                // "O" has the largest chance but is inactive, and "G" is landed with chance 0. All
                // 50 draws must therefore give "S", while the arcade start spawns are only the
                // landed one.
                var flying = new SpawnPoint { Label = "S", Chance = 3 };
                var off = new SpawnPoint { Label = "O", Chance = 100, Active = false };
                var landed = new SpawnPoint { Label = "G", Chance = 0, IsLanded = true };
                spawns.Add(off, off.Label);
                spawns.Add(flying, flying.Label);
                spawns.Add(landed, landed.Label);
                spawns.CalcTotalChance();
                for (int i = 0; i < 50; i++) Assert.Same(flying, spawns.NextSpawn());
                Assert.Equal(new[] { landed }, spawns.GetArcadeStartSpawns());
            });
        }
    }
}
