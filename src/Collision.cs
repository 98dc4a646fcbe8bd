using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ZennoNor
{
    /// <summary>
    /// Sphere-tree collision test between two game objects. Results are left in the public fields
    /// after each call, so one instance can be reused per pair.
    /// </summary>
    public class Collision
    {
        public float offset     = -0.05f;
        public bool overlap     = false;
        public bool collision   = false;

        public Vector3 CenterA  = Vector3.Zero;//Save these four vectors, so they does
        public Vector3 CenterB  = Vector3.Zero;//not need to be recreated in next cycle.
        public Vector3 distance_vector      = Vector3.Zero;
        public Vector3 center_distance_vector      = Vector3.Zero;
        public float Deformation;

        /// <summary>
        /// Every field is reset first because the outcome is read from the fields, and stale values
        /// from the previous pair would leak otherwise.
        /// </summary>
        public void DoCollision(GameCollisionObject ObjectA, GameCollisionObject ObjectB)
        {
            offset = -0.05f;
            overlap = false;
            collision = false;
            CenterA = Vector3.Zero;
            CenterB = Vector3.Zero;
            distance_vector = Vector3.Zero;
            center_distance_vector = Vector3.Zero;
            Deformation = 0;
            
            //Check if model passed to Collision() was built using the custom content processor, if so ModelA.Tag onwards is a dictionary
            //containing the collision information needed.
            Dictionary<string, object> CollisionInformationA = (Dictionary<string, object>)ObjectA.Collisionmodel.Tag;
            Dictionary<string, object> CollisionInformationB = (Dictionary<string, object>)ObjectB.Collisionmodel.Tag;

            //If model passed to ModelCollision() did not have its Tag property set, or was not built using ship collision processor, throw exception.
            if (CollisionInformationA == null)
                throw new InvalidOperationException("ModelA.Tag is not set correctly. Make sure the model was built using the custom CollisionProcessor.");
            if (CollisionInformationB == null)
                throw new InvalidOperationException("ModelB.Tag is not set correctly. Make sure the model was built using the custom CollisionProcessor.");

            //Save boundingsphere, for ModelA & ModelB
            BoundingSphere BoundingSphereA = (BoundingSphere)CollisionInformationA["BoundingSphere"];
            BoundingSphere BoundingSphereB = (BoundingSphere)CollisionInformationB["BoundingSphere"];

            // The bounding sphere center is offset by position only, not rotated, so the coarse
            // test assumes the bounding center is near the model origin.
            CenterA.X = BoundingSphereA.Center.X + ObjectA.position.X;
            CenterA.Y = BoundingSphereA.Center.Y + ObjectA.position.Y;
            CenterA.Z = BoundingSphereA.Center.Z + ObjectA.position.Z;

            CenterB.X = BoundingSphereB.Center.X + ObjectB.position.X;
            CenterB.Y = BoundingSphereB.Center.Y + ObjectB.position.Y;
            CenterB.Z = BoundingSphereB.Center.Z + ObjectB.position.Z;

            distance_vector.X = CenterA.X - CenterB.X;
            distance_vector.Y = CenterA.Y - CenterB.Y;
            distance_vector.Z = CenterA.Z - CenterB.Z;
            float centerDistance = distance_vector.Length();

            // The coarse test pads the summed radii by 0.2, so the detailed sphere test also runs
            // for objects slightly apart.
            overlap = centerDistance < BoundingSphereA.Radius + BoundingSphereB.Radius + .2f;

            //Special case 1: Collision (no spheres)
            collision = false;
            // If there is no overlap, these stay as raw positions and the coarse distance vector
            // for callers.
            CenterA = ObjectA.position;
            CenterB = ObjectB.position;
            center_distance_vector = distance_vector;

            if (overlap)
            {
                Matrix MatrixA_LocalToAbsolut = Matrix.CreateFromYawPitchRoll(ObjectA.yawPitchRoll.X, ObjectA.yawPitchRoll.Y, ObjectA.yawPitchRoll.Z);
                Matrix MatrixB_LocalToAbsolut = Matrix.CreateFromYawPitchRoll(ObjectB.yawPitchRoll.X, ObjectB.yawPitchRoll.Y, ObjectB.yawPitchRoll.Z);
                //Save collision spheres. Check collision sphere against collision sphere against each other
                List<BoundingSphere> CollisionSpheresA = (List<BoundingSphere>)CollisionInformationA["CollisionSpheres"];
                List<BoundingSphere> CollisionSpheresB = (List<BoundingSphere>)CollisionInformationB["CollisionSpheres"];

                // Both loops stop at the first touching pair, so Deformation and the center fields
                // describe that pair. With no hit, they describe the last pair tested.
                for (int indexA = 0; !collision && indexA < CollisionSpheresA.Count; indexA++)
                {
                    Vector3 SpherePositionA = CollisionSpheresA[indexA].Center;

                    SpherePositionA = Vector3.Transform(SpherePositionA, MatrixA_LocalToAbsolut);
                    CenterA.X = ObjectA.position.X + SpherePositionA.X;
                    CenterA.Y = ObjectA.position.Y + SpherePositionA.Y;
                    CenterA.Z = ObjectA.position.Z + SpherePositionA.Z;

                    for (int indexB = 0; !collision && indexB < CollisionSpheresB.Count; indexB++)
                    {
                        //Calculate SecondSphere.Position in relation to absolut language
                        Vector3 SpherePositionB = Vector3.Transform(CollisionSpheresB[indexB].Center, MatrixB_LocalToAbsolut);
                        CenterB.X = ObjectB.position.X + SpherePositionB.X;
                        CenterB.Y = ObjectB.position.Y + SpherePositionB.Y;
                        CenterB.Z = ObjectB.position.Z + SpherePositionB.Z;

                        center_distance_vector.X = CenterA.X - CenterB.X;
                        center_distance_vector.Y = CenterA.Y - CenterB.Y;
                        center_distance_vector.Z = CenterA.Z - CenterB.Z;

                        float space_between_spheres_abs = center_distance_vector.Length();

                        // The offset of -0.05 shrinks the allowance: radii 1 and 0.5 only collide
                        // below 1.45 apart.
                        float combined_radius = CollisionSpheresA[indexA].Radius + CollisionSpheresB[indexB].Radius;
                        //Check if sphered is overlapping by comparing sum of shperes radius against diffrens of their line of sight.
                        collision = (space_between_spheres_abs < combined_radius + offset);
                        // Negative when the spheres interpenetrate, giving the penetration depth
                        // by the offset-adjusted radius.
                        Deformation = space_between_spheres_abs - (combined_radius + offset);
                    }
                }
            }
        }
    }
}
