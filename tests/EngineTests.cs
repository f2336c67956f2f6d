/*
 * Drives whole engine frames to check several screen and camera behaviours: the continue screen
 * and its countdown to game over, camera following and clamping, and the function keys. The camera
 * is expected to be the negated player position, offset by half of a 256x144 view.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Sneak.Tests
{
    public class EngineTests
    {
        [Fact]
        public void ContinueWaitsForItsTextsEnterRestartsAndTheCountEndsInGameOver()
        {
            var level = Play.Load(1);
            level.player.Position = new Vector2(60, 60);

            Engine.S.ShowContinue();
            Play.Frames(1, Keys.Enter);
            Assert.Equal("Continue", Play.Screen);
            // The Enter pressed on the first frame left the Continue screen up; after 4*35 frames
            // in total, Enter restarts the level.
            Play.Frames(4 * 35 - 1);
            Play.Frames(1, Keys.Enter);
            Assert.Equal("Game", Play.Screen);
            Assert.NotSame(level, Engine.S.activeLevel);
            // The restart builds a new level object, so the player is back at the level's start of
            // 48,48.
            Assert.Equal(new Vector2(48, 48), Engine.S.activeLevel.player.Position);

            Engine.S.ShowContinue();
            // With no key pressed for 4*35 + 9*35 frames, the countdown runs out and the game-over
            // screen follows.
            Play.Frames(4 * 35 + 9 * 35);
            Assert.Equal("GameOver", Play.Screen);
        }

        [Fact]
        public void TheCameraFollowsThePlayer()
        {
            Play.Load(1).player.Position = new Vector2(224, 150);
            Play.Frames(1);
            // At player 224,150 the camera becomes -(224-128), -(150-72) = -96,-78, which centres
            // the player in a 256x144 view.
            Assert.Equal(new Vector2(-(224 - 128), -(150 - 72)), Engine.S.camera);
        }

        [Fact]
        public void TheCameraStopsAtTheLevelsEdges()
        {
            var level = Play.Load(1);
            level.player.Position = new Vector2(400, 215);
            Play.Frames(1);
            // Level 1 is 448x256, so the camera stops at -(448-256), -(256-144) = -192,-112
            // instead of following the player further.
            Assert.Equal(new Vector2(-(448 - 256), -(256 - 144)), Engine.S.camera);

            level.player.Position = new Vector2(20, 20);
            Play.Frames(1);
            Assert.Equal(Vector2.Zero, Engine.S.camera);
        }

        [Fact]
        public void F4RestartsF5GoesOnAndF10OrAltEnterToggleFullScreen()
        {
            var level = Play.Load(0);
            var fullScreen = Engine.graphics.IsFullScreen;

            Play.Frames(1, Keys.F4);
            Assert.NotSame(level, Engine.S.activeLevel);
            Assert.Equal(0, Engine.S.activeLevel.Index);
            Play.Frames(1);
            Play.Frames(1, Keys.F5);
            Assert.Equal(1, Engine.S.activeLevel.Index);
            Play.Frames(1, Keys.F10);
            Assert.NotEqual(fullScreen, Engine.graphics.IsFullScreen);
            // Pressing Alt+Enter toggles full screen back, so the mode returns to the value it had
            // at the start.
            Play.Frames(1, Keys.LeftAlt, Keys.Enter);
            Assert.Equal(fullScreen, Engine.graphics.IsFullScreen);
        }
    }
}
