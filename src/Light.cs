/*
 * Builds a per-pixel darkness map of the screen each frame and draws it as a black overlay whose
 * alpha is that darkness. Initialize precomputes falloff stamps for the player, omni lights and
 * four cone facings, sets up the mask resources, and must run before CalcLight. CalcLight uses
 * createVertexMask and renderMask to draw shadow geometry into the shared render target and reads
 * it back. It then stamps each actor's light onto an ambient-filled buffer wherever no shadow
 * covers the pixel. Draw shows the result, and GetLightValue reads the same buffer by world
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sneak
{
    static class Light
    {
        /// <summary>
        /// Reused scratch lists for createVertexMask: vlist gathers shadow triangle vertices and
        /// plist holds the two or three silhouette corners of one box. Both are cleared on each
        /// use.
        /// </summary>
        private static List<VertexPositionColor> vlist = new List<VertexPositionColor>();
        private static List<Vector2> plist = new List<Vector2>(3);
        /// <summary>
        /// Colour of every shadow vertex; only coverage matters, since CalcLight tests mask alpha
        /// against zero.
        /// </summary>
        private static readonly Color c = Color.White;

        public const bool DRAWVIEWMASK = false;
        public const bool CULLLIGHTSFROMVIEW = true;
        public const bool CULLLIGHTS = true;
        public const bool DRAWPLAYERLIGHTFOUNDCHECKS = false;

        private const int omniRadius = 64;
        private const int coneRadius = 64;
        private const int omniMax = 100;
        private const float coneAngle = 1.2f;
        private const int coneInner = 12;

        public const int noise = 14; // random light perterbation in 0-x range

        private static Texture2D light;
        /// <summary>
        /// Darkness per screen pixel in row-major order (index y * GameX + x), where 0 is fully lit
        /// and 255 fully dark. black holds the ambient fill that is copied into data at the start
        /// of each CalcLight.
        /// </summary>
        private static byte[] data;
        private static byte[] black;
        private static Color[] lightColors;

        /// <summary>
        /// Every renderMask call draws into this one Alpha8 target, so viewMask and lightMask are
        /// the same object and must be copied into their Color arrays before the next render.
        /// </summary>
        private static RenderTarget2D renderTarget;
        private static Texture2D viewMask;
        private static Color[] viewMaskData;
        private static Texture2D lightMask;
        private static Color[] lightMaskData;

        /// <summary>
        /// Falloff stamps in darkness units. omni and player are 128x128 and centred on (64, 64).
        /// cone holds one stamp per facing, indexed by Actor.Angle, and coneOffset gives the apex
        /// position inside each stamp.
        /// </summary>
        private static byte[,] omni;
        private static byte[,] player;
        private static byte[][,] cone;
        private static Point[] coneOffset;

        // shadow masking
        private static VertexBuffer vb;
        private static Matrix orthProj, view;
        private static BasicEffect effect;
        private static float screenSq;

        private static byte playerAmbientCenter;
        /// <summary>
        /// Darkness at the centre of the player stamp plus noise: 155 + 14 = 169, set once by
        /// Initialize.
        /// </summary>
        public static byte PlayerAmbientCenter
        {
            get
            {
                return playerAmbientCenter;
            }
            private set
            {
                playerAmbientCenter = value;
            }
        }

        public static void Initialize()
        {
            // Allocates one darkness byte and one overlay colour per screen pixel; lightColors
            // starts as transparent black and only its alpha is ever written.
            light = new Texture2D(Engine.graphics.GraphicsDevice, Engine.GameX, Engine.GameY, false, SurfaceFormat.Color);
            lightColors = new Color[Engine.GameX * Engine.GameY];
            black = new byte[Engine.GameX * Engine.GameY];
            data = new byte[Engine.GameX * Engine.GameY];

            for (int i = 0; i < black.Length; i++)
                black[i] = 255;

            black.CopyTo(data, 0);
            data[0] = 0; // force update

            player = new byte[128, 128];
            // max is the squared stamp radius, 64 * 64 = 4096, so d / max reaches 1 at 64 pixels
            // from the centre.
            float max = Vector2.DistanceSquared(Vector2.Zero, new Vector2(64, 0));
            for (int x = 0; x < player.GetLength(0); x++)
                for (int y = 0; y < player.GetLength(1); y++)
                {
                    float d = Vector2.DistanceSquared(new Vector2(x, y), new Vector2(64, 64));
                    // Player falloff maps squared distance onto 155..255: 155 at the centre and
                    // 255 at radius 64, while corners (d = 8192 gives 355) clamp to 255. The
                    // player's light is therefore never brighter than 155.
                    player[x, y] = (byte)MathHelper.Clamp(d / max * 100 + 155, 0, 255);
                }

            omni = new byte[128, 128];
            for (int x = 0; x < omni.GetLength(0); x++)
                for (int y = 0; y < omni.GetLength(1); y++)
                {
                    float d = Vector2.DistanceSquared(new Vector2(x, y), new Vector2(64, 64));
                    // Omni falloff runs from 0 at the centre to 255 at radius 64; at 32 pixels, d
                    // = 1024 gives 1024 / 4096 * 255 = 63.
                    omni[x, y] = (byte)MathHelper.Clamp(d / max * 255, 0, 255);
                }

            PlayerAmbientCenter = (byte)(player[player.GetLength(0) / 2, player.GetLength(1) / 2] + noise);


            cone = new byte[4][,];
            cone[0] = new byte[64, 76];
            max = Vector2.DistanceSquared(Vector2.Zero, new Vector2(64, 0));
            // max2 is the squared radius (12 * 12 = 144) of the small lit circle around the cone
            // apex.
            float max2 = Vector2.DistanceSquared(Vector2.Zero, new Vector2(coneInner, 0));
            for (int x = 0; x < cone[0].GetLength(0); x++)
                for (int y = 0; y < cone[0].GetLength(1); y++)
                {
                    // Angle measured from the apex at (32, coneInner); pixels within coneAngle / 2
                    // = 0.6 radians of PiOver2 lie in the beam, which therefore opens toward
                    // increasing y.
                    double a = Math.Atan2(y - coneInner, x - 32);
                    float d = Vector2.DistanceSquared(new Vector2(x, y), new Vector2(32, coneInner));

                    byte inner = 255;
                    // Outside the beam a pixel is fully dark unless it lies within 12 pixels of
                    // the apex: (40, 12) has d = 64 and gets 64 / 144 * 255 = 113.
                    if (d < max2)
                        inner = (byte)(d / max2 * 255f);

                    // Inside the beam the omni falloff applies; (32, 44) lies straight below the
                    // apex with d = 1024 and gets 63.
                    if (a > MathHelper.PiOver2 - coneAngle / 2 && a < MathHelper.PiOver2 + coneAngle / 2)
                        cone[0][x, y] = (byte)MathHelper.Clamp(d / max * 255, 0, 255);
                    else
                        cone[0][x, y] = inner;

                }
            // cone[1] is the transpose of cone[0], which moves the apex to (12, 32) and opens the
            // beam toward increasing x.
            cone[1] = new byte[76, 64];
            for(int x = 0; x < cone[1].GetLength(0); x ++)
            {
                for(int y = 0; y < cone[1].GetLength(1); y ++)
                {
                    cone[1][x, y] = cone[0][y, x];
                }
            }
            // cone[2] mirrors cone[0] vertically, putting the apex near the bottom row and the
            // beam toward decreasing y.
            cone[2] = new byte[64, 76];
            for (int x = 0; x < cone[0].GetLength(0); x++)
            {
                for (int y = 0; y < cone[0].GetLength(1); y++)
                {
                    cone[2][x, y] = cone[0][x, cone[0].GetLength(1) - y - 1];
                }
            }


            // cone[3] is the transpose with x reversed (cone[1].GetLength(0) is 76, the height of
            // cone[0]), so the apex sits near the right edge and the beam opens toward decreasing
            // x.
            cone[3] = new byte[76, 64];
            for (int x = 0; x < cone[1].GetLength(0); x++)
            {
                for (int y = 0; y < cone[1].GetLength(1); y++)
                {
                    cone[3][x, y] = cone[0][y, cone[1].GetLength(0) - x - 1];
                }
            }

            // Apex position inside each stamp; CalcLight subtracts it so the apex lands on the
            // actor's collision centre.
            coneOffset = new Point[4];
            coneOffset[0] = new Point(32, coneInner);
            coneOffset[1] = new Point(coneInner, 32);
            coneOffset[2] = new Point(32, 64);
            coneOffset[3] = new Point(64, 32);

            // CalcLight needs both these mask resources and the arrays above.
            InitializeMasks();
        }
        public static void CalcLight(Level level)
        {
            // Unbinds texture slot 0 before renderMask activates the render target, because XNA
            // refuses to set a render target that is still bound as a texture.
            Engine.graphics.GraphicsDevice.Textures[0] = null;

            // A ducking player is also blocked by collDuck boxes, and passing three groups makes
            // createVertexMask give that second group short shadows.
            if (level.playerC.Ducking)
                viewMask = renderMask(level.player.Center, renderTarget, level.collBase, level.collDuck, level.collVis);
            else
                viewMask = renderMask(level.player.Center, renderTarget, level.collBase, level.collVis);

            // The view mask is copied out now because every later renderMask call redraws the same
            // target.
            viewMask.GetData(viewMaskData);

            // black is always uniform, so its first byte is enough to detect an ambient change.
            if (black[0] != level.AmbientLight)
                for (int i = 0; i < black.Length; i++)
                    black[i] = level.AmbientLight;

            Random r = new Random();

            // Each frame starts from ambient, and the lights below can only lower a pixel's
            // darkness.
            black.CopyTo(data, 0);
            foreach (Actor a in level.objects)
            {
                if (a.LightType == LightType.Player)
                {
                    // Top-left of the 128x128 stamp, placed so its centre is the collision box
                    // centre. Adding the camera turns world coordinates into buffer pixels, the
                    // same conversion GetLightValue uses.
                    int x = (int)a.Position.X + a.ColOffset.X + a.ColSize.X / 2 - 64 + (int)Engine.S.camera.X;
                    int y = (int)a.Position.Y + a.ColOffset.Y + a.ColSize.Y / 2 - 64 + (int)Engine.S.camera.Y;

                    for (int x2 = 0; x2 < player.GetLength(0); x2++)
                        for (int y2 = 0; y2 < player.GetLength(1); y2++)
                        {
                            int x3 = x + x2;
                            int y3 = y + y2;

                            // Stamp pixels that fall off screen are skipped, so lights near or
                            // past an edge are clipped.
                            if (x3 >= 0 && y3 >= 0 && x3 < Engine.GameX && y3 < Engine.GameY)
                            {
                                int idx = y3 * Engine.GameX + x3;
                                // Only pixels the player can see (no shadow in the view mask)
                                // receive light. Math.Min keeps the brightest of overlapping
                                // lights rather than adding them, and noise adds 0..13 of flicker.
                                if (viewMaskData[idx].A == 0)
                                    data[idx] = Math.Min(data[idx], (byte)Math.Min(255, player[x2, y2] + r.Next(noise)));
                            }
                        }
                }
                else if (a.LightType == LightType.Omni)
                {
                    // Omni and cone lights are also shadowed from their own centre, so a pixel
                    // must be visible both to the player and to the light.
                    lightMask = renderMask(a.Center, renderTarget, level.collBase, level.collDuck, level.collVis);
                    lightMask.GetData(lightMaskData);

                    int x = (int)a.Position.X + a.ColOffset.X + a.ColSize.X / 2 - 64 + (int)Engine.S.camera.X;
                    int y = (int)a.Position.Y + a.ColOffset.Y + a.ColSize.Y / 2 - 64 + (int)Engine.S.camera.Y;

                    for (int x2 = 0; x2 < omni.GetLength(0); x2++)
                        for (int y2 = 0; y2 < omni.GetLength(1); y2++)
                        {
                            int x3 = x + x2;
                            int y3 = y + y2;

                            if (x3 >= 0 && y3 >= 0 && x3 < Engine.GameX && y3 < Engine.GameY)
                            {
                                int idx = y3 * Engine.GameX + x3;
                                if (viewMaskData[idx].A == 0 && lightMaskData[idx].A == 0)
                                    data[idx] = Math.Min(data[idx], (byte)Math.Min(255, omni[x2, y2] + r.Next(noise)));
                            }
                        }
                }
                else if (a.LightType == LightType.Cone)
                {

                    lightMask = renderMask(a.Center, renderTarget, level.collBase, level.collDuck, level.collVis);
                    lightMask.GetData(lightMaskData);

                    // Angle selects one of the four stamps and must be 0..3; the apex offset
                    // replaces the fixed 64 used for round stamps.
                    int x = (int)a.Position.X + a.ColOffset.X + a.ColSize.X / 2 - coneOffset[a.Angle].X + (int)Engine.S.camera.X;
                    int y = (int)a.Position.Y + a.ColOffset.Y + a.ColSize.Y / 2 - coneOffset[a.Angle].Y + (int)Engine.S.camera.Y;

                    for (int x2 = 0; x2 < cone[a.Angle].GetLength(0); x2++)
                        for (int y2 = 0; y2 < cone[a.Angle].GetLength(1); y2++)
                        {
                            int x3 = x + x2;
                            int y3 = y + y2;

                            if (x3 >= 0 && y3 >= 0 && x3 < Engine.GameX && y3 < Engine.GameY)
                            {
                                int idx = y3 * Engine.GameX + x3;
                                if (viewMaskData[idx].A == 0 && lightMaskData[idx].A == 0)
                                    data[idx] = Math.Min(data[idx], (byte)Math.Min(255, cone[a.Angle][x2, y2] + r.Next(noise)));
                            }



                        }
                }
            }

            // Darkness becomes the overlay alpha and is uploaded whole to the light texture.
            for (int i = 0; i < data.Length; i++)
                lightColors[i].A = data[i];
            light.SetData(lightColors);
        }

        public static void Draw(SpriteBatch sb)
        {
            // Placed at minus the camera offset, the inverse of the world-to-buffer shift that
            // CalcLight applies.
            sb.Draw(light, new Vector2(-(int)Engine.S.camera.X, -(int)Engine.S.camera.Y), Color.White);
        }

        public static byte GetLightValue(int x, int y)
        {
            // Converts world to buffer coordinates as x + camera.X, matching CalcLight: with
            // camera.X = -100, world x 150 reads column 50.
            x -= -(int)Engine.S.camera.X;
            y -= -(int)Engine.S.camera.Y;

            // Positions outside the buffer report full darkness.
            if (x < 0 || y < 0 || x >= Engine.GameX || y >= Engine.GameY)
                return 255;

            // Reads the result of the last CalcLight, noise included.
            return data[y * Engine.GameX + x];
        }

        public static void InitializeMasks()
        {
            screenSq = Vector2.DistanceSquared(new Vector2(0, 0), new Vector2(Engine.GameX, Engine.GameY));
            // Alpha8 target the size of the game screen; shadow triangles drawn into it raise
            // alpha above zero where they cover.
            renderTarget = new RenderTarget2D(Engine.graphics.GraphicsDevice, Engine.GameX, Engine.GameY, false, SurfaceFormat.Alpha8, DepthFormat.None);

            viewMaskData = new Color[Engine.GameX * Engine.GameY];
            lightMaskData = new Color[Engine.GameX * Engine.GameY];

            effect = new BasicEffect(Engine.graphics.GraphicsDevice);
            // Holds at most 3000 vertices, while createVertexMask emits 6 or 12 per box; SetData
            // fails if one mask needs more.
            vb = new VertexBuffer(Engine.graphics.GraphicsDevice,
                typeof(VertexPositionColor), 3000, BufferUsage.None);

            // Orthographic projection of GameX by GameY world units, so one unit maps to one
            // render-target pixel.
            orthProj = Matrix.CreateOrthographic(Engine.GameX, Engine.GameY, 0, 1000);
        }

        public static Texture2D renderMask(Vector2 eye, RenderTarget2D target, params AABB[][] collision)
        {
            GraphicsDevice gd = Engine.graphics.GraphicsDevice;

            // set buffer
            gd.SetVertexBuffer(null);
            // The vertex buffer is unbound just before this because XNA rejects SetData on a
            // buffer that is still set on the device.
            VertexPositionColor[] vertices = createVertexMask(eye, collision);
            vb.SetData(vertices);

            Vector2 flatView = new Vector2(-Engine.S.camera.X + 128, -Engine.S.camera.Y + 72);
            // Looks along +Z from z = -1 with -Y as up, so world y grows downward in the target,
            // matching the row order of the data arrays. flatView sits at minus the camera,
            // shifted by (128, 72).
            view = Matrix.CreateLookAt(new Vector3(flatView, -1), new Vector3(flatView, 0), -Vector3.UnitY);

            // set render target
            gd.SetRenderTarget(target);
            // Cleared to transparent so only shadow triangles end up with nonzero alpha.
            gd.Clear(new Color(0, 0, 0, 0));

            // apply effect
            effect.View = view;
            effect.Projection = orthProj;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                gd.SetVertexBuffer(vb);
                // Three vertices per triangle.
                gd.DrawPrimitives(PrimitiveType.TriangleList, 0, vertices.Length / 3);
            }

            gd.SetRenderTarget(null);

            return renderTarget;
        }

        /// <summary>
        /// Builds, as world-space vertices, the shadow triangles that every box in every group
        /// casts away from eye.
        /// </summary>
        public static VertexPositionColor[] createVertexMask(Vector2 eye, params AABB[][] collision)
        {
            vlist.Clear();

            for (int o = 0; o < collision.Length; o++)
                for (int i = 0; i < collision[o].Length; i++)
                {
                    AABB a = collision[o][i];
                    plist.Clear();

                    // Picks the box corners on its silhouette as seen from eye, in order along the
                    // outline. An eye above takes the top edge, plus one bottom corner if the eye
                    // is past a side; an eye below takes the bottom edge the same way; an eye
                    // level with the box takes only the near vertical edge. An eye inside the box
                    // yields no points and casts nothing.
                    if (eye.Y <= a.Top)
                    {
                        if (eye.X <= a.Left)
                            plist.Add(new Vector2(a.Left, a.Bottom));
                        plist.Add(a.Min);
                        plist.Add(new Vector2(a.Right, a.Top));
                        if (eye.X >= a.Right)
                            plist.Add(new Vector2(a.Right, a.Bottom));
                    }
                    else if (eye.Y >= a.Bottom)
                    {
                        if (eye.X <= a.Left)
                            plist.Add(new Vector2(a.Left, a.Top));
                        plist.Add(new Vector2(a.Left, a.Bottom));
                        plist.Add(a.Max);
                        if (eye.X >= a.Right)
                            plist.Add(new Vector2(a.Right, a.Top));
                    }
                    else if (eye.X <= a.Left)
                    {
                        plist.Add(a.Min);
                        plist.Add(new Vector2(a.Left, a.Bottom));
                    }
                    else if (eye.X >= a.Right)
                    {
                        plist.Add(new Vector2(a.Right, a.Top));
                        plist.Add(a.Max);
                    }

                    if (plist.Count >= 2)
                    {
                        Vector2 p1;
                        Vector2 p2;
                        Vector2 p3 = Vector2.Zero;

                        // Each silhouette point is pushed away from eye by extendAmount times its
                        // distance from eye; with eye (0, 0) and corner (10, 0), 1000 gives
                        // (10010, 0), far off screen.
                        float extendAmount = 1000;
                        // When three groups are passed, the second one (collDuck in CalcLight)
                        // casts only a short shadow: 0.9 turns corner (10, 0) into (19, 0).
                        if (collision.Length == 3 && o == 1)
                            extendAmount = .9f;

                        p1 = plist[0] + (plist[0] - eye) * extendAmount;
                        p2 = plist[1] + (plist[1] - eye) * extendAmount;
                        if (plist.Count == 3)
                            p3 = plist[2] + (plist[2] - eye) * extendAmount;

                        // Each silhouette edge becomes a quad between the edge and its pushed-out
                        // copy, split into two triangles; a three-point silhouette adds a second
                        // quad.
                        vlist.Add(new VertexPositionColor(new Vector3(p1, 0), c));
                        vlist.Add(new VertexPositionColor(new Vector3(plist[1], 0), c));
                        vlist.Add(new VertexPositionColor(new Vector3(plist[0], 0), c));

                        vlist.Add(new VertexPositionColor(new Vector3(p2, 0), c));
                        vlist.Add(new VertexPositionColor(new Vector3(plist[1], 0), c));
                        vlist.Add(new VertexPositionColor(new Vector3(p1, 0), c));

                        if (plist.Count == 3)
                        {
                            vlist.Add(new VertexPositionColor(new Vector3(p2, 0), c));
                            vlist.Add(new VertexPositionColor(new Vector3(plist[2], 0), c));
                            vlist.Add(new VertexPositionColor(new Vector3(plist[1], 0), c));

                            vlist.Add(new VertexPositionColor(new Vector3(p3, 0), c));
                            vlist.Add(new VertexPositionColor(new Vector3(plist[2], 0), c));
                            vlist.Add(new VertexPositionColor(new Vector3(p2, 0), c));
                        }
                    }

                }


            // Copied out so the shared vlist can be cleared on the next call.
            return vlist.ToArray();
        }

    }

}
