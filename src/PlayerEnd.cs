/*
 * A level exit. Touching it completes the level once dialog is finished and every Treasure object
 * is Found. If any treasure is still missing, a reminder dialog is shown instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Sneak
{
    class PlayerEnd : Actor
    {
        public PlayerEnd(Level level)
            : base(level, 3)
        {
            ColSize = new Point(20, 20);
            ColOffset = new Point(-2, -2);
        }

        public override void OnHit(Actor actor)
        {
            // Any unfound Treasure blocks the exit; a level with no treasures completes on first
            // touch.
            bool treasureMissing = false;
            foreach (Actor other in Level.objects)
                if (other is Treasure && !(other as Treasure).Found)
                    treasureMissing = true;

            // While dialog is running, touching the exit does nothing.
            if (Level.DialogComplete)
            {
                if (!treasureMissing)
                    Engine.S.OnLevelComplete();
                else
                    Level.ShowDialog("Still need to find stome stuff before I leave..",3);
            }
            base.OnHit(actor);
        }
    }
}
