/*
 * Polls DirectInput keyboard and mouse devices into one DIData snapshot, which a caller reads with
 * getInputData. The constructor only stores the window control, so initKeyboard and initMouse must
 * both run before update, because update reads both devices. update zeroes the snapshot, adds
 * keyboard movement steps, then copies the mouse state, so each snapshot reflects a single poll.
 * The keypad plus and minus keys also change the static Viewport.speed directly.
 */
using Microsoft.DirectX.DirectInput;
using System.Windows.Forms;


namespace VertexColorTest
{
    /// <summary>
    /// The rot fields hold raw mouse values and the trans fields hold sums of keyboard steps from
    /// one update.
    /// </summary>
    public struct DIData
    {
        public float rotX;
        public float rotY;
        public float rotZ;
        public bool button1;
        public bool button2;

        public float transX;
        public float transY;
        public float transZ;

    }

    public class UserInput
    {
        Device mouse;
        Device keyboard;
        Control form;
        /// <summary>
        /// This only sizes the keyboard's buffered-event queue; getKeyboardData reads immediate
        /// state with GetPressedKeys.
        /// </summary>
        int bufferSize = 8;
        DIData input;
        static float Step = 0.05f;

        public UserInput(Control form)
        {
            this.form = form;
            input = new DIData();
        }

        public void initKeyboard()
        {
            keyboard = new Device(SystemGuid.Keyboard);
            // Background with NonExclusive lets the device be read while the form lacks focus,
            // without taking it from other applications.
            keyboard.SetCooperativeLevel(form, CooperativeLevelFlags.Background | CooperativeLevelFlags.NonExclusive);
            keyboard.Properties.BufferSize = bufferSize;
            keyboard.Acquire();
        }

        public void initMouse()
        {
            mouse = new Device(SystemGuid.Mouse);
            mouse.SetCooperativeLevel(form, CooperativeLevelFlags.Background | CooperativeLevelFlags.NonExclusive);
            mouse.Acquire();
     
        }

        public void getKeyboardData()
        {
            // Each held key adds one Step per poll. Opposite keys cancel: A and D together leave
            // transX at 0. Two keys with the same effect add up: W and UpArrow together give
            // transZ 0.1.
            foreach (Key pressedKey in keyboard.GetPressedKeys())
            {
                switch (pressedKey)
                {
                    case Key.A:
                    case Key.LeftArrow:
                        input.transX -= Step;
                        break;
                    case Key.D:
                    case Key.RightArrow:
                        input.transX += Step;
                        break;
                    case Key.W:
                    case Key.UpArrow:
                        input.transZ += Step;
                        break;
                    case Key.S:
                    case Key.DownArrow:
                        input.transZ -= Step;
                        break;
                    case Key.Space:
                    case Key.LeftShift:
                        input.transY += Step;
                        break;
                    case Key.LeftControl:
                        input.transY -= Step;
                        break;
                    case Key.Add:
                        Viewport.speed += 1;
                        break;
                    case Key.Subtract:
                        Viewport.speed -= 1;
                        break;
                }

            }

        }

        public void getMouseData()
        {

            mouse.Poll();
            MouseState cs = mouse.CurrentMouseState;
            byte[] buttonArray = cs.GetMouseButtons();
            // DirectInput sets the high bit 0x80 of a button's byte while that button is down.
            input.button1 = (buttonArray[0] & 0x80) != 0;
            input.button2 = (buttonArray[1] & 0x80) != 0;

            // In the default relative axis mode these are movement since the last read, and Z is
            // the wheel.
            input.rotX = cs.X;
            input.rotY = cs.Y;
            input.rotZ = cs.Z;
        }

        public void update()
        {
            // Clearing first stops values from piling up across frames, so keyboard steps
            // accumulate only within this call.
            input.button1 = false;
            input.button2 = false;
            input.rotX = 0;
            input.rotY = 0;
            input.rotZ = 0;
            input.transX = 0;
            input.transY = 0;
            input.transZ = 0;
            getKeyboardData();
            getMouseData();

        }

        public DIData getInputData()
        {
            return input;
        }
    }
    

}
