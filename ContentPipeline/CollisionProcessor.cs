using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace ZennoNor.ContentPipeline
{
    /// <summary>
    /// Builds a model as the standard model processor does and stores its collision information in
    /// Model.Tag: a Dictionary&lt;string, object&gt; with "BoundingSphere", the sphere round the whole
    /// model, and "CollisionSpheres", a List&lt;BoundingSphere&gt; with one sphere round each mesh, all
    /// in model space. Collision, GameCollisionObject, LandGrid, Level and Ship read them.
    /// </summary>
    [ContentProcessor(DisplayName = "CollisionProcessor")]
    public class CollisionProcessor : ModelProcessor
    {
        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            List<BoundingSphere> spheres = new List<BoundingSphere>();
            List<Vector3> allPoints = new List<Vector3>();
            CollectSpheres(input, spheres, allPoints);

            ModelContent model = base.Process(input, context);

            Dictionary<string, object> tag = new Dictionary<string, object>();
            tag.Add("BoundingSphere", allPoints.Count > 0 ? Enclose(allPoints) : new BoundingSphere());
            tag.Add("CollisionSpheres", spheres);
            model.Tag = tag;
            return model;
        }

        /// <summary>The sphere round the points' bounding box centre that reaches the farthest point.</summary>
        static BoundingSphere Enclose(List<Vector3> points)
        {
            BoundingBox box = BoundingBox.CreateFromPoints(points);
            Vector3 centre = (box.Min + box.Max) / 2;
            float radius = 0;
            foreach (Vector3 point in points)
                radius = System.Math.Max(radius, Vector3.Distance(centre, point));
            return new BoundingSphere(centre, radius);
        }

        static void CollectSpheres(NodeContent node, List<BoundingSphere> spheres, List<Vector3> allPoints)
        {
            MeshContent mesh = node as MeshContent;
            if (mesh != null && mesh.Positions.Count > 0)
            {
                Matrix absolute = mesh.AbsoluteTransform;
                List<Vector3> points = new List<Vector3>();
                foreach (Vector3 position in mesh.Positions)
                    points.Add(Vector3.Transform(position, absolute));
                spheres.Add(Enclose(points));
                allPoints.AddRange(points);
            }
            foreach (NodeContent child in node.Children)
                CollectSpheres(child, spheres, allPoints);
        }
    }
}
