/*
 * Checks guard movement. Each route letter moves a guard about 16 pixels, the route repeats from
 * the start once it ends, and friendly NPCs stay where they were placed.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace Sneak.Tests
{
    public class GuardTests
    {
        [Fact]
        public void AGuardWalksHisRoute()
        {
            var guard = Play.Npcs(Play.Load(1))[0];
            var start = guard.Position;

            // 23 frames carry the first guard of level 1 about one letter (16 to 17 px) along X
            // while Y stays unchanged.
            Play.Hold(23);

            Assert.InRange(guard.Position.X - start.X, 16, 17);
            Assert.Equal(start.Y, guard.Position.Y);
        }

        [Fact]
        public void EachLetterIsSixteenPixelsTheRouteLoopsAndAFriendlyOneStands()
        {
            // Route DUUD goes down 16, up 32, then down 16, which ends back at y 30, so the
            // position can be checked after each whole loop of four letters.
            var level = Play.Load(Play.Write("True", "<NPC Name=\"Guard\" Dialog=\"DUUD\" Friendly=\"False\" x=\"30\" y=\"30\" /><NPC Name=\"Butler\" Dialog=\"DDUU\" Friendly=\"True\" x=\"150\" y=\"30\" />"), 1);
            var npcs = Play.Npcs(level);

            Play.Hold(22);
            Assert.InRange(npcs[0].Position.Y - 30, 16, 17);
            Play.Hold(3 * 23);
            Assert.Equal(30, npcs[0].Position.Y, 2);
            Play.Hold(4 * 23);
            Assert.Equal(30, npcs[0].Position.Y, 2);
            Assert.Equal(new Vector2(150, 30), npcs[1].Position);
        }
    }
}
