/*
 * Checks sound playback: a time is recorded for each effect name to block repeats of that effect
 * for 300 ms, and each level plays the song whose index matches its own.
 */
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Sneak.Tests
{
    public class SoundTests
    {
        [Fact]
        public void AnEffectPlaysByNameAndNotAgainWithin300ms()
        {
            Play.Start();
            Play.SoundsPlayed.Clear();

            Sound.PlaySound("pickup1");
            // The recorded time stays the same on a second call within 300 ms, and after a 310 ms
            // sleep a later time is stored.
            var until = Play.SoundsPlayed["pickup1"];
            Sound.PlaySound("pickup1");
            Assert.Equal(until, Play.SoundsPlayed["pickup1"]);
            Thread.Sleep(310);
            Sound.PlaySound("pickup1");
            Assert.True(Play.SoundsPlayed["pickup1"] > until);
            Sound.PlaySound("nosuchsound");
            // An unknown effect name records nothing.
            Assert.False(Play.SoundsPlayed.ContainsKey("nosuchsound"));
        }

        [Fact]
        public void EachLevelPlaysAMusicTrack()
        {
            Play.Load(0);
            Play.Frames(1);
            // Running a frame of level 0 makes song 0 current, and level 1 selects song 1, which
            // is then playing.
            Assert.Equal(0, Play.Private(typeof(Sound), "currentSongIndex"));

            Play.Load(1);
            Play.Frames(1);
            Assert.Equal(1, Play.Private(typeof(Sound), "currentSongIndex"));
            Assert.Equal(SoundState.Playing, ((SoundEffectInstance)Play.Private(typeof(Sound), "currentSong")).State);
        }
    }
}
