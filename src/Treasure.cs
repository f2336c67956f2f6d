/*
 * An actor that plays a pickup sound on its first hit and then stops drawing itself once Found is
 * set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Sneak
{
    class Treasure : Actor
    {
        public bool Found = false;
        public Treasure(Level level)
            : base(level,1)
        {
        }

        public override void OnHit(Actor actor)
        {
            // Found is tested before it is set, so the sound plays only on the first hit, while
            // base OnHit still runs on every hit.
            if (!Found) Sound.PlaySound("pickup1", 250);
            Found = true;
            base.OnHit(actor);
        }

        public override void Draw(SpriteBatch sb)
        {
            if (!Found)
                base.Draw(sb);
        }
    }
}
