/*
 * Keeps static snapshots of keyboard and mouse state so any code can ask about changes between the
 * last two frames. Update is meant to run once per frame: it shifts each current snapshot into the
 * last slot and reads fresh state, except while DisableKey is held, when both snapshots stay as
 * they were. Key and mouse-button queries compare the two snapshots, and scroll directions come
 * from the change in wheel value between them. The constructor allocates the repeat table, which
 * is a static field, so each new instance replaces it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Sneak
{
    public class Input
    {
        public static Keys DisableKey = Keys.F12;
        public static Point MouseDrawDelta = new Point(0, 0);
        public static bool ClickEaten = false;
        private const int edgePortBorder = 20;

        public static KeyboardState CurrentKey;
        public static KeyboardState LastKey;

        public static MouseState MouseCurrent;
        public static MouseState MouseLast;
        public static MouseState MouseDCurrent;
        public static MouseState MouseDLast;

        /// <summary>
        /// A 1x1 rectangle at the cursor, usable with rectangle intersection tests.
        /// </summary>
        public static Rectangle Pointer
        {
            get { return new Rectangle(MouseCurrent.X, MouseCurrent.Y, 1, 1); }
        }

        public static Point MousePos
        {
            get { return new Point(MouseCurrent.X, MouseCurrent.Y); }
            // Moves the system cursor directly; MouseCurrent only reflects the new position after
            // the next Update.
            set { Mouse.SetPosition(value.X, value.Y); }
        } 

        private static double lastKeyTime;
        private static double[] repeatKeys;

        public Input()
        {
            // One slot for each value defined in the Keys enum.
            repeatKeys = new double[Enum.GetValues(typeof(Keys)).Length];
        }

        public void Update()
        {
            KeyboardState kState = Keyboard.GetState();
            // Setting DisableKey to Keys.None turns this freeze off; while it is held, every query
            // keeps answering from the snapshots taken before it went down.
            if (DisableKey == Keys.None || kState.IsKeyUp(DisableKey))
            {
                LastKey = CurrentKey;
                CurrentKey = kState;

                MouseLast = MouseCurrent;
                MouseCurrent = Mouse.GetState();
            }
        }

        public virtual void UpdateDraw(){}

        /// <summary>
        /// True only on the update where the key goes from up to down; holding it afterwards
        /// returns false.
        /// </summary>
        public static bool KeyPressed(Keys KeyboardKey)
        {
            return (CurrentKey.IsKeyDown(KeyboardKey) && LastKey.IsKeyUp(KeyboardKey));
        }

        public static bool KeyDown(Keys KeyboardKey)
        {
            return (CurrentKey.IsKeyDown(KeyboardKey));
        }

        /// <summary>
        /// For buttons, this is pressed now and not pressed in the previous snapshot; the third
        /// CheckMouse argument is only read for scroll keys.
        /// </summary>
        public static bool MouseClicked(MouseKeys MouseKey)
        {
            if (MouseKey == MouseKeys.ScrollDown || MouseKey == MouseKeys.ScrollUp)
                return MouseDown(MouseKey);

            return CheckMouse(MouseKey, MouseCurrent, MouseLast)
                    && !CheckMouse(MouseKey, MouseLast, MouseLast);
        }

        /// <summary>
        /// For scroll keys, the first test compares MouseLast with itself, so this always returns
        /// false for them.
        /// </summary>
        public static bool MouseReleased(MouseKeys MouseKey)
        {
            return CheckMouse(MouseKey, MouseLast, MouseLast)
                    && !CheckMouse(MouseKey, MouseCurrent, MouseLast);
        }

        public static bool MouseHeld(MouseKeys MouseKey)
        {
            if (MouseKey == MouseKeys.ScrollDown || MouseKey == MouseKeys.ScrollUp)
                return MouseDown(MouseKey);

            return CheckMouse(MouseKey, MouseCurrent, MouseLast)
                    && CheckMouse(MouseKey, MouseLast, MouseLast);
        }

        /// <summary>
        /// For buttons, this gives the same result as MouseReleased; scroll keys fall back to
        /// MouseDown.
        /// </summary>
        public static bool MouseUp(MouseKeys MouseKey)
        {
            if (MouseKey == MouseKeys.ScrollDown || MouseKey == MouseKeys.ScrollUp)
                return MouseDown(MouseKey);

            return !CheckMouse(MouseKey, MouseCurrent, MouseLast)
                    && CheckMouse(MouseKey, MouseLast, MouseLast);
        }

        public static bool MouseDown(MouseKeys MouseKey)
        {
            return CheckMouse(MouseKey, MouseCurrent, MouseLast);
        }

        /// <summary>
        /// For scroll keys, a "press" means the wheel value moved in that direction between the
        /// previous and current snapshots: last 120 and current 240 gives ScrollUp true and
        /// ScrollDown false.
        /// </summary>
        private static bool CheckMouse(MouseKeys MouseKey, MouseState mouseState, MouseState forScrollLastMouse)
        {
            switch (MouseKey)
            {
                case MouseKeys.Left:
                    if (mouseState.LeftButton == ButtonState.Pressed)
                        return true;
                    return false;
                case MouseKeys.Right:
                    if (mouseState.RightButton == ButtonState.Pressed)
                        return true;
                    return false;
                case MouseKeys.Middle:
                    if (mouseState.MiddleButton == ButtonState.Pressed)
                        return true;
                    return false;
                case MouseKeys.ScrollUp:
                    if (mouseState.ScrollWheelValue > forScrollLastMouse.ScrollWheelValue)
                        return true;
                    return false;
                case MouseKeys.ScrollDown:
                    if (mouseState.ScrollWheelValue < forScrollLastMouse.ScrollWheelValue)
                        return true;
                    return false;
                default:
                    return false;
            }
        }
    }
}
