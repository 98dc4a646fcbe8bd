/*
 * Builds a second map with the same wind, wave and boundary setup as Level0 but a different island
 * layout. Each of its six islands has its own display model and collision model. All are placed at
 * the origin with no rotation and differ only in models and the final scale value, which is 1 for
 * A, 0.5 for B and 0.1 for the rest. It also sets a collision damage value, which Level0 does not
 * assign.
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
    public class Level1 : Level
    {
        public Level1(ContentManager Content, float wind_angle, float wind_strength)
        {

            // Assigning a new list to the static Level.Islands drops whatever the previously built
            // level put there.
            Level.Islands = new SortedList<string, GameCollisionObject>();

            WindStrengthMaximum = wind_strength;
            WindAngle = TargetWindAngle = wind_angle;

            // As in Level0, the indicator's first rotation component is the wind angle offset by
            // Pi.
            WindIndicator = new GameCollisionObject(Content.Load<Model>("Models\\WindArrow"), new Vector3(0, 3.5f, 0), new Vector3(MathHelper.Pi + wind_angle, 0, 0),
                 1f);

            Wave_height = 0.025f;
            Wave_frequency = 0.007f;
            Wave_length = 0.1f;


            Boundary = new BoundingBox(new Vector3(-5, -1f, -5.5f), new Vector3(3, 1f, 5.5f));
            
            Model Island_model = Content.Load<Model>("Models\\IslandLevel1_A");
            Model Island_collision_model = Content.Load<Model>("Models\\IslandA_collision");
            // Unlike Level0, no offset or rotation is passed here, so the islands are told apart
            // only by their models and scale.
            GameCollisionObject Island = new GameCollisionObject(Island_model, Island_collision_model, Vector3.Zero , Vector3.Zero, 1);
            

            Level.Islands.Add("A", Island);


            Island_model = Content.Load<Model>("Models\\IslandLevel1_B");
            Island_collision_model = Content.Load<Model>("Models\\IslandB_collision");
            Island = new GameCollisionObject(Island_model, Island_collision_model, Vector3.Zero, Vector3.Zero, 0.5f);
            Level.Islands.Add("B", Island);

            Island_model = Content.Load<Model>("Models\\IslandLevel1_C");
            Island_collision_model = Content.Load<Model>("Models\\IslandC_collision");
            Island = new GameCollisionObject(Island_model, Island_collision_model, Vector3.Zero, Vector3.Zero, 0.1f);
            Level.Islands.Add("C", Island);

            Island_model = Content.Load<Model>("Models\\IslandLevel1_D");
            Island_collision_model = Content.Load<Model>("Models\\IslandD_collision");
            Island = new GameCollisionObject(Island_model, Island_collision_model, Vector3.Zero, Vector3.Zero, 0.1f);
            Level.Islands.Add("D", Island);

            Island_model = Content.Load<Model>("Models\\IslandLevel1_E");
            Island_collision_model = Content.Load<Model>("Models\\IslandE_collision");
            Island = new GameCollisionObject(Island_model, Island_collision_model, Vector3.Zero, Vector3.Zero, 0.1f);
            Level.Islands.Add("E", Island);

            Island_model = Content.Load<Model>("Models\\IslandLevel1_F");
            Island_collision_model = Content.Load<Model>("Models\\IslandF_collision");
            Island = new GameCollisionObject(Island_model, Island_collision_model, Vector3.Zero , Vector3.Zero, 0.1f);
            Level.Islands.Add("F", Island);


            Collision_damage = 5f;

            ShipSpawnPoints = new List<Vector2>();

            
            // Ship spawn points lie further out in the second component than Level0's, at ±3.5
            // instead of ±2.5.
            ShipSpawnPoints.Add(new Vector2(-2.5f, 3.5f));
            ShipSpawnPoints.Add(new Vector2(-2.5f, -3.5f));

            ShipSpawnPoints.Add(new Vector2(2.5f, 3.5f));
            ShipSpawnPoints.Add(new Vector2(2.5f, -3.5f));
          

            TreasureSpawnPoints = new List<Vector2>();
            TreasureSpawnPoints.Add(new Vector2(2, 0));
            TreasureSpawnPoints.Add(new Vector2(0, 2));

            // This treasure point is (-2, 1), not (-2, 0), the mirror of (2, 0) that Level0 uses.
            TreasureSpawnPoints.Add(new Vector2(-2, 1));
            TreasureSpawnPoints.Add(new Vector2(0, -2));
            
        }
    }
}
