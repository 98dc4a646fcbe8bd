/*
 * Draws a textured card that faces the camera. Each constructor builds a six-vertex buffer and
 * loads the BillboardBasic effect; Draw then sets the world, view-projection, view direction,
 * image and size on that effect and issues the triangles. All six vertices share one position and
 * differ only in texture coordinates, so the card's extent comes from the effect's Width and
 * Height parameters rather than from the vertex data.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

//http://xbox.create.msdn.com/en-US/education/catalog/sample/billboards

namespace ZennoNor
{
    public class Billboard
    {
        // Buffer containing the vertices for the billboard image.
        public VertexBuffer VertexBuffer;
        public VertexDeclaration VertexDeclaration;
        // Effect containing the billboard rendering shaders and related state.
        public Effect BillboardEffect;

        // Texture containing the image to draw on the billboard.
        public Texture2D BillboardTexture;
        /// <summary>
        /// Kept from the constructor; Draw binds the buffer and issues every draw call on this
        /// device.
        /// </summary>
        public GraphicsDevice device;

        /// <summary>
        /// The two triangles (0,0)-(1,0)-(1,1) and (0,0)-(1,1)-(0,1) cover the whole unit texture
        /// square, while every vertex sits at Pos.
        /// </summary>
        public VertexBuffer CreateBillboardVertices(GraphicsDevice device, Vector3 Pos)
        {
            VertexPositionTexture[] faces = new VertexPositionTexture[6];

            int i = 0;
            faces[i++] = new VertexPositionTexture(Pos, new Vector2(0, 0));
            faces[i++] = new VertexPositionTexture(Pos, new Vector2(1, 0));
            faces[i++] = new VertexPositionTexture(Pos, new Vector2(1, 1));
            faces[i++] = new VertexPositionTexture(Pos, new Vector2(0, 0));
            faces[i++] = new VertexPositionTexture(Pos, new Vector2(1, 1));
            faces[i++] = new VertexPositionTexture(Pos, new Vector2(0, 1));

            // WriteOnly fits a buffer that is filled once here and afterwards only drawn from.
            VertexBuffer vertexBuffer = new VertexBuffer(device, typeof(VertexPositionTexture), faces.Length, BufferUsage.WriteOnly);
            vertexBuffer.SetData(faces);

            return vertexBuffer;
        }

        public Billboard(GraphicsDevice Device, ContentManager Content, string TextureName)
        {
            //Create a VertexBuffer
            VertexBuffer = CreateBillboardVertices(Device, Vector3.Zero);
            VertexDeclaration = VertexPositionTexture.VertexDeclaration;
            BillboardEffect = Content.Load<Effect>("BillboardBasic");
            device = Device;
            //Load a texture for the Billboard
            BillboardTexture = Content.Load<Texture2D>(TextureName);

        }

        /// <summary>
        /// Takes a texture already in memory instead of loading one by name; the effect is still
        /// loaded through the content manager.
        /// </summary>
        public Billboard(GraphicsDevice Device, ContentManager Content, Texture2D disp)
        {
            //Create a buffer
            VertexBuffer = CreateBillboardVertices(Device, Vector3.Zero);
            VertexDeclaration = VertexPositionTexture.VertexDeclaration;
            BillboardEffect = Content.Load<Effect>("BillboardBasic");
            device = Device;
            //Load a texture for the billboard
            BillboardTexture = disp;
        }

        /// <summary>
        /// The buffer's vertices sit at the origin, so Position places the card through the world
        /// translation; scale multiplies a 1.0 wide by 0.7 high card, e.g. scale 2 gives 2 by 1.4.
        /// </summary>
        public void Draw(Vector3 Position, float scale, Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraDirection, float aspectRatio)
        {
            //World Matrix
            var WorldMatrix = Matrix.CreateTranslation(Position) * Matrix.Identity;

            //View
            var View = Matrix.CreateLookAt(cameraPosition, cameraTarget, Vector3.Up);
            // The field of view comes from FieldOfView, unlike the fixed 45° used for water and
            // sky, so cards follow the zoom.
            var Projection = Matrix.CreatePerspectiveFieldOfView(ZennoNor.FieldOfView, aspectRatio, 1, 10000);


            //Effect Parameters
            BillboardEffect.CurrentTechnique = BillboardEffect.Techniques["BillboardBasic"];
            BillboardEffect.Parameters["World"].SetValue(WorldMatrix);
            BillboardEffect.Parameters["ViewProjection"].SetValue(View * Projection);
            // The negated camera direction points from the scene back toward the viewer.
            BillboardEffect.Parameters["ViewDirection"].SetValue(-cameraDirection);
            BillboardEffect.Parameters["Image"].SetValue(BillboardTexture);
            BillboardEffect.Parameters["Height"].SetValue(0.7f * scale); //Given value..
            BillboardEffect.Parameters["Width"].SetValue(1.0f * scale);

            foreach (EffectPass pass in BillboardEffect.CurrentTechnique.Passes)
            {

                pass.Apply();
                device.SetVertexBuffer(VertexBuffer);
                // Six vertices divided by three gives two triangles.
                int Faces = VertexBuffer.VertexCount / 3;
                device.DrawPrimitives(PrimitiveType.TriangleList, 0, Faces);

            }

            // Draws that follow start from opaque blending, default depth testing and
            // counter-clockwise culling, whatever the passes changed.
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullCounterClockwise;

        }


    }
}
