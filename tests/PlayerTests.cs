/*
 * Checks the player's movement, collision and ducking. It also checks the detection bar that light
 * fills and darkness drains, along with pickups, the exit rules and sign text drawn to the back
 * buffer.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Sneak.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// The lamp sits just above the generated level's player start of 92,100.
        /// </summary>
        const string lampAtPlayer = "<Light Type=\"0\" x=\"92\" y=\"90\" />";

        [Fact]
        public void ArrowKeysMoveThePlayerWithStepSounds()
        {
            var player = Play.Load(0).player;
            var start = player.Position;
            Play.SoundsPlayed.Clear();

            Play.Hold(12, Keys.Right);
            Play.Hold(10, Keys.Down);

            // The player moves 0.9 px per frame, so 12 frames right give 10.8 px and 10 frames
            // down give 9 px.
            Assert.Equal(start.X + 12 * 0.9f, player.Position.X, 3);
            Assert.Equal(start.Y + 10 * 0.9f, player.Position.Y, 3);
            Assert.Contains(Play.SoundsPlayed.Keys, name => name.StartsWith("walk"));
        }

        [Fact]
        public void WallsAndLowCoverStopThePlayerAndDuckingSlowsHim()
        {
            var player = Play.Load(0).player;
            var start = player.Position;

            Play.Hold(10, Keys.LeftControl, Keys.Right);
            // Ducking multiplies the speed by 0.2, so 10 frames give 10 * 0.9 * 0.2 = 1.8 px.
            Assert.Equal(start.X + 10 * 0.9f * 0.2f, player.Position.X, 3);
            Play.Hold(60, Keys.Up);
            // The top of the collision box stops at a wall face at y 16, which puts the position
            // at 16 minus the box offset.
            Assert.Equal(16 - player.ColOffset.Y, player.Position.Y, 3);
            player.Position = new Vector2(70, 120);
            Play.Hold(60, Keys.Down);
            // Going down, the bottom of the collision box stops at y 160.
            Assert.Equal(160 - player.ColOffset.Y - player.ColSize.Y, player.Position.Y, 3);
        }

        [Fact]
        public void LightFillsTheBarUntilTheContinueScreen()
        {
            var player = Play.Load(Play.Write("False", lampAtPlayer), 1).playerC;

            Play.Hold(1);
            Assert.True(player.Seen);
            Assert.True(player.Found > 0);
            Play.Hold(100);
            // After 101 frames in the lamp's light the bar is full at 1, and the continue screen
            // comes up.
            Assert.Equal(1, player.Found);
            Assert.Equal("Continue", Play.Screen);
        }

        [Fact]
        public void DarknessDrainsTheBarFriendlyLevelsNeverSeeAndGuardsStopWhileSeen()
        {
            var player = Play.Load(Play.Write("False", ""), 1).playerC;
            player.Found = 0.5f;
            Play.Hold(10);
            // With no light the bar drains 0.005 per frame: 0.5 - 10 * 0.005 = 0.45.
            Assert.Equal(0.45f, player.Found, 3);

            player = Play.Load(Play.Write("True", lampAtPlayer), 1).playerC;
            Play.Hold(100);
            // On a friendly level the bar stays at 0 even under the lamp.
            Assert.Equal(0, player.Found);

            var level = Play.Load(Play.Write("False", lampAtPlayer + "<NPC Name=\"Guard\" Dialog=\"RRRRRRRR\" Friendly=\"False\" x=\"10\" y=\"10\" />"), 1);
            var guard = Play.Npcs(level)[0];
            Play.Hold(1);
            var seenAt = guard.Position;
            Play.Hold(10);
            Assert.True(level.playerC.Seen);
            // The guard keeps the position he had on the first frame because the player is seen,
            // so he stops walking.
            Assert.Equal(seenAt, guard.Position);
        }

        [Fact]
        public void TouchingATreasurePicksItUp()
        {
            var level = Play.Load(0);
            var treasure = level.objects.OfType<Treasure>().Single();

            level.player.Position = treasure.Position;
            Play.Hold(1);

            Assert.True(treasure.Found);
        }

        [Fact]
        public void TheExitWithEveryTreasureFoundStartsTheNextLevel()
        {
            var level = Play.Load(0);
            level.objects.OfType<Treasure>().Single().Found = true;

            level.player.Position = level.objects.OfType<PlayerEnd>().Single().Position;
            Play.Hold(1);

            Assert.Equal(1, Engine.S.activeLevel.Index);
        }

        [Fact]
        public void TheExitWaitsForTheDialogAndEveryTreasureAndEndsTheGameAfterTheLastLevel()
        {
            var level = Play.Load(0);
            level.player.Position = level.objects.OfType<PlayerEnd>().Single().Position;
            Play.Hold(1);
            Assert.Same(level, Engine.S.activeLevel);
            // Reaching the exit with the treasure still missing keeps the same level and sets the
            // waiting text.
            Assert.Equal("Still need to find stome stuff before I leave..", Play.Private(level, "tempDialog"));

            level = Play.Load(0, skipDialog: false);
            level.objects.OfType<Treasure>().Single().Found = true;
            level.player.Position = level.objects.OfType<PlayerEnd>().Single().Position;
            Play.Hold(1);
            // Even with every treasure found, the exit does nothing while the dialog is still
            // running.
            Assert.Same(level, Engine.S.activeLevel);

            level = Play.Load(1);
            foreach (var treasure in level.objects.OfType<Treasure>())
                treasure.Found = true;
            level.player.Position = level.objects.OfType<PlayerEnd>().Single().Position;
            Play.Hold(1);
            // Level 1 is the last of the two levels, so clearing it shows the Complete screen
            // instead of loading another level.
            Assert.Equal("Complete", Play.Screen);
        }

        [Fact]
        public void TouchingASignShowsItsText()
        {
            var level = Play.Load(0);
            var pixels = new Color[Engine.ScreenX * Engine.ScreenY];
            Play.Frames(1);
            Engine.S.GraphicsDevice.GetBackBufferData(pixels);
            // Before the player touches the sign, no pixel is pure white; afterwards its text puts
            // some on screen.
            Assert.DoesNotContain(Color.White, pixels);

            level.player.Position = level.objects.OfType<Info>().Single().Position;
            Play.Frames(1);
            Engine.S.GraphicsDevice.GetBackBufferData(pixels);
            Assert.Contains(Color.White, pixels);
        }
    }
}
