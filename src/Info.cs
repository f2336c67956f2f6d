/*
 * A readable sign that shows its text for one second after it was last touched. The text is drawn
 * centred on the actor and kept inside the visible screen area. The static active field is shared
 * by every sign, so only the most recently touched one draws even when several overlap. The read
 * sound plays only when the text was not already showing, so standing on the sign does not replay
 * it every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Sneak
{
    class Info : Actor
    {
        public string Text { get; private set; }
        /// <summary>
        /// Time until which the text stays visible; each hit pushes it one second past the current
        /// time.
        /// </summary>
        DateTime show;
        Vector2 measures;
        Vector2 origin;
        static Info active;

        public Info(Level level, string text) : base(level, -1)
        {
            Text = text;
            ColSize = new Point(20, 20);
            ColOffset = new Point(-2, -2);
            // Measured once because Text never changes after construction; origin is half the
            // size, so Center minus origin centres the text.
            measures = Engine.S.font0.MeasureString(text);
            origin = measures / 2;
        }

        public override void OnHit(Actor actor)
        {
            active = this;
            // Runs only when the last display has expired, meaning the first touch or a touch
            // after a gap of more than a second.
            if (show < DateTime.Now) Sound.PlaySound("read2", 250);
            show = DateTime.Now + TimeSpan.FromSeconds(1); 
            base.OnHit(actor);
        }

        public override void DrawOverlay(SpriteBatch sb)
        {
            // Text also waits for any level dialog to finish.
            if (DateTime.Now < show && active == this && Level.DialogComplete)
            {
                Vector2 dPos = Center - origin;
                // Visible area runs from -camera to GameX - camera. Example: GameX 320, camera.X
                // -100, text 80 wide at X 380 gives a right edge of 460, past 420, so X becomes
                // 340. The left and top checks run last, so for text wider than the screen the
                // left edge wins.
                if (dPos.X + measures.X > Engine.GameX - Engine.S.camera.X) dPos.X = Engine.GameX - Engine.S.camera.X - measures.X;
                if (dPos.Y + measures.Y > Engine.GameY - Engine.S.camera.Y) dPos.Y = Engine.GameY - Engine.S.camera.Y - measures.Y;
                if (dPos.X < -Engine.S.camera.X) dPos.X = -Engine.S.camera.X;
                if (dPos.Y < -Engine.S.camera.Y) dPos.Y = -Engine.S.camera.Y;


                // Black copy offset by one pixel, drawn first as a shadow under the white text.
                sb.DrawString(Engine.S.font0, Text,
                    dPos + Vector2.One, Color.Black);

                sb.DrawString(Engine.S.font0, Text,
                    dPos, Color.White);
            }
            base.DrawOverlay(sb);
        }
    }
}
