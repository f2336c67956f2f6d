using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Sneak.Tests
{
    /// <summary>
    /// Checks the frame-to-frame keyboard and mouse queries, which compare the current state
    /// against the last one.
    /// </summary>
    public class InputTests
    {
        /// <summary>
        /// Builds a mouse state at 5,7 in which only the left button and the wheel value vary.
        /// </summary>
        static MouseState Mouse(ButtonState left, int wheel)
        {
            return new MouseState(5, 7, wheel, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        [Fact]
        public void AKeyIsPressedForOneFrameHeldWhileDownAndF12HoldsTheInput()
        {
            Play.Start();
            var input = new Input();
            input.Update();

            Play.KeysDown(Keys.Space);
            input.Update();
            // Space is reported as pressed only on the first update after it goes down; on later
            // updates it counts only as down.
            Assert.True(Input.KeyPressed(Keys.Space));
            input.Update();
            Assert.False(Input.KeyPressed(Keys.Space));
            Assert.True(Input.KeyDown(Keys.Space));

            // While F12 is down, the update keeps the earlier keys, so A is never seen as down and
            // Space stays down even after every key is released.
            Play.KeysDown(Keys.F12, Keys.A);
            input.Update();
            Play.KeysDown();
            Assert.False(Input.KeyDown(Keys.A));
            Assert.True(Input.KeyDown(Keys.Space));
        }

        [Fact]
        public void MouseButtonsAndWheelAreClickedHeldAndReleased()
        {
            Input.MouseLast = Mouse(ButtonState.Released, 0);
            Input.MouseCurrent = Mouse(ButtonState.Pressed, 120);
            Assert.True(Input.MouseClicked(MouseKeys.Left));
            Assert.True(Input.MouseDown(MouseKeys.Left));
            Assert.False(Input.MouseHeld(MouseKeys.Left));
            // The wheel moving from 0 to 120 counts as a ScrollUp click.
            Assert.True(Input.MouseClicked(MouseKeys.ScrollUp));
            Assert.False(Input.MouseDown(MouseKeys.ScrollDown));
            Assert.Equal(new Point(5, 7), Input.MousePos);

            Input.MouseLast = Input.MouseCurrent;
            Assert.True(Input.MouseHeld(MouseKeys.Left));
            Assert.False(Input.MouseClicked(MouseKeys.Left));
            Assert.False(Input.MouseReleased(MouseKeys.Left));
            // The wheel is unchanged between the two states, so scrolling is not held.
            Assert.False(Input.MouseHeld(MouseKeys.ScrollUp));

            Input.MouseCurrent = Mouse(ButtonState.Released, 0);
            Assert.True(Input.MouseReleased(MouseKeys.Left));
            Assert.True(Input.MouseUp(MouseKeys.Left));
            Assert.False(Input.MouseDown(MouseKeys.Left));
            // The wheel falling from 120 to 0 reads as ScrollDown being down.
            Assert.True(Input.MouseDown(MouseKeys.ScrollDown));
        }
    }
}
