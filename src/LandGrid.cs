/*
 * Precomputes, for each cell of a square grid laid over the sea, which island lies nearest to the
 * cell's centre, so later lookups by world position are a single array read. LoadContent must run
 * first because it allocates the static array. A constructor then fills the first resolution by
 * resolution cells, and GetClosestIsland turns an X and Z position back into a cell index. The
 * array, resolution and cell size are static, so the most recently built grid is what every
 * instance reads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ZennoNor
{
    public class LandGrid
    {
        //Collider-Attributes
        static GameCollisionObject[,] GridIsland;
        static int Maxresolution;
        static int resolution;
        static float delta;

        public static void LoadContent(int MaxResolution)
        {
            Maxresolution = MaxResolution;
            // The Resolution later given to the constructor must not exceed MaxResolution, or
            // filling the array throws.
            GridIsland = new GameCollisionObject[Maxresolution, Maxresolution];
            for (int i = 0; i < Maxresolution; i++)
            {
                for (int j = 0; j < Maxresolution; j++)
                {
                    GridIsland[i, j] = null;
                }
            }
        }

        public LandGrid(int Resolution, int Size, SortedList<string, GameCollisionObject> Islands)
        {
            resolution = Resolution;

            // Cells span -Size to +Size; for Size 100 and resolution 50, delta is 4 and cell 0 is
            // centred at 0.5*4 - 25*4 = -98.
            delta = (2 * Size) / (float)resolution;
            for (int i = 0; i < resolution; i++)
            {
                for (int j = 0; j < resolution; j++)
                {
                    float tPosx = (i + 0.5f) * delta - resolution / 2 * delta;
                    float tPosz = (j + 0.5f) * delta - resolution / 2 * delta;
                    GameCollisionObject closestIsland = null;
                    double distance = Double.PositiveInfinity;

                    for (int idx = 0; idx < Islands.Count; idx++)
                    {
                        GameCollisionObject island = Islands.Values[idx];
                        // The collision model must carry a dictionary Tag with a BoundingSphere
                        // entry, whose centre is offset by the island position.
                        Dictionary<String, Object> modelInformation = (Dictionary<String, Object>)island.Collisionmodel.Tag;
                        if (modelInformation == null)
                        {
                            throw new InvalidOperationException("Island.Tag is not set correctly. Make sure the model was built using the custom CollisionProcessor.");
                        }
                        BoundingSphere islandSphere = (BoundingSphere)modelInformation["BoundingSphere"];
                        Vector3 islandCenter = Vector3.Add(island.position, islandSphere.Center);

                        double temp_distance;
                        Vector3 tVec = Vector3.Zero;
                        tVec.X = islandCenter.X - tPosx;
                        // The sample point sits at height zero, so the island centre's height adds
                        // to the distance.
                        tVec.Y = islandCenter.Y;
                        tVec.Z = islandCenter.Z - tPosz;
                        temp_distance = tVec.Length();

                        // Strict comparison keeps the first island on ties; with no islands the
                        // cell stays null.
                        if (temp_distance < distance)
                        {
                            closestIsland = island;
                            distance = temp_distance;
                        }
                    }
                    GridIsland[i, j] = closestIsland;
                }
            }
        }

        //Collider
        public GameCollisionObject GetClosestIsland(Vector3 Pos)
        {
            {
                // The cell that holds the position; positions outside the grid return null.
                int x = (int)(Math.Floor((Pos.X + resolution / 2 * delta) / delta));
                int y = (int)(Math.Floor((Pos.Z + resolution / 2 * delta) / delta));

                if (x >= 0 && x < resolution && y >= 0 && y < resolution)
                {
                    return GridIsland[x, y];
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
