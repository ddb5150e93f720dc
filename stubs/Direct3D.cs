// Stand-in for Managed DirectX 9: the Direct3D device, effect, sprite and vertex buffer. Nothing is
// rendered; the drawing calls and render states only take what they are given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware }
    public enum CreateFlags { HardwareVertexProcessing }
    public enum DepthFormat { D16 }
    public enum PresentInterval { Default }
    public enum SwapEffect { Discard }
    public enum Cull { None }
    public enum Blend { One, SourceAlpha, InvSourceAlpha }
    public enum PrimitiveType { PointList }
    public enum SpriteFlags { AlphaBlend }
    public enum ShaderFlags { None }
    public enum MeshFlags { Dynamic }
    public enum Format { A8R8G8B8 }
    public enum Pool { Default }
    public enum Filter { Linear }
    [Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
    [Flags] public enum LockFlags { None = 0, ReadOnly = 1, Discard = 2 }
    [Flags] public enum Usage { Dynamic = 1, Points = 2, WriteOnly = 4 }
    [Flags] public enum VertexFormats { Position = 2, Normal = 0x10, Diffuse = 0x40, Texture1 = 0x100 }

    public class PresentParameters
    {
        public DepthFormat AutoDepthStencilFormat;
        public bool EnableAutoDepthStencil;
        public PresentInterval PresentationInterval;
        public SwapEffect SwapEffect;
        public bool Windowed;
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public float MinZ, MaxZ;
    }

    public struct Material
    {
        public Color Diffuse, Ambient;
    }

    public class RenderStateManager
    {
        public Cull CullMode;
        public Color Ambient;
        public bool Lighting, AlphaBlendEnable, ZBufferWriteEnable, PointSpriteEnable, PointScaleEnable;
        public Blend SourceBlend, DestinationBlend;
        public float PointSize, PointScaleA, PointScaleB, PointScaleC, PointSizeMin;
    }

    public class Device
    {
        Control renderWindow;

        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters presentationParameters)
        {
            this.renderWindow = renderWindow;
            RenderState = new RenderStateManager();
        }

        public RenderStateManager RenderState { get; private set; }
        public Material Material { get; set; }
        public VertexFormats VertexFormat { get; set; }

        /// <summary>
        /// The window's client area.
        /// </summary>
        public Viewport Viewport
        {
            get
            {
                Size size = renderWindow.ClientSize;
                return new Viewport { Width = size.Width, Height = size.Height, MinZ = 0, MaxZ = 1 };
            }
        }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }
        public void BeginScene() { }
        public void EndScene() { }
        public void SetTexture(int stage, Texture texture) { }
        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes) { }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }

        /// <summary>
        /// Waits for the display's next refresh, as PresentInterval.Default does; 60 a second here.
        /// </summary>
        public void Present()
        {
            System.Threading.Thread.Sleep(1000 / 60);
        }
    }

    public struct Macro { }
    public class Include { }
    public class EffectPool { }

    public class Effect
    {
        // Names declared outside any braces: parameters, and the techniques apart.
        HashSet<string> parameters = new HashSet<string>();
        HashSet<string> techniques = new HashSet<string>();
        string technique;

        public static Effect FromFile(Device device, string sourceDataFile, Macro[] preprocessorDefines, Include includeFile, ShaderFlags flags, EffectPool pool)
        {
            Effect effect = new Effect();
            int depth = 0;
            foreach (string line in File.ReadAllLines(FileNames.resolve(sourceDataFile)))
            {
                Match m = Regex.Match(line, @"^\s*(\w+)\s+(\w+)\s*(?:[:;=<{]|$)");
                if (depth == 0 && m.Success)
                    (m.Groups[1].Value == "technique" ? effect.techniques : effect.parameters).Add(m.Groups[2].Value);
                depth += line.Split('{').Length - line.Split('}').Length;
            }
            return effect;
        }

        public string Technique
        {
            get { return technique; }
            set { technique = declared(techniques, value); }
        }

        public void SetValue(string parameter, object value)
        {
            declared(parameters, parameter);
        }

        static string declared(HashSet<string> names, string name)
        {
            if (!names.Contains(name))
                throw new ArgumentException("The effect declares no " + name);
            return name;
        }

        public int Begin(int flags) { return 1; }
        public void BeginPass(int pass) { }
        public void EndPass() { }
        public void End() { }
    }

    public class Sprite
    {
        public Sprite(Device device) { }
        public void Begin(SpriteFlags flags) { }
        public void Draw2D(Texture srcTexture, Rectangle srcRectangle, SizeF destinationSize, PointF position, Color color) { }
        public void End() { }
    }

    public class VertexBuffer
    {
        public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool) { }

        public Array Lock(int offsetToLock, Type typeVertex, LockFlags flags, params int[] ranks)
        {
            return Array.CreateInstance(typeVertex, ranks);
        }

        public void Unlock() { }
    }

    public class CustomVertex
    {
        public struct PositionColored
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
            public float X, Y, Z;
            public int Color;

            public PositionColored(Vector3 position, int color)
            {
                X = position.X;
                Y = position.Y;
                Z = position.Z;
                Color = color;
            }
        }

        public struct PositionTextured
        {
            public float X, Y, Z, Tu, Tv;

            public Vector3 Position
            {
                get { return new Vector3(X, Y, Z); }
            }
        }

        public struct PositionNormalTextured
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1;
            public float X, Y, Z, Nx, Ny, Nz, Tu, Tv;

            public Vector3 Position
            {
                get { return new Vector3(X, Y, Z); }
            }
        }
    }

    public class Geometry
    {
        public static float DegreeToRadian(float degree)
        {
            return degree * (float)Math.PI / 180;
        }
    }

    static class FileNames
    {
        /// <summary>
        /// Opens a Windows path as Windows would: backslashes separate, and the file name matches
        /// regardless of case.
        /// </summary>
        internal static string resolve(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(path))
                return path;
            string folder = Path.GetDirectoryName(path);
            foreach (string file in Directory.GetFiles(folder == "" ? "." : folder))
            {
                if (string.Equals(Path.GetFileName(file), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase))
                    return file;
            }
            return path;
        }
    }
}
