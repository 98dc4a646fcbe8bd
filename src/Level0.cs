/*
 * Builds one playable map: it sets the wind, the wave values and a play boundary, places five
 * islands in the static Level.Islands list, and fills the ship and treasure spawn point lists.
 * Island models are loaded once, and the islands built from them share the same Model objects.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ZennoNor
{
    /// <summary>
    /// A uniquely featured Level
    /// </summary>
    public class Level0 : Level
    {
        public Level0(ContentManager Content, float wind_angle, float wind_strength)
        {

            // Level.Islands is static, so building a level replaces the islands of the level built
            // before it rather than adding to them.
            Level.Islands = new SortedList<string, GameCollisionObject>();

            WindStrengthMaximum = wind_strength;
            WindAngle = TargetWindAngle = wind_angle;

            WindIndicator = new GameCollisionObject(Content.Load<Model>("Models\\WindArrow"), new Vector3(0, 3.5f, 0), new Vector3(MathHelper.Pi + wind_angle, 0, 0),
                 1f);

            Wave_height = 0.025f;
            Wave_frequency = 0.007f;
            Wave_length = 0.1f;


            // The box spans x from -5 to 3, y from -1 to 1 and z from -5.5 to 5.5, so it is not
            // centred on the origin in x.
            Boundary = new BoundingBox(new Vector3(-5, -1f, -5.5f), new Vector3(3, 1f, 5.5f));

            Model Island_model = Content.Load<Model>("Models\\Island1");
            Model Island_collision_model = Content.Load<Model>("Models\\Island0_small_collision");

            GameCollisionObject Island = new GameCollisionObject(Island_model, Island_collision_model, new Vector3(-2.1f, 0, 4.5f), Vector3.Zero, 0.1f);
            // SortedList.Add throws ArgumentException for a key already present, so every island
            // needs its own key.
            Level.Islands.Add("A", Island);

            Island = new GameCollisionObject(Island_model, Island_collision_model, new Vector3(-1.6f, 0, 4.8f), Vector3.Zero, 0.1f);
            Level.Islands.Add("A1", Island);


            Island = new GameCollisionObject(Island_model, Island_collision_model, new Vector3(1.5f, 0, 2.5f), new Vector3(1.5f, 0, 0), 0.1f);
            Level.Islands.Add("B", Island);

            Island = new GameCollisionObject(Island_model, Island_collision_model, new Vector3(-0.5f, 0, -3f), new Vector3(-1.5f, 0, 0), 0.1f);
            Level.Islands.Add("C", Island);

            Model Island_model2 = Content.Load<Model>("Models\\Island4");
            Model Island_model2_collision_model = Content.Load<Model>("Models\\Island4_collision");
            Island = new GameCollisionObject(Island_model2, Island_model2_collision_model, new Vector3(0.5f, 0.01f, -2.5f), new Vector3(-1.1f, 0, 0), 0.1f);
            

            Level.Islands.Add("D", Island);

            // Ship spawn points sit at the four corners (±2.5, ±2.5), and the treasure points
            // below lie 2 units out along each axis.
            ShipSpawnPoints = new List<Vector2>();

            ShipSpawnPoints.Add(new Vector2(-2.5f, 2.5f));
            ShipSpawnPoints.Add(new Vector2(-2.5f, -2.5f));

            ShipSpawnPoints.Add(new Vector2(2.5f, 2.5f));
            ShipSpawnPoints.Add(new Vector2(2.5f, -2.5f));

            TreasureSpawnPoints = new List<Vector2>();
            TreasureSpawnPoints.Add(new Vector2(2, 0));
            TreasureSpawnPoints.Add(new Vector2(0, 2));

            TreasureSpawnPoints.Add(new Vector2(-2, 0));
            TreasureSpawnPoints.Add(new Vector2(0, -2));



        }
    }
}
