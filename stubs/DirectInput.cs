// Stand-in for Managed DirectX 9 DirectInput: the keyboard and mouse are read from the events of
// the control handed to SetCooperativeLevel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
    public enum Key { A, D, W, S, LeftArrow, RightArrow, UpArrow, DownArrow, Space, LeftShift, LeftControl, Add, Subtract }

    [Flags] public enum CooperativeLevelFlags { Background = 1, NonExclusive = 2 }

    public static class SystemGuid
    {
        public static readonly Guid Keyboard = Guid.NewGuid();
        public static readonly Guid Mouse = Guid.NewGuid();
    }

    public class DeviceProperties
    {
        public int BufferSize;
    }

    /// <summary>
    /// X, Y and Z are the movement since the last read.
    /// </summary>
    public struct MouseState
    {
        public int X, Y, Z;
        internal byte[] buttons;

        public byte[] GetMouseButtons()
        {
            return buttons;
        }
    }

    public class Device
    {
        static readonly Dictionary<Keys, Key> keys = new Dictionary<Keys, Key>
        {
            { Keys.A, Key.A }, { Keys.D, Key.D }, { Keys.W, Key.W }, { Keys.S, Key.S },
            { Keys.Left, Key.LeftArrow }, { Keys.Right, Key.RightArrow }, { Keys.Up, Key.UpArrow }, { Keys.Down, Key.DownArrow },
            { Keys.Space, Key.Space }, { Keys.ShiftKey, Key.LeftShift }, { Keys.ControlKey, Key.LeftControl },
            { Keys.Add, Key.Add }, { Keys.Subtract, Key.Subtract }
        };
        HashSet<Key> pressed = new HashSet<Key>();
        Point? last;
        MouseState moved;

        public Device(Guid deviceGuid)
        {
            Properties = new DeviceProperties();
        }

        public DeviceProperties Properties { get; private set; }

        public void SetCooperativeLevel(Control parent, CooperativeLevelFlags flags)
        {
            parent.KeyDown += (sender, e) => { if (keys.ContainsKey(e.KeyCode)) pressed.Add(keys[e.KeyCode]); };
            parent.KeyUp += (sender, e) => { if (keys.ContainsKey(e.KeyCode)) pressed.Remove(keys[e.KeyCode]); };
            parent.MouseMove += (sender, e) =>
            {
                if (last.HasValue)
                {
                    moved.X += e.X - last.Value.X;
                    moved.Y += e.Y - last.Value.Y;
                }
                last = e.Location;
            };
            parent.MouseWheel += (sender, e) => moved.Z += e.Delta;
        }

        public void Acquire() { }
        public void Poll() { }

        public Key[] GetPressedKeys()
        {
            return pressed.ToArray();
        }

        /// <summary>
        /// The movement since the last read, and the buttons held (0x80 each).
        /// </summary>
        public MouseState CurrentMouseState
        {
            get
            {
                MouseState state = moved;
                moved = new MouseState();
                MouseButtons held = Control.MouseButtons;
                state.buttons = new[] { MouseButtons.Left, MouseButtons.Right, MouseButtons.Middle }
                    .Select(b => (byte)((held & b) != 0 ? 0x80 : 0)).ToArray();
                return state;
            }
        }
    }
}
