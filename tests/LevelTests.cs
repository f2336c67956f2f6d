/*
 * Loads the shipped level 1 and small generated levels to check what a level reads from its file
 * and which malformed files it rejects. It also checks how the opening dialog advances on keys or
 * after a delay, and how the dialog holds actors still.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Sneak.Tests
{
    public class LevelTests
    {
        [Fact]
        public void ReadsSizeLightDialogCollisionAndObjects()
        {
            Play.Start();
            var level = new Level(Path.Combine("Content", "level1.oel"), 1);

            Assert.Equal(new Point(448, 256), new Point(level.Width, level.Height));
            Assert.Equal(255 - 40, level.AmbientLight);
            Assert.Equal(new[] { "The vault. Two treasures, two guards.", "Keep to the shadows." }, level.Dialog);
            Assert.Equal(1, level.DialogFreeze);
            Assert.False(level.Friendly);
            // These are the rectangle counts of the three collision layers: base, vision and low
            // cover.
            Assert.Equal(new[] { 12, 1, 2 }, new[] { level.collBase.Length, level.collVis.Length, level.collDuck.Length });
            Assert.Equal(new AABB(112, 64, 16, 16), level.collVis[0]);
            Assert.Equal(2, level.objects.OfType<Treasure>().Count());
            Assert.Equal(2, level.objects.OfType<PointLight>().Count());
            Assert.Single(level.objects.OfType<PlayerEnd>());
            // The NPC routes are the letter strings from the file, one letter per step, in object
            // order.
            Assert.Equal(new[] { "RRRRRRRLLLLLLL", "RRRRRRRRRRLLLLLLLLLL" },
                level.objects.OfType<Pawn>().Select(p => p.Controller).OfType<Pawn.NPCController>().Select(c => c.Route));
            Assert.Equal(new Vector2(48, 48), level.player.Position);
        }

        [Fact]
        public void CollisionMustBeRectanglesAndObjectsOfAKnownType()
        {
            Play.Start();
            var circle = Play.Write("False", "", colVis: "<circle x=\"0\" y=\"0\" r=\"4\" />");
            var door = Play.Write("False", "<Door x=\"0\" y=\"0\" />");

            // Any shape in a collision layer other than a rectangle throws, and so does an object
            // name the loader does not handle, such as Door.
            Assert.Equal("Collision must be rectangles!", Assert.Throws<Exception>(() => new Level(circle, 1)).Message);
            Assert.StartsWith("Not implented type", Assert.Throws<Exception>(() => new Level(door, 1)).Message);
        }

        [Fact]
        public void DialogGoesOnWithAKeyAndShowsTheTitleOnLevelZeroLinesEightAndNine()
        {
            var level = Play.Load(0, skipDialog: false);
            var title = new bool[9];
            // For each of the nine dialog lines, the test waits 11 frames, presses Space, and then
            // reads the title flag; true at indices 6 and 7 means the title shows while the eighth
            // and ninth lines are up.
            for (int line = 0; line < 9; line++)
            {
                Play.Hold(11);
                Play.Hold(1, Keys.Space);
                title[line] = Engine.S.DrawTitle;
            }

            Assert.Equal(new[] { false, false, false, false, false, false, true, true, false }, title);
            Assert.True(level.DialogComplete);
        }

        [Fact]
        public void DialogWaitsTenFramesGoesOnAfter200AndFreezesActorsUntilItsLine()
        {
            var level = Play.Load(1, skipDialog: false);
            var guard = Play.Npcs(level)[0];
            var start = guard.Position;

            Play.Hold(9);
            Play.Hold(1, Keys.Space);
            Play.Hold(1);
            Assert.Equal(start, guard.Position);
            Play.Hold(1, Keys.Space);
            Assert.NotEqual(start, guard.Position);
            // With no key pressed, the last line ends by itself after 200 frames: 199 frames are
            // not enough, and one more completes the dialog.
            Play.Hold(199);
            Assert.False(level.DialogComplete);
            Play.Hold(1);
            Assert.True(level.DialogComplete);
        }
    }
}
