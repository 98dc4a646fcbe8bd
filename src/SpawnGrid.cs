/*
 * Precomputes, for each cell of a square grid, the nearest of a list of 2D points, so
 * GetClosestPoint answers a world position with one array read. LoadContent allocates the static
 * array and must run before a grid is built, and the constructor's resolution must fit within
 * MaxResolution. Because the array and grid size are static, the most recently built grid is what
 * every instance looks up.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZennoNor
{
    public class SpawnGrid
    {

        //Collider-Attributes
        static Vector2?[,] GridPoints;
        static int Maxresolution;
        static int resolution;
        static float delta;

        public static void LoadContent(int MaxResolution)
        {
            Maxresolution = MaxResolution;
            GridPoints = new Vector2?[Maxresolution, Maxresolution];
            for (int i = 0; i < Maxresolution; i++)
            {
                for (int j = 0; j < Maxresolution; j++)
                {
                    GridPoints[i, j] = null;
                }
            }
        }

        public SpawnGrid(int Resolution, int Size, List<Vector2> Points)
        {
            resolution = Resolution;

            // For Size 10 and resolution 4, delta is 5 and cell centres fall at -7.5, -2.5, 2.5
            // and 7.5.
            delta = (2 * Size) / (float)resolution;
            for (int i = 0; i < resolution; i++)
            {
                for (int j = 0; j < resolution; j++)
                {
                    float tPosx = (i + 0.5f) * delta - resolution / 2 * delta;
                    float tPosy = (j + 0.5f) * delta - resolution / 2 * delta;
                    Vector2? closestPoint = null;
                    double distance = Double.PositiveInfinity;

                    for (int idx = 0; idx < Points.Count; idx++)
                    {
                        double temp_distance;
                        Vector2 point = Points[idx];
                        Vector2 offset = Vector2.Zero;
                        offset.X = point.X - tPosx;
                        offset.Y = point.Y - tPosy;

                        temp_distance = offset.Length();

                        // Ties keep the earlier point; an empty list leaves the cell null.
                        if (temp_distance < distance)
                        {
                            closestPoint = point;
                            distance = temp_distance;
                        }
                    }
                    GridPoints[i, j] = closestPoint;
                }
            }
        }

        //Collider
        public Vector2? GetClosestPoint(Vector3 Pos)
        {
            {
                // Maps a world X back to the cell that holds it; positions outside the grid give null.
                int x = (int)(Math.Floor((Pos.X + resolution / 2 * delta) / delta));
                // World Z selects the second index, matching the points' Y in the constructor; for
                // the grid above, X = 3 gives floor(13/5) = 2.
                int y = (int)(Math.Floor((Pos.Z + resolution / 2 * delta) / delta));

                if (x >= 0 && x < resolution && y >= 0 && y < resolution)
                {
                    return GridPoints[x, y];
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
