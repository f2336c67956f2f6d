using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Sneak.Tests
{
    /// <summary>
    /// The one Engine of the test process, started as Program.Main starts it, and the means to drive it:
    /// keys through Input and Level.Update, or whole frames with keys held on MonoGame's keyboard.
    /// </summary>
    static class Play
    {
        /// <summary>
        /// A private static field of MonoGame's Keyboard: this depends on the field's name. If it
        /// is missing, KeysDown fails.
        /// </summary>
        static readonly FieldInfo keyboard = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// The level active right after the engine started, before any test replaced it.
        /// </summary>
        public static Level FirstActive { get; private set; }

        public static Engine Start()
        {
            if (Engine.S == null)
            {
                // Relative Content paths are resolved from the test output folder.
                Directory.SetCurrentDirectory(AppContext.BaseDirectory);
                // Without a fixed time step, each RunOneFrame runs an Update at once instead of
                // waiting for its time.
                new Engine() { IsFixedTimeStep = false }.RunOneFrame();
                FirstActive = Engine.S.activeLevel;
            }
            return Engine.S;
        }

        public static Level Load(int index, bool skipDialog = true)
        {
            return Load(Path.Combine("Content", "level" + index + ".oel"), index, skipDialog);
        }

        /// <summary>Makes a fresh copy of the level active on the game screen, past its dialog (F2+F3) unless told.</summary>
        public static Level Load(string path, int index, bool skipDialog = true)
        {
            // Restarts first, then replaces the level with a new one read from the file.
            Start().RestartLevel();
            Engine.S.activeLevel = new Level(path, index);
            Engine.S.camera = Vector2.Zero;
            // Clears keys left held by the last test. The first frame of Hold copies this into
            // LastKey.
            Input.CurrentKey = new KeyboardState();
            Light.CalcLight(Engine.S.activeLevel); // else its first frame reads the light that the last test left
            if (skipDialog)
                Hold(1, Keys.F2, Keys.F3);
            return Engine.S.activeLevel;
        }

        /// <summary>Holds the keys for some frames of the active level.</summary>
        public static void Hold(int frames, params Keys[] keys)
        {
            for (int i = 0; i < frames; i++)
            {
                // Shifting LastKey first means a key held over several frames is pressed only on
                // the first.
                Input.LastKey = Input.CurrentKey;
                Input.CurrentKey = new KeyboardState(keys);
                Engine.S.activeLevel.Update();
            }
        }

        /// <summary>Runs whole Engine frames (Update and Draw) with the keys held on the keyboard.</summary>
        public static void Frames(int count, params Keys[] keys)
        {
            KeysDown(keys);
            for (int i = 0; i < count; i++)
                Engine.S.RunOneFrame();
            // Releases every key, so nothing stays held into the next call.
            KeysDown();
        }

        /// <summary>Sets the keys that MonoGame's keyboard reports as down.</summary>
        public static void KeysDown(params Keys[] keys)
        {
            keyboard.SetValue(null, new List<Keys>(keys));
        }

        /// <summary>
        /// Writes a one-view level (256x144, unlit, no dialog, the player at 92,100) with the objects and collision,
        /// and a wall along its top: the light needs at least one.
        /// </summary>
        public static string Write(string friendly, string objects, string colBase = "", string colVis = "", string colDuck = "")
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<level width=\"256\" height=\"144\" Light=\"0\" PreDialog=\"\" FreezeUntilDialog=\"0\" Friendly=\"" + friendly + "\">"
                + "<ColBase><rect x=\"0\" y=\"0\" w=\"256\" h=\"4\" />" + colBase + "</ColBase><ColVis>" + colVis + "</ColVis><ColDuck>" + colDuck + "</ColDuck>"
                + "<Tile0 tileset=\"tiles\">-1</Tile0><Tile1 tileset=\"tiles\">-1</Tile1><Tile2 tileset=\"tiles\">-1</Tile2><Tile3 tileset=\"tiles\">-1</Tile3>"
                + "<Obj><PlayerStart x=\"92\" y=\"100\" />" + objects + "</Obj></level>");
            return path;
        }

        public static Pawn[] Npcs(Level level)
        {
            // The player's Pawn has a different controller, so it is left out.
            return level.objects.OfType<Pawn>().Where(p => p.Controller is Pawn.NPCController).ToArray();
        }

        public static string Screen
        {
            get { return Private(Engine.S, "screen").ToString(); }
        }

        public static Dictionary<string, DateTime> SoundsPlayed
        {
            get { return (Dictionary<string, DateTime>)Private(typeof(Sound), "safes"); }
        }

        public static object Private(object owner, string name)
        {
            // A Type as owner reads a static field, with no instance.
            var type = owner as Type ?? owner.GetType();
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(owner is Type ? null : owner);
        }
    }
}
