/*
 * Base game object: holds a position, an optional cropped sprite that follows that position, and a
 * collision box offset from it. Subclasses override Update, Draw, DrawOverlay and OnHit, and the
 * level calls them each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sneak
{
    class Actor
    {
        #region Fields
        public Vector2 Position
        {
            get { return pos; }
            set
            {
                pos = value;
                if (Sprite != null)
                    Sprite.Position = value;
            }
        }
        /// <summary>
        /// Middle of the collision box, e.g. Position (100,50), ColOffset (3,3) and ColSize (10,10)
        /// give (108,58); ColSize is halved with integer division.
        /// </summary>
        public Vector2 Center { get { return new Vector2(Position.X + ColOffset.X + ColSize.X / 2, Position.Y + ColOffset.Y + ColSize.Y / 2); } }
        public int Angle;

        public Level Level { get; private set; }
        private Vector2 pos;


        protected Sprite Sprite;
        public LightType LightType = LightType.None;

        public Point ColSize = new Point(10, 10);
        public Point ColOffset = new Point(3, 3);

        #endregion

        public Actor(Level level, int spriteID = -1)
        {
            this.Level = level;
            if (spriteID >= 0)
            {
                // Cells are 16x20 in rows of 16, so spriteID 17 crops (16,20). A negative spriteID
                // leaves Sprite null, and Draw then draws nothing.
                this.Sprite = new Sprite(Engine.content.Load<Texture2D>("actors0"), 16, 20) { Crop = new Rectangle(spriteID % 16 * 16, spriteID / 16 * 20, 16, 20) };
                this.Sprite.Position = pos;
            }
        }

        public virtual void Update()
        {
        }
        public virtual void Draw(SpriteBatch sb)
        {
            if (Sprite != null)
                Sprite.Draw(sb);
        }
        public virtual void DrawOverlay(SpriteBatch sb)
        {

        }

        public virtual void OnHit(Actor actor) { }
        public AABB GetCollision() { return new AABB(Position + ColOffset.ToVector2(), new Vector2(ColSize.X, ColSize.Y)); }
    }
}
