using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace VertexColorTest.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void startSizesTheShieldFromTheShipsExtents()
        {
            using (Form1 form = newForm())
            {
                // Destroyer.x spans 4 x 2 x 6: (4 + 2 + 6) plus 10 percent, halved, is 6.6.
                Bounds shield = field<Bounds>(form, "shieldBounds");
                Assert.True(shield.checkIntersection(new Vector3(0, 0, 6.5f)));
                Assert.False(shield.checkIntersection(new Vector3(0, 0, 6.7f)));
            }
        }

        [Fact]
        public void startAndKeysReachTheSoundEngine()
        {
            Form1 form = null;
            string output = printed(() =>
            {
                form = newForm();
                raise(form, "OnKeyPress", new KeyPressEventArgs('3'));
                raise(form, "OnKeyPress", new KeyPressEventArgs('f'));
            });
            form.Dispose();
            Assert.Contains("music game_noaction_1.mp3, affiliation 2", output);
            Assert.Contains("music game_win.mp3, affiliation 3", output);
            Assert.Contains("noise plasma_fire.mp3", output);
        }

        [Fact]
        public void framesMoveTheCameraWithHeldKeysAndTurnItWithTheMouse()
        {
            using (Form1 form = newForm())
            {
                Viewport viewport = field<Viewport>(form, "viewport");
                Vector3 start = viewport.getPosition();
                raise(form, "OnKeyDown", new KeyEventArgs(Keys.W));
                paint(form);
                Vector3 step = viewport.getPosition() - start;
                Assert.True(Vector3.Dot(Vector3.Normalize(step), look(viewport)) > 0.999f);

                raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 100, 100, 0));
                raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 120, 100, 0));
                paint(form);
                Assert.True(Math.Abs(look(viewport).Z) > 0.05f);

                // Aimed at the origin from behind it, the camera looks along Z with X to its right.
                viewport.setCamera(new Vector3(0, 0, -20), new Vector3());
                paint(form);
                Assert.Equal(1f, look(viewport).Z, 4);
                Assert.Equal(1f, viewport.getViewMatrix().M11, 4);
            }
        }

        [Fact]
        public void speedKeyScalesTheCamerasMotion()
        {
            using (Form1 form = newForm())
            {
                Viewport viewport = field<Viewport>(form, "viewport");
                raise(form, "OnKeyDown", new KeyEventArgs(Keys.W));
                float slow = stepLength(form, viewport);
                raise(form, "OnKeyDown", new KeyEventArgs(Keys.Add));
                try
                {
                    Assert.Equal(2 * slow, stepLength(form, viewport), 4);
                }
                finally
                {
                    Viewport.speed = 1;
                }
            }
        }

        [Fact]
        public void fireAddsAParticleOnTheNearPlaneHeadingAlongTheView()
        {
            using (Form1 form = newForm())
            {
                paint(form);
                raise(form, "OnKeyPress", new KeyPressEventArgs('f'));
                Particle particle = field<List<Particle>>(form, "particles").Single();
                Viewport viewport = field<Viewport>(form, "viewport");
                Assert.Equal(0.01f, Vector3.Dot(particle.Position - viewport.getPosition(), look(viewport)), 3);
                Assert.True(Vector3.Dot(particle.Velocity, look(viewport)) > 0.99f);
            }
        }

        [Fact]
        public void particleMovesAFifthOfItsVelocityAndExpiresOnIts256thUpdate()
        {
            Particle particle = new Particle(new Vector3(), new Vector3(10, 0, 0));
            for (int i = 1; i < 256; i++)
                Assert.False(particle.update());
            Assert.Equal(255 * 2f, particle.Position.X, 2);
            Assert.True(particle.update());
        }

        [Fact]
        public void aParticleEnteringTheShieldIsRemovedAndLightsIt()
        {
            using (Form1 form = newForm())
            {
                List<Particle> particles = field<List<Particle>>(form, "particles");
                Mesh shield = field<Mesh>(form, "mesh");
                particles.Add(new Particle(new Vector3(7.4f, 0, 0), new Vector3(-2.5f, 0, 0)));
                paint(form);
                Assert.Single(particles);
                float glow = brightest(shield);

                string output = printed(() => paint(form));
                Assert.Empty(particles);
                Assert.Contains("noise plasma_shield.mp3", output);
                float lit = brightest(shield);
                Assert.True(lit > glow + 0.1f);

                paint(form);
                Assert.Equal(lit - 0.01f, brightest(shield), 4);
            }
        }

        [Fact]
        public void aPointOnABoundsFaceIsOutside()
        {
            Bounds bounds = new Bounds(new Vector3(1, 1, 1), 2);
            Assert.True(bounds.checkIntersection(new Vector3(2.9f, 1, 1)));
            Assert.False(bounds.checkIntersection(new Vector3(3, 1, 1)));
            Assert.False(bounds.checkIntersection(new Vector3(1, 1, -1)));
        }

        // Form1 as the start command makes it, in the app's bin/Debug.
        static Form1 newForm()
        {
            string tests = Path.GetDirectoryName(typeof(Form1Tests).Assembly.Location);
            Environment.CurrentDirectory = Path.Combine(tests, "..", "..", "..", "src", "VertexColorTest", "bin", "Debug");
            return new Form1();
        }

        static T field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        static void raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        static void paint(Form1 form)
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
                raise(form, "OnPaint", new PaintEventArgs(graphics, form.ClientRectangle));
        }

        static Vector3 look(Viewport viewport)
        {
            Matrix view = viewport.getViewMatrix();
            return new Vector3(view.M13, view.M23, view.M33);
        }

        static float stepLength(Form1 form, Viewport viewport)
        {
            Vector3 start = viewport.getPosition();
            paint(form);
            Vector3 step = viewport.getPosition() - start;
            return (float)Math.Sqrt(Vector3.Dot(step, step));
        }

        static float brightest(Mesh shield)
        {
            var vertices = (CustomVertex.PositionNormalTextured[])shield.LockVertexBuffer(typeof(CustomVertex.PositionNormalTextured), LockFlags.None, shield.NumberVertices);
            shield.UnlockVertexBuffer();
            return vertices.Max(v => v.Nx);
        }

        [DllImport("libc")]
        static extern int dup(int fd);

        [DllImport("libc")]
        static extern int dup2(int fd, int fd2);

        [DllImport("libc")]
        static extern int close(int fd);

        // What the native sound engine prints while the action runs.
        static string printed(Action action)
        {
            string path = Path.GetTempFileName();
            int stdout = dup(1);
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
                try
                {
                    action();
                }
                finally
                {
                    dup2(stdout, 1);
                    close(stdout);
                }
            }
            return File.ReadAllText(path);
        }
    }
}
