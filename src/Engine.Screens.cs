/*
 * Draws the three non-game screens over the scaled view: the continue countdown, game over and the
 * end screen. The continue screen is driven per draw call by screenDrawTime, which the Show
 * methods in Engine reset, and it calls back into RestartLevel and ShowGameover.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

 
namespace Sneak
{
    partial class Engine
    {
        enum ScreenMode { Game, Continue, GameOver, Complete }

        #region Private Fields

        List<Level> levels = new List<Level>();

        #endregion
        #region Screen Fields

        int screenDrawTime = 0;
        /// <summary>
        /// A restart does not reset this, so ticks spent on continue screens add up across the
        /// game.
        /// </summary>
        int ContinuesLeft = 9;
        string[] conText = new string[4] { "YOU WERE DISCOVERED!", "HOW COULD YOU?", "ALL IS LOST!", "Continue? Press ENTER" };
        int frameSpeed =35;
        string goText = "GAME OVER";
        string goText2 = "GAMES WILL NEVER BE 2D AGAIN";

        string teText = "THE END";
        string teText2 = "a game by Alex Doe - alexdoe.example";
        string teText3 = "More in Jam version!";


        #endregion

        void drawContinueScreen(SpriteBatch sb)
        {
            // One text line appears every frameSpeed draw calls. Comparing the index before and
            // after the increment finds the call on which it changed, e.g. at screenDrawTime 34 to
            // 35 the index goes from 0 to 1, so the sound plays once.
            lastIndex = screenDrawTime / frameSpeed;
            screenDrawTime++;

            int index = screenDrawTime / frameSpeed;

            var markerHeight = 40;
            for (int i = 0; i < Math.Min(conText.Length, index); i++)
            {
                sb.DrawString(font0, conText[i], new Vector2((GameX - conMeasures[i].X) / 2, markerHeight), Color.DarkRed);
                markerHeight += (int)conMeasures[i].Y + 5;
            }
            if (lastIndex != index)
            {
                Sound.PlaySound("loose1", 250);
            }
            if (index >= conText.Length)
            {
                if (Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.Enter))
                    RestartLevel();

                // After the four lines, index keeps rising every 35 calls, so this also decrements
                // on each later tick. Starting at 9, the count shown runs 8, 7 and so on, and at
                // -1 the game-over screen replaces it unless Enter was held.
                if (lastIndex != index)
                {
                    ContinuesLeft--;
                    if(ContinuesLeft>=0)
                        Sound.PlaySound("loose2", 250);
                }
                if (ContinuesLeft < 0)
                    ShowGameover();
                else
                    sb.DrawString(font1, ContinuesLeft.ToString(), new Vector2((GameX - font1.MeasureString(ContinuesLeft.ToString()).X) / 2, markerHeight), Color.Red);

            }

        }
        void drawGameOver(SpriteBatch sb)
        {
            sb.DrawString(font1, goText, new Vector2((GameX - font1.MeasureString(goText).X) / 2, 52), Color.DarkRed);
            sb.DrawString(font0, goText2, new Vector2((GameX - font0.MeasureString(goText2).X) / 2, 82), Color.DarkRed);
        }

        void drawComplete(SpriteBatch sb)
        {
            sb.DrawString(font1, teText, new Vector2((GameX - font1.MeasureString(teText).X) / 2, 52), Color.White);
            sb.DrawString(font0, teText2, new Vector2((GameX - font0.MeasureString(teText2).X) / 2, 82), Color.WhiteSmoke);
            sb.DrawString(font0, teText3, new Vector2((GameX - font0.MeasureString(teText3).X) / 2, 92), Color.WhiteSmoke);
        }
    }
}
