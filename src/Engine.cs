/*
 * Owns the game loop: it loads the numbered level files, updates and draws the active level,
 * follows the player with a clamped camera, and switches between play and the message screens.
 * Drawing happens in a 256x144 space scaled up to the window. The static S gives levels and actors
 * access to the shared fonts, camera and screen methods.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Sneak
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    partial class Engine : Game
    {
        public const int ScreenX = 1280;
        public const int ScreenY = 720;
        public const int GameX = 256;
        public const int GameY = 144;

        #region Static Fields

        /// <summary>
        /// Set in the constructor so Level and actors can reach the running instance.
        /// </summary>
        public static Engine S;

        #endregion
        #region Private Fields

        Input input;
        Matrix screenScale;

        #endregion
        #region Public Fields

        public static GraphicsDeviceManager graphics;
        public static SpriteBatch sb;
        public static ContentManager content;
        public Vector2 camera;
        public Random rand;
        public Level activeLevel;
        public SpriteFont font0;
        public SpriteFont font1;
        public Texture2D pixel;
        public Texture2D title;

        #endregion
        public bool DrawTitle;

        Vector2[] conMeasures;
        ScreenMode screen;

        int lastIndex = 0;
        #region Public Constructors

        public Engine()
        {
            S = this;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            content = Content;
        }

        #endregion
        #region Protected Methods

        protected override void Initialize()
        {
            input = new Input();
            graphics.PreferredBackBufferWidth = ScreenX;
            graphics.PreferredBackBufferHeight = ScreenY;
            RasterizerState rasterizerState = new RasterizerState();
            rasterizerState.CullMode = CullMode.None;
            graphics.GraphicsDevice.RasterizerState = rasterizerState;
            graphics.ApplyChanges();

            // Integer division gives 720/144 = 5, and 256 × 5 = 1280, so the game area fills the
            // back buffer exactly.
            screenScale = Matrix.CreateScale(new Vector3(ScreenY / GameY, ScreenY / GameY, 1));

            rand = new Random();
            Light.Initialize();
            
            base.Initialize();
        }

        protected override void LoadContent()
        {
            Sound.LoadAll();
            sb = new SpriteBatch(GraphicsDevice);

            font0 = content.Load<SpriteFont>("font0");
            font1 = content.Load<SpriteFont>("font1");
            pixel = content.Load<Texture2D>("pixel");
            title = content.Load<Texture2D>("title");

            // Measured once so the continue screen can centre and stack its lines without
            // measuring them each frame.
            conMeasures = new Vector2[conText.Length];
            for (int i = 0; i < conMeasures.Length; i++)
                conMeasures[i] = font0.MeasureString(conText[i]);


            int index = 0;
            string path;
            // Loads level0.oel, level1.oel and so on until the first missing number. Index is
            // already incremented inside the condition, so each level gets index - 1, which
            // matches its list position as RestartLevel and OnLevelComplete require.
            while (File.Exists(path = levelPath(index++)))
                levels.Add(new Level(path, index -1));

            if (levels.Count > 0)
                activeLevel = levels[0];

        }

        string levelPath(int index)
        {
            return Path.Combine(Content.RootDirectory, "level" + index + ".oel");
        }
        protected override void Update(GameTime gameTime)
        {
            input.Update();
            Sound.Update();
            // F10 or Alt+Enter toggles fullscreen, F4 reloads the current level and F5 jumps to
            // the next, in any screen mode.
            if (Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.F10) || (Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.LeftAlt) && Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.Enter)))
                graphics.ToggleFullScreen();
            if (Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.F4))
                RestartLevel();
            if (Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.F5))
                OnLevelComplete();
            if (screen == ScreenMode.Game)
            {
                if (activeLevel != null)
                    activeLevel.Update();
                if (activeLevel != null)
                {
                    // Builds a view rectangle centred on the player, then pushes it back inside
                    // the level, right and bottom first and then left and top, so a level narrower
                    // than 256 is pinned to X 0. E.g. player X 300 in a 400-wide level gives X 172
                    // and Right 428, so X moves to 144.
                    var target = new Rectangle((int)activeLevel.player.Position.X - GameX/2, (int)activeLevel.player.Position.Y  - GameY/2, GameX, GameY);
                    if (target.Right > activeLevel.Width)
                        target.X -= target.Right - activeLevel.Width;
                    if (target.Bottom > activeLevel.Height)
                        target.Y -= target.Bottom - activeLevel.Height;
                    if (target.X < 0)
                        target.X = 0;
                    if (target.Y < 0)
                        target.Y = 0;

                    // Negated because Draw applies it as a translation before the scale.
                    camera = new Vector2(-target.X, -target.Y);
                }
            }
            base.Update(gameTime);
        }
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // The translation comes before screenScale, so camera is in game pixels; the title is
            // drawn in this world-space pass too.
            sb.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateTranslation(new Vector3(camera, 0)) * screenScale);
            if (activeLevel != null && screen == ScreenMode.Game)
                activeLevel.Draw(sb);
            if (DrawTitle)
            {
                sb.Draw(title, new Vector2(0, 34), Color.White);
            }
            sb.End();

            if (screen != ScreenMode.Game)
            {
                // This second pass has no camera, so message screens stay fixed at the top-left of
                // the game area.
                sb.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, screenScale);
                if (screen == ScreenMode.Continue)
                    drawContinueScreen(sb);
                else if (screen == ScreenMode.GameOver)
                    drawGameOver(sb);
                else if (screen == ScreenMode.Complete)
                    drawComplete(sb);
                sb.End();
                
            }
            base.Draw(gameTime);
        }
        public void RestartLevel()
        {
            if (activeLevel == null)
                return;
            screen = ScreenMode.Game;
            // Builds a fresh Level from its file, so actors and dialog progress start over.
            levels[activeLevel.Index] = new Level(levelPath(activeLevel.Index), activeLevel.Index);
            activeLevel = levels[activeLevel.Index];
        }

        public void OnLevelComplete()
        {
            if (activeLevel != null)
            {
                // The last level shows the end screen; otherwise the game switches to the next
                // level as already loaded, without reloading it.
                if (activeLevel.Index + 1 == levels.Count)
                {
                    ShowComplete();
                }
                else
                {
                    activeLevel = levels[activeLevel.Index + 1];
                }
            }
        }


        #endregion

        public void ShowContinue()
        {
            // The check lets repeated calls leave screenDrawTime, and the timed sequence built on
            // it, running.
            if (screen != ScreenMode.Continue)
            {
                screen = ScreenMode.Continue;
                screenDrawTime = 0;
            }
        }

        public void ShowGameover()
        {
            if (screen != ScreenMode.GameOver)
            {
                screen = ScreenMode.GameOver;
                screenDrawTime = 0;
                Sound.PlaySound("gameover1", 250);
            }
        }

        public void ShowComplete()
        {
            if (screen != ScreenMode.Complete)
            {
                screen = ScreenMode.Complete;
                screenDrawTime = 0;
            }
        }
    }
}
