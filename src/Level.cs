/*
 * Loads one level from an XML file: size, lighting, scripted dialog, collision rectangles, four
 * tile layers and the placed objects, and adds a player pawn at the PlayerStart. Each frame,
 * Update advances the dialog, updates actors unless they are frozen, sends OnHit for overlaps with
 * the player and recomputes light. Draw layers tiles, actors, light, overlays and the dialog text.
 * A restart builds a new instance from the file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sneak
{
    class Level
    {
        const int gridW = 16;
        const int gridH = 16;

        /// <summary>
        /// Expiry time of the ShowDialog message; that text is drawn only while this lies in the
        /// future and the scripted dialog is finished.
        /// </summary>
        DateTime tempShow = DateTime.Now;
        string tempDialog;
        public void ShowDialog(string text, float seconds)
        {
            tempDialog = text;
            tempShow = DateTime.Now + TimeSpan.FromSeconds(seconds);
            Sound.PlaySound("read2", 250);
        }

        /// <summary>
        /// Frame counts: a key advances the dialog only after more than 10 frames on a line, and a
        /// line advances by itself after 200.
        /// </summary>
        const int dialogMin = 10;
        const int dialogAuto = 200;
        int dialogIndex;
        int dialogTime;
        /// <summary>
        /// True once dialogIndex has passed the last line; holding F2 and F3 together in Update
        /// jumps dialogIndex to 999.
        /// </summary>
        public bool DialogComplete { get { return Dialog == null || dialogIndex >= Dialog.Length; } }

        public int Width { get; private set; }
        public int Height { get; private set; }

        XmlDocument xml;
        List<Sprite> colSprite;
        List<Sprite>[] tiles;

        public bool Friendly { get; private set; }
        public string[] Dialog { get; private set; }
        public int DialogFreeze { get; private set; }
        public AABB[] collBase { get; private set; }
        public AABB[] collVis { get; private set; }
        public AABB[] collDuck { get; private set; }

        public List<Actor> objects { get; private set; }
        public Pawn player { get; private set; }
        public Pawn.PlayerController playerC { get; private set; }
        public int Index { get; private set; }
        public byte AmbientLight { get; private set; }

        public Level(string filePath, int index)
        {
            Index = index;
            xml = new XmlDocument();
            xml.Load(filePath);
            Width = Convert.ToInt32(xml["level"].Attributes["width"].Value);
            Height = Convert.ToInt32(xml["level"].Attributes["height"].Value);
            // Convert.ToByte throws outside 0–255. The value is inverted, e.g. a file Light of 55
            // gives 200.
            AmbientLight = (byte)(255 - Convert.ToByte(xml["level"].Attributes["Light"].Value));
            string preDialogs = xml["level"].Attributes["PreDialog"].Value;
            // One dialog line per newline in the PreDialog attribute.
            Dialog = preDialogs.Split('\n');
            // Actors stay frozen until this many lines are dismissed, and a negative value never
            // freezes them; e.g. 2 lets actors update once dialogIndex reaches 2.
            DialogFreeze = Convert.ToInt32(xml["level"].Attributes["FreezeUntilDialog"].Value);
            Friendly = Convert.ToBoolean(xml["level"].Attributes["Friendly"].Value);
            if(AmbientLight ==245)
                AmbientLight = 235;
            XmlNode colB = xml["level"]["ColBase"];
            XmlNode colV = xml["level"]["ColVis"];
            XmlNode colD = xml["level"]["ColDuck"];

            Texture2D pixtex = Engine.content.Load<Texture2D>("pixel");
            colSprite = new List<Sprite>();
            collBase = new AABB[colB.ChildNodes.Count];
            collVis = new AABB[colV.ChildNodes.Count];
            collDuck = new AABB[colD.ChildNodes.Count];

            for (int i = 0; i < colB.ChildNodes.Count; i++ )
                collBase[i] = createCol(colB.ChildNodes.Item(i));
            for (int i = 0; i < colV.ChildNodes.Count; i++ )
                collVis[i] = createCol(colV.ChildNodes.Item(i));
            for (int i = 0; i < colD.ChildNodes.Count; i++ )
                collDuck[i] = createCol(colD.ChildNodes.Item(i));


            // Translucent boxes for the base collision rectangles, shown only while F2 is held in
            // Draw.
            for (int i = 0; i < collBase.Length; i++)
            {
                colSprite.Add(new Sprite(pixtex, (int)collBase[i].Width, (int)collBase[i].Height)
                {
                    Destination = (Rectangle)collBase[i],
                    Color = new Color(50, 60, 100,120),
                });
            }
            // Layers Tile0 to Tile3; Draw puts the first three under the actors and Tile3 above
            // them.
            tiles = new List<Sprite>[4];
            for (var j = 0; j < tiles.Length; j++)
                tiles[j] = loadTiles("Tile"+j);

            objects = new List<Actor>();
            var entities = xml["level"]["Obj"];
            // CreateObj throws for unknown node names, so one unrecognised object stops the level
            // from loading.
            for (int i = 0; i < entities.ChildNodes.Count; i++)
                objects.Add(CreateObj(entities.ChildNodes.Item(i)));

            foreach (var item in objects)
            {
                if (item is PlayerStart)
                {
                    playerC = new Pawn.PlayerController();

                    // The player is appended to objects inside the foreach, so the break is
                    // required: continuing the enumeration after Add would throw
                    // InvalidOperationException. Only the first PlayerStart is used, and without
                    // one player stays null.
                    objects.Add(player = new Pawn(this, 0, playerC) { Position = item.Position });
                    break;
                }
            }
        }


        Actor CreateObj(XmlNode node)
        {
            Vector2 pos = new Vector2(Convert.ToInt32(node.Attributes["x"].Value),Convert.ToInt32(node.Attributes["y"].Value));
            switch (node.Name)
            {
                case "PlayerStart": return new PlayerStart(this) { Position = pos };
                case "PlayerEnd": return new PlayerEnd(this) { Position = pos };
                case "Light": return new PointLight(this, Convert.ToInt32(node.Attributes["Type"].Value)){Position=pos};
                case "Treasure": return new Treasure(this) { Position = pos };
                case "NPC": return new Pawn(this, 2, new Pawn.NPCController() { Name = node.Attributes["Name"].Value, Route = node.Attributes["Dialog"].Value, Friendly = Convert.ToBoolean(node.Attributes["Friendly"].Value)}) { Position = pos };
                case "Info": return new Info(this, node.Attributes["Text"].Value) { Position = pos };
                default: throw new Exception("Not implented type: " + node.Name);
            }
        }

        List<Sprite> loadTiles(string name)
        {
            XmlNode child = xml["level"][name];
            // InnerText holds rows separated by newlines and cells separated by commas; each cell
            // is a tile number, negative for an empty cell.
            string[] gridYs = child.InnerText.Split('\n');

            var sprites = new List<Sprite>();
            Texture2D tileSet = Engine.content.Load<Texture2D>(child.Attributes["tileset"].Value);
            for (var y = 0; y < gridYs.Length; y++)
            {
                var g = gridYs[y].Split(',');
                for (var x = 0; x < g.Length; x++)
                {
                    var t = Convert.ToInt32(g[x]);
                    if (t >= 0)
                    {
                        // Tilesets are 16 cells wide, each 16x16, e.g. t = 18 crops (32,16). Cell
                        // (x,y) is placed at (x*16, y*16).
                        var sourceCrop = new Rectangle(t % gridW * gridW, t / gridW * gridH, gridW, gridH);
                        sprites.Add(new Sprite(tileSet, gridW, gridH) { Position = new Vector2(x * gridW, y * gridH), Crop = sourceCrop });
                    }
                }
            }
            return sprites;
        }

        AABB createCol(XmlNode colNode)
        {
            // Only rect nodes are accepted; anything else stops the level from loading with an
            // exception.
            if(colNode.Name!="rect")
                throw new Exception("Collision must be rectangles!");
            return new AABB(Convert.ToInt32(colNode.Attributes["x"].Value),
                Convert.ToInt32(colNode.Attributes["y"].Value),
                Convert.ToInt32(colNode.Attributes["w"].Value),
                Convert.ToInt32(colNode.Attributes["h"].Value));
        }

        public void Update()
        {

            if (Dialog != null && Dialog.Length > 0 && dialogIndex < Dialog.Length)
            {
                dialogTime++;
                if (dialogTime >= dialogAuto || 
                    (dialogTime > dialogMin &&
                        (Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Space) ||
                        Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Enter) ||
                        Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape))))
                {
                    if (Index == 0 && (dialogIndex == 6 || dialogIndex == 7))
                        Engine.S.DrawTitle = true;
                    else
                        Engine.S.DrawTitle = false;
                    dialogIndex++;
                    Sound.PlaySound("read2", 250);
                    dialogTime = 0;
                }
                else if (Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.F3) && Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.F2))
                    dialogIndex = 999;
            }
            // While actors are frozen they do not update, but collision and lighting below still
            // run.
            if (DialogFreeze < 0 || dialogIndex >= DialogFreeze)
            {
                foreach (var actor in objects)
                    actor.Update();
            }

            if (player != null)
            {

                var pc = player.GetCollision();
                // Every object is tested against the player's box, the player included, and both
                // sides get OnHit for each overlap.
                foreach (var actor in objects)
                {
                    if (pc.Intersects(actor.GetCollision()))
                    {
                        actor.OnHit(player);
                        player.OnHit(actor);
                    }
                }
            }

            // Light is recalculated after moves and hits, so Draw uses this frame's positions.
            Light.CalcLight(this);

        }
        
        public void Draw(SpriteBatch sb)
        {
            for (var i = 0; i < 3; i++)
            {
                foreach (var spr in tiles[i])
                    spr.Draw(sb);
            }
            foreach (var actor in objects)
                actor.Draw(sb);

            for (var i = 3; i < 4; i++)
            {
                foreach (var spr in tiles[i])
                    spr.Draw(sb);
            }

            if (Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.F2))
            {
                foreach (var spr in colSprite)
                    spr.Draw(sb);
            }

            // Light goes over tiles and actors; overlays and dialog are drawn after it, so they
            // sit on top.
            Light.Draw(sb);
            

            foreach (var actor in objects)
            {
                actor.DrawOverlay(sb);
            }

            if (dialogIndex < Dialog.Length)
            {
                // Subtracting the camera cancels the batch's camera translation, so the text stays
                // centred on the view 36 pixels below its middle. The black copy one pixel down
                // and right is a shadow.
                var pos = new Vector2(Engine.GameX / 2 - Engine.S.font0.MeasureString(Dialog[dialogIndex]).X / 2, Engine.GameY / 2 + 36) - Engine.S.camera.ToPoint().ToVector2();
                sb.DrawString(Engine.S.font0, Dialog[dialogIndex], pos + Vector2.One, Color.Black);
                sb.DrawString(Engine.S.font0, Dialog[dialogIndex], pos, Color.White);
            }
            else if (tempShow > DateTime.Now)
            {
                var pos = new Vector2(Engine.GameX / 2 - Engine.S.font0.MeasureString(tempDialog).X / 2, Engine.GameY / 2 + 36) - Engine.S.camera.ToPoint().ToVector2();
                sb.DrawString(Engine.S.font0, tempDialog, pos + Vector2.One, Color.Black);
                sb.DrawString(Engine.S.font0, tempDialog, pos, Color.White);
            }
        }
    }
}
