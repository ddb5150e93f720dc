/*
 * Renders a Direct3D scene in a Windows form: a ship model loaded from a .x file, a translucent
 * sphere shield around it sized from the model's extent, point-sprite particles fired from the
 * screen centre, and a crosshair sprite. The constructor creates the device and all resources
 * through initD3D, then sets up input and sound. OnPaint drives every frame: it feeds input to the
 * viewport camera, fades the shield's vertex normals, draws the model, advances the particles and
 * tests them against the shield, then draws the shield and the crosshair and invalidates itself so
 * painting repeats. Key presses fire particles and switch music, and a particle that reaches the
 * shield bounds plays a sound and raises the shield's vertex normals through colorizeShieldB.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VertexColorTest
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created once in initD3D; every texture, mesh, buffer, sprite and effect below is created
        /// on it.
        /// </summary>
        private Device device = null;
        /// <summary>
        /// Shield sphere, cloned to PositionNormalTextured; its normals are changed at run time and
        /// it is drawn with the TransformVertexColor technique.
        /// </summary>
        Microsoft.DirectX.Direct3D.Mesh mesh;
        /// <summary>
        /// Ship model loaded from Destroyer.x and drawn one subset per material.
        /// </summary>
        private Microsoft.DirectX.Direct3D.Mesh box = null;
        /// <summary>
        /// Number of materials returned with the model, so the draw loop in OnPaint covers each
        /// subset.
        /// </summary>
        int subsets = 0;
        /// <summary>
        /// Source image whose pixels checkIntersectionLongNBoring copies into meshTexture.
        /// </summary>
        Texture smallTex;
        /// <summary>
        /// Dynamic A8R8G8B8 texture bound to the effect as meshTexture; its pixels are rewritten on
        /// the CPU.
        /// </summary>
        Texture meshTexture;
        /// <summary>
        /// Sphere at the origin with the shield radius, used to test whether a particle has reached
        /// the shield.
        /// </summary>
        Bounds shieldBounds;
        Texture shieldDamageTexture;
        private float stride = 0.01f;
        private Effect effect;
        private Matrix worldMatrix = new Matrix();
        private float angle = 0;
        UserInput input;
        Viewport viewport;
        Sprite sprite;
        Texture spriteTexture;
        Texture bumpTexture;
        /// <summary>
        /// Live particles; their order matches the vertices written to particleBuffer each frame.
        /// </summary>
        System.Collections.Generic.List<Particle> particles;
        VertexBuffer particleBuffer;
        Texture particleTexture;
        /// <summary>
        /// Vertex capacity of particleBuffer; updateParticles writes one vertex per live particle
        /// into it.
        /// </summary>
        int particleCap = 8000;
        /// <summary>
        /// Handles returned by SoundEngine.PreloadNoise, passed back to PlayNoise when firing and
        /// on a shield hit.
        /// </summary>
        int FireNoiseID;
        int ShieldNoiseID;

        public Form1()
        {
            // The device and resources must exist before the first paint, since OnPaint uses them
            // straight away.
            InitializeComponent();
            this.initD3D();

            this.input = new UserInput(this);
            input.initKeyboard();
            input.initMouse();
            viewport = new Viewport();
            this.particles = new System.Collections.Generic.List<Particle>();

            FireNoiseID = SoundEngine.PreloadNoise("plasma_fire.mp3");
            ShieldNoiseID = SoundEngine.PreloadNoise("plasma_shield.mp3");
            // Music files are registered under slot numbers that StartMusic and the number keys
            // select; slot 2 is given two files, and playback begins on slot 2.
            SoundEngine.RegisterMusicFile("game_menu.mp3", 0);
            SoundEngine.RegisterMusicFile("game_action_1.mp3", 1);
            SoundEngine.RegisterMusicFile("game_noaction_1.mp3", 2);
            SoundEngine.RegisterMusicFile("game_video.mp3", 2);
            SoundEngine.RegisterMusicFile("game_win.mp3", 3);
             SoundEngine.RegisterMusicFile("game_loose.mp3", 4);
             SoundEngine.StartMusic(2);
        }

        /// <summary>
        /// Builds the GPU resources in one pass: device, effect, model, a shield sphere sized from
        /// the model, textures, crosshair sprite and particle buffer, and binds the shared textures
        /// and the sun vector to the effect. Files are opened relative to the working directory,
        /// two folders up.
        /// </summary>
        private void initD3D()
        {
            PresentParameters pp = new PresentParameters();
            // 16-bit depth buffer created with the device; OnPaint clears it each frame and the
            // particle pass turns depth writes off.
            pp.AutoDepthStencilFormat = DepthFormat.D16;
            pp.EnableAutoDepthStencil = true;
            pp.PresentationInterval = PresentInterval.Default;
            pp.SwapEffect = SwapEffect.Discard;
            pp.Windowed = true;
            this.device = new Device(0, DeviceType.Hardware, this, CreateFlags.HardwareVertexProcessing, pp);
            
            // specify what to do when a triangle faces away from you
            device.RenderState.CullMode = Cull.None;

            //load the effect from the HLSL file
            effect = Effect.FromFile(device, "..\\..\\shader04.fx", null, null, ShaderFlags.None, null);

            //load mesh(pyramid)
            ExtendedMaterial[] materials;
            box = Mesh.FromFile("..\\..\\Destroyer.x", MeshFlags.Dynamic, device, out materials);
            subsets = materials.Length;
            // ComputeNormals rewrites the model's vertex normals from its faces.
            box.ComputeNormals();

            // create own box
            Vector3 smallest = new Vector3();
            Vector3 greatest = new Vector3();

            smallest.X = float.MaxValue;
            smallest.Y = float.MaxValue;
            smallest.Z = float.MaxValue;

            greatest.X = float.MinValue;
            greatest.Y = float.MinValue;
            greatest.Z = float.MinValue;

            CustomVertex.PositionNormalTextured[] vertUVN = (CustomVertex.PositionNormalTextured[])box.LockVertexBuffer(
                typeof(CustomVertex.PositionNormalTextured),
                LockFlags.None,
                box.NumberVertices);
            // Each vertex position component updates the minimum or maximum on its own axis
            // independently.
            foreach (CustomVertex.PositionNormalTextured v in vertUVN)
            {
                if (v.X < smallest.X)
                    smallest.X = v.Position.X;
                if (v.Y < smallest.Y)
                    smallest.Y = v.Position.Y;
                if (v.Z < smallest.Z)
                    smallest.Z = v.Position.Z;

                if (v.X > greatest.X)
                    greatest.X = v.Position.X;
                if (v.Y > greatest.Y)
                    greatest.Y = v.Position.Y;
                if (v.Z > greatest.Z)
                    greatest.Z = v.Position.Z;
            }
            box.UnlockVertexBuffer();
            Vector3 size = greatest - smallest;
           
            // Any extent of 100 or more along an axis is dropped to 0, so that axis adds nothing
            // to the radius below.
            if (size.X >= 100 || size.X <= -100)
                size.X = 0;
            if (size.Y >= 100 || size.Y <= -100)
                size.Y = 0;
            if (size.Z >= 100 || size.Z <= -100)
                size.Z = 0;

            // The dot product with (1,1,1) sums the three extents; adding a tenth and halving
            // gives the radius. For extents (2,4,6): 12, then 13.2, then 6.6.
            float radius = Vector3.Dot(new Vector3(1, 1, 1), size);
            radius += radius / 10;
            radius /= 2;
            shieldBounds = new Bounds(new Vector3(0,0,0), radius);
            // Sphere with 20 slices and 20 stacks, cloned into a dynamic buffer with texture
            // coordinates so its vertices can be edited every frame.
            Mesh msh = Mesh.Sphere( device, radius, 20,20);
            mesh = msh.Clone( MeshFlags.Dynamic, CustomVertex.PositionNormalTextured.Format, device);
            vertUVN = (CustomVertex.PositionNormalTextured[])mesh.LockVertexBuffer(
                typeof(CustomVertex.PositionNormalTextured), 
                LockFlags.None, 
                mesh.NumberVertices);
            for (int i = 0; i < vertUVN.Length; i++)
            {
                //calculate texture-coordinates for one point
                vertUVN[i].Tu = (float)(Math.Asin(vertUVN[i].Nx) / Math.PI + .5);
                // Both coordinates map a normal component from [-1,1] through asin into [0,1]: a
                // component of 0 gives 0.5, 1 gives 1, and -1 gives 0.
                vertUVN[i].Tv = (float)(Math.Asin(vertUVN[i].Ny) / Math.PI + .5);
            }
            mesh.UnlockVertexBuffer();

            smallTex = TextureLoader.FromFile(device, "..\\..\\particle.bmp");

            // Loaded at 256 by 256 with one mip level, dynamic and 32-bit ARGB, so its surfaces
            // can be locked and written.
            meshTexture = TextureLoader.FromFile(device, "..\\..\\tiger.jpg", 256, 256, 1, Microsoft.DirectX.Direct3D.Usage.Dynamic,
                Format.A8R8G8B8,
                Pool.Default, Filter.Linear,
                Filter.Linear, 0);

            int numLevels = meshTexture.LevelCount;
            // Clears alpha in every texel of every mip level, so the shield texture starts fully
            // transparent.
            for (int mipLevel = 0; mipLevel < numLevels; ++mipLevel)
            {                
                Surface surf = meshTexture.GetSurfaceLevel(mipLevel);
                SurfaceDescription desc = surf.Description;
                int numPixels = desc.Width * desc.Height;

                byte[] values = (byte[])surf.LockRectangle(typeof(byte), LockFlags.None, numPixels * 4);                 
                int width = desc.Width;
                int height = desc.Height;
                for (int x = 0; x < width; x++)
                    for (int y = 0; y < height; y++)
                    {
                        // In A8R8G8B8 each texel is four bytes with alpha last in memory; the
                        // index treats each row as width times four bytes.
                        values[(y * width + x) * 4 + 3] = 0x00;
                    }
                                 
                surf.UnlockRectangle();
            }


            effect.SetValue("meshTexture", meshTexture);
            //create a device-independant sprite that you can use to draw textures as if they were in 2D
            sprite = new Sprite(device);
            // 64 by 64 bitmap with one red horizontal and one red vertical line through its
            // centre, used as the crosshair.
            Bitmap bmp = new Bitmap(64, 64);
            Graphics g = Graphics.FromImage(bmp);
            g.DrawLine(Pens.Red, new Point(0, bmp.Height / 2), new Point(bmp.Width, bmp.Height / 2));
            g.DrawLine(Pens.Red, new Point(bmp.Width / 2, 0), new Point(bmp.Width / 2, bmp.Height));
            spriteTexture = Texture.FromBitmap(device, bmp, Microsoft.DirectX.Direct3D.Usage.Dynamic,
                Pool.Default);

            //load the bump-texture from a File
            bumpTexture = TextureLoader.FromFile(device, "..\\..\\normalmap.bmp");
            //set the bump-texture-parameter of the effect
            effect.SetValue("bumpMap", bumpTexture);

            // Light direction read by the effect, pointing along +X and +Z.
            effect.SetValue("sunVector", new float[] {1, 0, 1});

            // Dynamic, write-only point buffer sized to particleCap; the Discard lock in
            // updateParticles replaces its contents each frame.
            particleBuffer = new VertexBuffer(typeof(CustomVertex.PositionColored), particleCap, device, Usage.Points | Usage.WriteOnly | Usage.Dynamic, VertexFormats.Position, Pool.Default);
            particleTexture = TextureLoader.FromFile(device, "..\\..\\Particle.bmp");

            shieldDamageTexture = TextureLoader.FromFile(device, "..\\..\\damage.bmp");

           effect.SetValue("damageMap", shieldDamageTexture);
        }

        private void renderTexture(byte[] t1, byte[] t2, int width1, int height1, int width2, int height2, int beginX, int beginY)
        {
            if (beginX < 0)
            {
            }
        }

        /// <summary>
        /// Renders one frame and then invalidates the form, so painting runs continuously and input
        /// is polled once per frame.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {

            input.update();
            // The camera is updated from this frame's input before any matrix is read from it.
            viewport.update(input.getInputData(), 1);

            base.OnPaint(e);

            device.RenderState.CullMode = Cull.None;

            CustomVertex.PositionNormalTextured[] vertUVN = (CustomVertex.PositionNormalTextured[])mesh.LockVertexBuffer(
                typeof(CustomVertex.PositionNormalTextured),
                LockFlags.None,
                mesh.NumberVertices);
            // Positive normal components sink every frame, by 0.01 in X and 0.005 in Y, undoing
            // the raises made by colorizeShieldB; an Nx set to 0.5 stops falling after about 50
            // frames. Values at or below zero are left alone.
            for (int i = 0; i < vertUVN.Length; i++)
            {
                if (vertUVN[i].Nx > 0)
                    vertUVN[i].Nx = vertUVN[i].Nx - 0.01f;

                if (vertUVN[i].Ny > 0)
                    vertUVN[i].Ny = vertUVN[i].Ny - 0.005f;
            }
            mesh.UnlockVertexBuffer();
            
            //clear both the backbuffer & the stencil-buffer first
            device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, System.Drawing.Color.Black, 1, 0);

            device.BeginScene();
            
            // set up world transform
            worldMatrix = Matrix.Identity;
           
            // The world matrix is the identity, so the combined matrix is view times projection;
            // the same matrix serves every pass this frame.
            Matrix matrix = worldMatrix * viewport.getViewMatrix() * viewport.getProjectionMatrix();
            effect.SetValue("WorldViewProj", matrix);
            
            System.Drawing.Color color = System.Drawing.Color.White;
            var mat = new Material();
            mat.Diffuse = color;
            mat.Ambient = color;
            device.Material = mat;
            device.RenderState.Ambient = System.Drawing.Color.White;
            device.RenderState.Lighting = true;
            // The model is drawn opaque first, so the blended particles and shield drawn after it
            // are composed over it.
            device.RenderState.AlphaBlendEnable = false;

            effect.Technique = "VerySimple";
    
            effect.Begin(0);
            effect.BeginPass(0);
            for (int i = 0; i < subsets; ++i)
            {
                box.DrawSubset(i);
            }
            effect.EndPass();
            effect.End();

            // Particles add their colour (One, One), so overlaps brighten; depth writes are off so
            // particles don't hide one another, while depth testing still hides them behind the
            // model.
            device.RenderState.ZBufferWriteEnable = false;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.DestinationBlend = Blend.One;
            device.RenderState.SourceBlend = Blend.One;
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.PointScaleEnable = true;
            device.RenderState.PointSize = 5.0f;
            // With A and B at 0 and C at 1, Direct3D scales each point's size inversely with its
            // distance from the camera, from a base size of 5 and never below 1.
            device.RenderState.PointScaleA = 0.0f;
            device.RenderState.PointScaleB = 0.0f;
            device.RenderState.PointScaleC = 1.0f;
            device.RenderState.PointSizeMin = 1.0f;

            // Runs after the state setup and before the draw so the buffer holds this frame's
            // survivors and particles.Count below matches what was written.
            updateParticles();
          
            device.VertexFormat = CustomVertex.PositionColored.Format;
            device.SetTexture(0, particleTexture);
            device.SetStreamSource(0, particleBuffer, 0);
            effect.Technique = "Billboard";
            effect.Begin(0);
            effect.BeginPass(0);
            device.DrawPrimitives(PrimitiveType.PointList, 0, particles.Count);
            effect.EndPass();
            effect.End();

            device.RenderState.PointSpriteEnable = false;
            device.RenderState.PointScaleEnable = false;

            // Depth writes are restored and blending is switched to standard alpha, so the shield
            // is drawn translucent over the model and particles.
            device.RenderState.ZBufferWriteEnable = true;
            device.RenderState.AlphaBlendEnable = false;


            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            device.RenderState.AlphaBlendEnable = true;

            effect.Technique = "TransformVertexColor";
            effect.Begin(0);
            effect.BeginPass(0);
            // The sphere has a single subset; culling is off, so the front and back of the shell
            // are both drawn.
            mesh.DrawSubset(0);
            effect.EndPass();
            effect.End();

            sprite.Begin(SpriteFlags.AlphaBlend);
            // The crosshair is drawn at 32 by 32 with its top-left corner offset by 16, centring
            // it on the form; generateParticle fires along the ray through that same centre.
            sprite.Draw2D(spriteTexture, new System.Drawing.Rectangle(0, 0, 64, 64), new System.Drawing.SizeF(32, 32), new System.Drawing.PointF(this.Width / 2 - 16, this.Height / 2 - 16), System.Drawing.Color.Red);
            sprite.End();
            device.EndScene();
            device.Present();
            
            // Queues the next paint, which keeps the render loop going without a timer.
            this.Invalidate();
        }

        /// <summary>
        /// Advances the particles, removes expired ones and those that hit the shield, then copies
        /// the survivors' positions into particleBuffer as red points. Iteration runs backwards so
        /// that removing an entry doesn't skip the next one.
        /// </summary>
        private void updateParticles()
        {
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                // A true return from update drops the particle.
                if (particles[i].update())
                {
                    particles.Remove(particles[i]);
                }
            }
            probeCollision();

            // Only particles.Count vertices are locked; Discard hands back a fresh buffer so the
            // GPU does not have to finish with last frame's points.
            CustomVertex.PositionColored[] verts = (CustomVertex.PositionColored[])particleBuffer.Lock(0, typeof(CustomVertex.PositionColored), LockFlags.Discard, particles.Count);
            for (int i = 0; i < particles.Count; i++)
            {
                verts[i] = new CustomVertex.PositionColored(particles[i].Position, System.Drawing.Color.Red.ToArgb());
            }

            particleBuffer.Unlock();
        }

        /// <summary>
        /// Left empty so Windows does not erase the background before Direct3D presents, which
        /// would flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        private void Form1_ResizeEnd(object sender, EventArgs e)
        {
        }

        private void Form1_MouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Tests each particle position against shieldBounds; on a hit it plays the shield sound,
        /// marks the shield along the particle's path and removes the particle. Backwards iteration
        /// keeps the indices valid through removals.
        /// </summary>
        private void probeCollision()
        {
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Vector3 pos = particles[i].Position;
                Vector3 dir = particles[i].Velocity;
                bool hit = shieldBounds.checkIntersection(pos);
                if (hit)
                {
                    SoundEngine.PlayNoise(ShieldNoiseID, false);
                    colorizeShieldB(pos, dir);
                    particles.Remove(particles[i]);
                }
            }
        }

        /// <summary>
        /// Sets alpha to 0x3f in every texel of every mip level of meshTexture, about a quarter of
        /// full opacity, using the same packed-row indexing as initD3D.
        /// </summary>
        private void colorizeShieldA()
        {
            int numLevels = meshTexture.LevelCount;
            for (int mipLevel = 0; mipLevel < numLevels; ++mipLevel)
            {
                Surface surf = meshTexture.GetSurfaceLevel(mipLevel);
                int numPixels = surf.Description.Width * surf.Description.Height;

                byte[] values = (byte[])surf.LockRectangle(typeof(byte), LockFlags.None, numPixels * 4);
                for (int x = 0; x < surf.Description.Width; x++)
                    for (int y = 0; y < surf.Description.Height; y++)
                    {
                        values[(y * surf.Description.Width + x) * 4 + 3] = 0x3f;
                    }
                surf.UnlockRectangle();
            }
        }

        /// <summary>
        /// Finds the face where the particle's ray meets the shield and raises normals around it:
        /// every vertex gets 0.2 added to Nx, then three runs of three vertices are set, 20
        /// vertices apart, a step equal to the sphere's slice count. The index and vertex buffers
        /// stay locked for the whole edit and are unlocked at the end.
        /// </summary>
        private void colorizeShieldB(Vector3 position, Vector3 dir)
        {
            IntersectInformation inf;
            // The ray starts at the particle's position and runs along its velocity.
            mesh.Intersect(position, dir, out inf);     
            ushort[] indices = (ushort[])mesh.LockIndexBuffer(typeof(ushort), LockFlags.ReadOnly, mesh.NumberFaces * 3);
            CustomVertex.PositionNormalTextured[] vertices = (CustomVertex.PositionNormalTextured[])mesh.LockVertexBuffer(
                typeof(CustomVertex.PositionNormalTextured),
                LockFlags.None,
                mesh.NumberVertices);
            for( int i = 0 ; i < vertices.Length ; i++)
            {
                vertices[i].Nx +=  0.2f;
            }
            int off = inf.FaceIndex;
            // A face index past the end is clamped to the last face: with F faces, indices.Length
            // is 3F, and (3F - 1) / 3 gives F - 1.
            if ((off * 3) >= indices.Length)
                off = (indices.Length - 1) / 3;
            // Starts from the face's first vertex and steps 20 back; anything below 1 is clamped
            // to 1 so index - 1 stays at 0 or above. A first vertex of 100 gives runs at 79 to 81,
            // 99 to 101 and 119 to 121; a first vertex of 5 is clamped, giving 0 to 2, 20 to 22
            // and 40 to 42.
            int index = indices[off * 3];
            index -= 20;
            if (index - 1 < 0)
                index = 1;

            vertices[index - 1].Nx = 0.5f;
            vertices[index - 1].Ny += 0.3f;
            vertices[index - 1].Nz = 0;

            vertices[index + 0].Nx = 0.7f;
            vertices[index + 0].Ny += 0.5f;
            vertices[index + 0].Nz = 0.5f;

            vertices[index + 1].Nx = 1;
            vertices[index + 1].Ny += 0.3f;
            vertices[index + 1].Nz = 0.5f;

            index += 20;
            // Each upward step is clamped to Length - 2 so index + 1 stays inside the array.
            if (index + 1 >= vertices.Length)
                index = vertices.Length - 2;

            vertices[index - 1].Nx = 0.7f;
            vertices[index - 1].Ny += 0.5f;
            vertices[index - 1].Nz = 0f;

            vertices[index + 0].Nx = 1;
            vertices[index + 0].Ny += 0.6f;
            vertices[index + 0].Nz = 0.5f;

            vertices[index + 1].Nx = 0.7f;
            vertices[index + 1].Ny += 0.5f;
            vertices[index + 1].Nz = 1;

            index += 20;
            if (index + 1 >= vertices.Length)
                index = vertices.Length - 2;

            vertices[index - 1].Nx = 0.5f;
            vertices[index - 1].Ny += 0.3f;
            vertices[index - 1].Nz = 0;

            vertices[index + 0].Nx = 0.7f;
            vertices[index + 0].Ny += 0.5f;
            vertices[index + 0].Nz = 0.5f;

            vertices[index + 1].Nx = 0.5f;
            vertices[index + 1].Ny += 0.3f;
            vertices[index + 1].Nz = 1;

            mesh.UnlockIndexBuffer();
            mesh.UnlockVertexBuffer();
        }

        /// <summary>
        /// Casts a ray through the form's centre and, for each shield face it hits whose first
        /// vertex points against the ray, stamps pixels from smallTex into a random block of every
        /// mip level of meshTexture. The title bar shows whether anything was hit.
        /// </summary>
        private void checkIntersectionLongNBoring()
        {
            int xClickPos = this.Width / 2;
            int yClickPos = this.Height / 2;
            // Unprojecting the centre at depth 0 and at depth 1 gives near-plane and far-plane
            // points; their normalized difference is the ray direction.
            Microsoft.DirectX.Vector3 point = Microsoft.DirectX.Vector3.Unproject(new Vector3(xClickPos, yClickPos, 0), device.Viewport, viewport.getProjectionMatrix(), viewport.getViewMatrix(), worldMatrix);
            Microsoft.DirectX.Vector3 point2 = Microsoft.DirectX.Vector3.Unproject(new Microsoft.DirectX.Vector3(xClickPos, yClickPos, 1), device.Viewport, viewport.getProjectionMatrix(), viewport.getViewMatrix(), worldMatrix);
            Microsoft.DirectX.Vector3 dir = Microsoft.DirectX.Vector3.Normalize(point2 - point);
            Microsoft.DirectX.Vector3.Transform(point, worldMatrix);
            Microsoft.DirectX.Vector3.Transform(dir, worldMatrix);
            IntersectInformation[] infos;
            
            if (!mesh.Intersect(point, dir, out infos))
            {
                this.Text = "Vorbei";
                return;
            }
            this.Text = "Hit";
            ushort[] indices = (ushort[])mesh.LockIndexBuffer(typeof(ushort), LockFlags.ReadOnly, mesh.NumberFaces * 3);
            CustomVertex.PositionTextured[] vertices = (CustomVertex.PositionTextured[])mesh.LockVertexBuffer(
                typeof(CustomVertex.PositionTextured),
                LockFlags.None,
                mesh.NumberVertices);
            for( int i = 0 ; i < infos.Length ; i++)
            {
                int index = infos[i].FaceIndex * 3;                
                float cosLight = Microsoft.DirectX.Vector3.Dot(vertices[indices[index]].Position, dir);
                //cosLight is < 0, if the dreiangle is facing towords the light-source

                if (cosLight < 0)
                {                             
                    float uBase = vertices[indices[index+1]].Tu - vertices[indices[index]].Tu;
                    float vBase = vertices[indices[index+2]].Tu - vertices[indices[index]].Tu;
                    float uHeight = vertices[indices[index+1]].Tv - vertices[indices[index]].Tv;
                    float vHeight = vertices[indices[index+2]].Tv - vertices[indices[index]].Tv;
                
                    float u = vertices[indices[index]].Tu + infos[i].U;
                    float v = infos[i].V;           
                    float uu = vertices[indices[index]].Tv + infos[i].U;
                    float vv = infos[i].V;     

                    Surface surf = smallTex.GetSurfaceLevel(0);
                    int width = surf.Description.Width;
                    int height = surf.Description.Height;
                    // The top level of smallTex is locked once per painted face and read by
                    // getPixelAt for every mip level below.
                    byte[] werte = (byte[])surf.LockRectangle(typeof(byte), LockFlags.None, width * height * 4);

                    int numLevels = meshTexture.LevelCount;
                    for (int mipLevel = 0; mipLevel < numLevels; ++mipLevel)
                    {
                        Surface surface = meshTexture.GetSurfaceLevel(mipLevel);
                        SurfaceDescription texDesc = surface.Description;
                        int numPixels = texDesc.Width * surface.Description.Height;

                        byte[] values = (byte[])surface.LockRectangle(typeof(byte), LockFlags.None, numPixels * 4);

                        int refSize = 64;
                        //für jedes Pixel im bild
                        int texWidth = texDesc.Width;
                        int texHeight = texDesc.Height;
                        int randX = texWidth / 2;
                        int randY = texHeight / 2;
                        Random rand = new Random();

                        // A random centre kept at least 32 texels in from the left edge and from
                        // the right bound; randY is drawn from the same range.
                        randX = rand.Next(refSize / 2, texWidth - refSize / 2);
                        randY = rand.Next(refSize / 2, texWidth - refSize / 2);

                        // The scaler shrinks both the start offset and the source sampling: for a
                        // 256-wide level it is 0.25, so a centre at 100 gives startX 92, and the
                        // 64 by 64 block written there is stretched from a 16 by 16 corner of
                        // smallTex.
                        float scaler = (float)refSize / texWidth;
                        if (scaler > 1)
                            scaler = 1;
                        int startX = (int)((randX - ((refSize / 2) * scaler)));
                        int startY = (int)((randY - ((refSize / 2) * scaler)));
                        for (int x = 0; x < refSize; x++)
                            for (int y = 0; y < refSize; y++)
                            {
                                // Only byte 0 of each texel is written, which in A8R8G8B8 memory
                                // order is blue.
                                values[((y + startY) * texWidth + x + startX) * 4 + 0] = getPixelAt(x,y,refSize,refSize,scaler, werte);
                            }
                        surface.UnlockRectangle();
                    }
                    surf.UnlockRectangle();
                }
            }
            mesh.UnlockIndexBuffer();
            mesh.UnlockVertexBuffer();
            this.Invalidate();
        }

        /// <summary>
        /// Scales the coordinates down, truncates them and returns the first byte of that texel in
        /// werte, treating width as the row length in texels. With a scaling of 0.25, x values 0 to
        /// 3 all read column 0.
        /// </summary>
        private byte getPixelAt(int x, int y, int width, int height, float scaling, byte[] werte)
        {
            int neueX = (int)(x * scaling);
            int neueY = (int)(y * scaling);
            int number = neueY * width + neueX;
            return werte[number*4];
        }

        /// <summary>
        /// Spawns a particle at the near-plane point under the form's centre, moving along the ray
        /// through the crosshair.
        /// </summary>
        private void generateParticle()
        {
            int xClickPos = this.Width / 2;
            int yClickPos = this.Height / 2;
            Microsoft.DirectX.Vector3 point = Microsoft.DirectX.Vector3.Unproject(new Microsoft.DirectX.Vector3(xClickPos, yClickPos, 0), device.Viewport, viewport.getProjectionMatrix(), viewport.getViewMatrix(), worldMatrix);
            Microsoft.DirectX.Vector3 point2 = Microsoft.DirectX.Vector3.Unproject(new Microsoft.DirectX.Vector3(xClickPos, yClickPos, 1f), device.Viewport, viewport.getProjectionMatrix(), viewport.getViewMatrix(), worldMatrix);
            Microsoft.DirectX.Vector3 dir = Microsoft.DirectX.Vector3.Normalize(point2 - point);

            Particle p = new Particle(point, dir);
            particles.Add(p);
        }
        #region
        /// <summary>
        /// The number keys 0 to 4 start the matching music slot, and 'f' fires a particle and plays
        /// the fire sound. Matching is case-sensitive, so 'F' does nothing.
        /// </summary>
        private void Form1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar.Equals('e'))
                angle++;
            if (e.KeyChar.Equals('0'))
                SoundEngine.StartMusic(0);
            if (e.KeyChar.Equals('1'))
                SoundEngine.StartMusic(1);
            if (e.KeyChar.Equals('2'))
                SoundEngine.StartMusic(2);
            if (e.KeyChar.Equals('3'))
                SoundEngine.StartMusic(3);
            if (e.KeyChar.Equals('4'))
                SoundEngine.StartMusic(4);

            if (e.KeyChar.Equals('f'))
            {
                generateParticle();
                SoundEngine.PlayNoise(FireNoiseID, false);
            }   
        }

        /// <summary>
        /// A mouse press forwards to Form1_MouseClick.
        /// </summary>
        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            Form1_MouseClick(sender, e);
        }

        /// <summary>
        /// Moving the mouse with the left button held repeats that forward on every move event.
        /// </summary>
        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                Form1_MouseClick(sender, e);
        }
        #endregion
    }
}
