/*
 * A moving character whose behaviour comes from a pluggable controller. Each Update the controller
 * fills pInput, and the pawn turns those flags into a facing Angle and a position change.
 * PlayerController reads the keyboard, plays footsteps and builds a detection meter, Found, from
 * light samples at the pawn's feet; pushing it past 1 calls ShowContinue. NPCController walks a
 * route of R/L/U/D letters and halts while the player is being seen. Only pawns driven by
 * PlayerController are clipped against the level's collision boxes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sneak
{
    class Pawn : Actor
    {
        public PawnController Controller { get; private set; }
        public PInput pInput { get; set; }

        /// <summary>
        /// Pixels per frame along each axis; NPCController scales it to 0.72.
        /// </summary>
        float Speed = 0.9f;

        public Pawn(Level level, int spriteID, PawnController controller)
            : base(level, spriteID)
        {
            if (controller == null) throw new ArgumentNullException();
            // The link must be set before Initialize below, because the controller's Initialize
            // reads and changes Pawn.
            controller.Pawn = this;
            Controller = controller;
            ColSize = new Point(10, 12);
            ColOffset = new Point(3, 7);

            // Initialize may replace the collision box set above, as NPCController does.
            controller.Initialize();
        }

        public override void Update()
        {
            // Controller runs first so pInput reflects this frame.
            Controller.Update();

            Vector2 moveDir = new Vector2();

            #region calc move

            // Up wins over Down and Left over Right when both are held. The horizontal checks run
            // second, so diagonal movement faces sideways. Angle values are 0 down, 1 right, 2 up,
            // 3 left.
            if (pInput.Up)
            {
                moveDir.Y = -1;
                Angle = 2;
            }
            else if (pInput.Down)
            {
                moveDir.Y = 1;
                Angle = 0;
            }
            if (pInput.Left)
            {
                moveDir.X = -1;
                Angle = 3;
            }
            else if (pInput.Right)
            {
                moveDir.X = 1;
                Angle = 1;
            }

            // Diagonals are not normalised, so their length is about 0.9 × 1.41 ≈ 1.27.
            moveDir *= Speed;

            // Ducking cuts each axis to a fifth, 0.18 for the player.
            if (pInput.Duck) moveDir *= .2f;

            if (Controller is PlayerController)
                Collide(ref moveDir, Level.collBase, Level.collDuck);
            
            #endregion

            Position += moveDir;
        }

        public override void DrawOverlay(SpriteBatch sb)
        {
            base.DrawOverlay(sb);
            Controller.DrawOverlay(sb);
        }

        public override void OnHit(Actor actor)
        {
            Controller.OnHit(actor);
            base.OnHit(actor);
        }

        /// <summary>
        /// Predicts the hitbox after velocity. For each overlapping box it picks the side with the
        /// least penetration and trims velocity so the pawn stops flush. Example: Bottom 100,
        /// velocity.Y 0.9, box.Top 100.5 gives fromTop 0.4, the smallest, so velocity.Y becomes
        /// 0.5. nextBox is not recomputed, so later boxes are tested against the first prediction.
        /// </summary>
        private void Collide(ref Vector2 velocity, params AABB[][] collision)
        {
            AABB HitBox = this.GetCollision();
            AABB nextBox = new AABB(HitBox.X + velocity.X, HitBox.Y + velocity.Y,
                                  HitBox.Width, HitBox.Height);

            foreach (AABB[] aabbs in collision)
            {
                foreach (AABB box in aabbs)
                {
                    if (nextBox.Intersects(box))
                    {
                        float fromTop = nextBox.Bottom - box.Top;
                        float fromBottom = box.Bottom - nextBox.Top;
                        float fromRight = box.Right - nextBox.Left;
                        float fromLeft = nextBox.Right - box.Left;
                        // Comparisons are strict, so ties fall through to later branches, with the
                        // bottom case last.
                        if (fromTop < fromBottom && fromTop < fromLeft && fromTop < fromRight)
                            velocity.Y = box.Top - HitBox.Bottom;
                        else if (fromRight < fromBottom && fromRight < fromLeft)
                            velocity.X = box.Right - HitBox.Left;
                        else if (fromLeft < fromBottom)
                            velocity.X = box.Left - HitBox.Right;
                        else
                            velocity.Y = box.Bottom - HitBox.Y;
                    }
                }
            }
        }

        public struct PInput
        {
            public bool Up;
            public bool Down;
            public bool Left;
            public bool Right;
            public bool Use;
            public bool Duck;

            /// <summary>
            /// Use and Duck do not count as moving.
            /// </summary>
            public bool moving()
            {
                return Up || Down || Left || Right;
            }

            #region operators

            public static bool operator ==(PInput a, PInput b)
            {
                if (a.Up == b.Up
                    && a.Down == b.Down
                    && a.Left == b.Left
                    && a.Right == b.Right
                    && a.Use == b.Use
                    && a.Duck == b.Duck)
                    return true;
                else
                    return false;
            }

            public static bool operator !=(PInput a, PInput b)
            {
                if (a.Up == b.Up
                    && a.Down == b.Down
                    && a.Left == b.Left
                    && a.Right == b.Right
                    && a.Use == b.Use
                    && a.Duck == b.Duck)
                    return false;
                else
                    return true;
            }
            #endregion
        }

        #region classes
        public abstract class PawnController
        {
            public Pawn Pawn { get; set; }

            public virtual void Initialize() { }
            public virtual void Update() { }
            public virtual void OnHit(Actor actor) { }
            public virtual void DrawOverlay(SpriteBatch sb) { }
        }

        public class PlayerController : PawnController
        {
            /// <summary>
            /// Detection meter from 0 to 1, drawn as the red bar in DrawOverlay.
            /// </summary>
            public float Found = 0;
            public bool Ducking { get { return Pawn.pInput.Duck; } }

            /// <summary>
            /// True only on frames where Found rose before decay.
            /// </summary>
            public bool Seen { get; private set; }

            /// <summary>
            /// Counts moving frames; a footstep plays every 12th.
            /// </summary>
            int walkTime = 0;

            /// <summary>
            /// Samples a 3 by 3 grid. Each qualifying sample adds increase, and at most findsMax
            /// count per frame, so Found rises by at most 0.02 per frame.
            /// </summary>
            int checkGrid = 3;
            float increase = .005f;
            float decrease = .005f;
            int findsMax = 4;

            public override void Initialize()
            {
                Pawn.LightType = LightType.Player;
                base.Initialize();
            }

            public override void Update()
            {
                PInput input = new PInput();
                input.Up = Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.Up);
                input.Down = Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.Down);
                input.Left = Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.Left);
                input.Right = Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.Right);
                // Use reads KeyPressed, while the other flags read KeyDown.
                input.Use = Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Space);
                input.Duck = Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.LeftControl);

                Pawn.pInput = input;

                if (Pawn.pInput.moving())
                {
                    walkTime++;
                    if (walkTime > 11)
                    {
                        // Next(2) + 1 gives "walk1" or "walk2".
                        Sound.PlaySound("walk" + (Engine.S.rand.Next(2) + 1), 0);
                        walkTime = 0;
                    }
                }

                if (!Pawn.Level.Friendly)
                {
                    float before = Found;
                    // A sample counts when its light value is below the smaller of these two
                    // derived thresholds.
                    int ambientSeen = Math.Min((Pawn.Level.AmbientLight - 5), (Light.PlayerAmbientCenter - 14));
                    int count = 0;
                    for (int col = 0; col < checkGrid; col++)
                        for (int row = 0; row < checkGrid; row++)
                        {
                            // With a 10 by 12 box, integer division gives x offsets 0, 5, 10 and y
                            // offsets 0, 4, 8 from the grid origin.
                            Point footPos = new Point(
                                    (int)(Pawn.Position.X + Pawn.ColOffset.X + (Pawn.ColSize.X / (checkGrid - 1) * col)),
                                    (int)(Pawn.Position.Y + Pawn.ColOffset.X + (Pawn.ColSize.Y / (checkGrid) * row))
                                );
                            byte lightValue = Light.GetLightValue(footPos.X, footPos.Y);
                            if (lightValue < ambientSeen)
                            {
                                Found += increase;
                                count++;
                                if (count >= findsMax)
                                {
                                    col = 9999; // end guaranteed! good.
                                    break;
                                }
                            }
                        }
                    // Compared before decay, so a single counted sample still sets Seen even
                    // though decay cancels its 0.005.
                    Seen = Found > before;
                    if (Seen) Sound.PlaySound("alert1", 250);

                    if (Found > 0) Found = Math.Max(0, Found - decrease);
                    // Decay runs first, so Found must still exceed 1 after it; it is then held at
                    // 1 and ShowContinue runs.
                    if (Found > 1)
                    {
                        Found = 1;
                        Engine.S.ShowContinue();
                    }
                }

                base.Update();
            }

            public override void DrawOverlay(SpriteBatch sb)
            {
                // Bar 4 pixels high at screen position (20, 120), offset by the camera; at Found 1
                // it is 216 pixels wide.
                sb.Draw(Engine.S.pixel, new Rectangle(20 - (int)Engine.S.camera.X, 120 - (int)Engine.S.camera.Y, (int)(Found * 216), 4), Color.Red);
                base.DrawOverlay(sb);
            }
        }

        public class NPCController : PawnController
        {
            public string Name;
            public string Route;
            public bool Friendly;

            /// <summary>
            /// cIndex is the current route letter and cStart the position where that letter's
            /// segment began.
            /// </summary>
            int cIndex = 0;
            private Vector2 cStart;
            int c;
            public override void Initialize()
            {
                // Slows NPCs to 0.72 and gives them a smaller 4 by 4 box.
                Pawn.Speed *= .8f;
                Pawn.LightType = LightType.Cone;

                c = Engine.S.rand.Next(200);

                cStart = Pawn.Position;
                Pawn.ColSize = new Point(4, 4);
                Pawn.ColOffset = new Point(6, 2);

                base.Initialize();
            }

            public override void Update()
            {
                // NPCs freeze, with empty input, while Friendly or while the player was seen this
                // frame.
                if (!Friendly && !Pawn.Level.playerC.Seen)
                {
                    PInput input = new PInput();

                    if (Route.Length > 0)
                    {
                        if (cStart == Vector2.Zero) cStart = Pawn.Position; // Initialize ran before the level placed him
                        // Every 16 pixels of straight-line travel moves to the next letter,
                        // wrapping to 0. "RRDL" walks 32 right, 16 down, 16 left, then repeats.
                        if (Vector2.Distance(cStart, Pawn.Position) >= 16)
                        {
                            cIndex++;
                            cStart = Pawn.Position;
                            if (cIndex >= Route.Length) cIndex = 0;
                        }
                        // A letter other than R, L, U or D gives no input. The pawn never covers
                        // 16 pixels, so it stays on that letter.
                        pressCommand(ref input, Route[cIndex]);
                    }

                    Pawn.pInput = input;
                }
                else Pawn.pInput = new PInput();

                base.Update();
            }

            private void pressCommand(ref PInput input, char command)
            {
                if (command == 'R') input.Right = true;
                if (command == 'L') input.Left = true;
                if (command == 'U') input.Up = true;
                if (command == 'D') input.Down = true;
            }
        }
        #endregion
    }
}
