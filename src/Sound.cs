/*
 * Loads every compiled sound and music asset found under the content root and plays them by short
 * name. PlaySound starts a new instance of a sound effect unless that name is still inside its
 * cooldown. Update is called repeatedly: it stops the music when no level is active, and starts
 * the track picked from the active level's Index whenever that index changes.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace Sneak
{
    static class Sound
    {
        /// <summary>
        /// Keyed by asset path relative to its own folder, without extension; safes maps a sound
        /// name to the time before which it may not replay.
        /// </summary>
        private static Dictionary<string, SoundEffect> music = new Dictionary<string, SoundEffect>();
        private static Dictionary<string, SoundEffect> sfx = new Dictionary<string, SoundEffect>();
        private static Dictionary<string, DateTime> safes = new Dictionary<string, DateTime>();

        /// <summary>
        /// The playing track and the level Index it was chosen for, so Update can tell when the
        /// level changes.
        /// </summary>
        private static SoundEffectInstance currentSong;
        private static int currentSongIndex;

        public static void LoadAll()
        {
            string path = Engine.content.RootDirectory + "/sounds/";
            string[] files = Directory.GetFiles(path, "*.xnb", SearchOption.AllDirectories);

            for (int i = 0; i < files.Length; i++)
            {
                // With RootDirectory "Content", "Content/sounds/step.xnb" becomes "sounds/step",
                // the asset name Load expects, and the key drops the leading folder to give
                // "step". A later file with the same key replaces the earlier one.
                files[i] = files[i].Substring(files[i].IndexOf("/") + 1);
                files[i] = files[i].Substring(0, files[i].LastIndexOf("."));

                SoundEffect se = Engine.content.Load<SoundEffect>(files[i]);
                sfx[files[i].Substring(files[i].IndexOf("/") + 1)] = se;
            }

            path = Engine.content.RootDirectory + "/music/";
            files = Directory.GetFiles(path, "*.xnb", SearchOption.AllDirectories);

            for (int i = 0; i < files.Length; i++)
            {
                files[i] = files[i].Substring(files[i].IndexOf("/") + 1);
                files[i] = files[i].Substring(0, files[i].LastIndexOf("."));

                SoundEffect se = Engine.content.Load<SoundEffect>(files[i]);
                music[files[i].Substring(files[i].IndexOf("/") + 1)] = se;
            }
        }

        public static void PlaySound(string name, int safe = 250)
        {
            // The cooldown applied is always 300 ms, whatever the caller passes.
            safe = 300;
            SoundEffect se;
            DateTime safeTime;

            // Calls inside the cooldown are dropped. The time is recorded only when a sound is
            // found and played, so unknown names do nothing and set no cooldown.
            if (safes.TryGetValue(name, out safeTime) && safeTime > DateTime.Now)
                return;

            if (sfx.TryGetValue(name, out se))
            {
                // A fresh instance for each play lets a sound overlap itself once its cooldown has
                // passed.
                SoundEffectInstance sei = se.CreateInstance();
                sei.Play();

                if (safe > 0)
                    safes[name] = DateTime.Now + TimeSpan.FromMilliseconds(safe);
            }
        }

        public static void Update()
        {
            // Stops the music once no level is active.
            if (Engine.S.activeLevel == null && currentSong != null)
            {
                currentSong.Stop();
                currentSong = null;
            }
            else if (Engine.S.activeLevel != null && (currentSong == null || currentSongIndex != Engine.S.activeLevel.Index))
            {
                if (currentSong != null)
                    currentSong.Stop();

                // The track is Index modulo the number of loaded tracks, taken in the dictionary's
                // enumeration order: with 3 tracks, Index 4 plays the second. At least one music
                // asset must be loaded, or the modulo divides by zero.
                currentSong = music.Values.ElementAt(Engine.S.activeLevel.Index % music.Count).CreateInstance();
                currentSongIndex = Engine.S.activeLevel.Index;
                currentSong.Play();
            }


        }

    }
}
