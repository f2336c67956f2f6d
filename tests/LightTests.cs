/*
 * Checks how lamps, walls, vision collision and low cover change the light value at a point. It
 * also checks a guard's view cone, which is aimed along his walking direction. Values under 100
 * count as dark and values of 155 or more count as lit.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Sneak.Tests
{
    public class LightTests
    {
        // the player stands at 92,100 (his eye at 100,113); a lamp at 92,32 shines from 100,40
        const string lamp = "<Light Type=\"0\" x=\"92\" y=\"32\" />";

        [Fact]
        public void LampsLightTheDarkAndWallsCastShadows()
        {
            Play.Load(Play.Write("True", lamp, colBase: "<rect x=\"80\" y=\"56\" w=\"40\" h=\"4\" />"), 1);

            Assert.True(Light.GetLightValue(70, 40) < 100);
            Assert.True(Light.GetLightValue(100, 70) >= 155);
            Assert.Equal(255, Light.GetLightValue(230, 130));
        }

        [Fact]
        public void TheViewStopsAtColVisAndAtLowCoverWhileDucking()
        {
            const string cover = "<rect x=\"80\" y=\"85\" w=\"40\" h=\"4\" />";
            // The same rectangle as ColVis leaves 100,70 lit, but as low cover it darkens that
            // point until a frame spent ducking with LeftControl.
            Play.Load(Play.Write("True", lamp, colVis: cover), 1);
            Assert.True(Light.GetLightValue(100, 70) >= 155);

            Play.Load(Play.Write("True", lamp, colDuck: cover), 1);
            Assert.True(Light.GetLightValue(100, 70) < 100);
            Play.Hold(1, Keys.LeftControl);
            Assert.True(Light.GetLightValue(100, 70) >= 155);
        }

        [Fact]
        public void AGuardsConePointsWhereHeWalks()
        {
            var level = Play.Load(Play.Write("True", "<NPC Name=\"Guard\" Dialog=\"RRRRRRRR\" Friendly=\"False\" x=\"60\" y=\"56\" />"), 1);
            // After two frames of walking right, the point 30 px ahead of the guard's centre is
            // dark and the point 30 px behind is lit.
            Play.Hold(2);
            var eye = Play.Npcs(level)[0].Center;

            Assert.True(Light.GetLightValue((int)eye.X + 30, (int)eye.Y) < 100);
            Assert.True(Light.GetLightValue((int)eye.X - 30, (int)eye.Y) >= 155);

            // the cone starts at his head (4 px below his top), not at a player's middle
            var top = Play.Npcs(level)[0].Position;
            Assert.True(Light.GetLightValue((int)top.X + 38, (int)top.Y - 10) < 100);
        }
    }
}
