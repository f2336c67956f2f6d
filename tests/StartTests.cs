/*
 * Checks the state left by the first engine frame: a 1280x720 back buffer, two loaded levels, and
 * level 0 active with its player placed at the PlayerStart object.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Sneak.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensTheWindowLoadsEveryLevelAndMakesLevelZeroActive()
        {
            var engine = Play.Start();

            Assert.Equal(1280, engine.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(720, engine.GraphicsDevice.PresentationParameters.BackBufferHeight);
            // The levels list is read from the engine's private field, and its count of 2 is the
            // number of level files loaded at start.
            Assert.Equal(2, ((List<Level>)Play.Private(engine, "levels")).Count);
            Assert.Equal(0, Play.FirstActive.Index);
            Assert.Equal(Play.FirstActive.objects.OfType<PlayerStart>().Single().Position, Play.FirstActive.player.Position);
        }
    }
}
