/*
 * Checks the collision dictionaries kept in model Tags, and the Collision, Level and LandGrid code
 * that reads them. Each fact runs one public static scenario in a process of its own.
 * CollisionScenario and SpheresScenario first run the game just long enough to load three models
 * into static fields. LevelScenario instead does all its work inside the game's first drawn frame,
 * where the content and the private LevelGenerator are at hand.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace ZennoNor.Tests
{
    /// <summary>The built collision models (CollisionProcessor's Tag) and Collision on them.</summary>
    [Collection("Game")]
    public class CollisionTests
    {
        /// <summary>
        /// Set by LoadModels and shared by the check methods of both model scenarios.
        /// </summary>
        static Model ship, island, ball;

        [Fact]
        public void ProcessorStoresOneSphereAMeshInsideTheWholeModelsSphere()
        {
            GameDriver.InOwnProcess<CollisionTests>(nameof(SpheresScenario));
        }

        [Fact]
        public void ShipsAndBallsCollideByTheirSpheres()
        {
            GameDriver.InOwnProcess<CollisionTests>(nameof(CollisionScenario));
        }

        [Fact]
        public void LevelsFromContentFindTheirIslandsAndKeepSharksOffThem()
        {
            GameDriver.InOwnProcess<CollisionTests>(nameof(LevelScenario));
        }

        static void LoadModels()
        {
            // Ten frames is only a cap: the step loads the models and returns true on the first
            // drawn frame, which ends the game.
            GameDriver.Run(d =>
            {
                ship = d.TheGame.Content.Load<Model>("Models\\PirateShip_Collision");
                island = d.TheGame.Content.Load<Model>("Models\\IslandA_collision");
                ball = d.TheGame.Content.Load<Model>("Models\\CannonBalls\\cannonball");
                return true;
            }, 10);
        }

        static Dictionary<string, object> Tag(Model m) { return (Dictionary<string, object>)m.Tag; }

        public static void SpheresScenario()
        {
            LoadModels();
            List<BoundingSphere> spheres = (List<BoundingSphere>)Tag(ship)["CollisionSpheres"];
            BoundingSphere whole = (BoundingSphere)Tag(ship)["BoundingSphere"];
            // One sphere per mesh and at least three of them, so that spheres[2] below exists.
            Assert.Equal(ship.Meshes.Count, spheres.Count);
            Assert.True(spheres.Count >= 3, spheres.Count + " spheres");
            foreach (BoundingSphere s in spheres)
                Assert.Equal(ContainmentType.Contains, whole.Contains(s.Center));
            // The two strict comparisons fail only when both centres have the same Z, so the first
            // and third spheres must lie apart along Z.
            Assert.True(spheres[0].Center.Z > spheres[2].Center.Z || spheres[0].Center.Z < spheres[2].Center.Z, "bow and stern apart");

            BoundingSphere islandSphere = (BoundingSphere)Tag(island)["BoundingSphere"];
            Assert.True(islandSphere.Radius > 0.45f && islandSphere.Radius < 0.6f, "island radius " + islandSphere.Radius + " centre " + islandSphere.Center);
        }

        public static void CollisionScenario()
        {
            LoadModels();
            // These checks run in this order on the shared models; the Tag cleared in
            // ModelWithoutCollisionTagIsRefused is put back before PointOnAnIslandFindsThatIsland
            // reuses island.
            ShipsCollideSideBySideButNotOneLengthApart();
            BallHitsAnIslandOnlyWithinItsRadius();
            ModelWithoutCollisionTagIsRefused();
            PointOnAnIslandFindsThatIsland();
        }

        public static void LevelScenario()
        {
            GameDriver d = GameDriver.Run(d =>
            {
                // The fixed level pushes a ball off its middle island and keeps shots in its area.
                Level fixedLevel = new Level(d.TheGame.Content, null, 0.5f, 0.1f);
                Model ball = d.TheGame.Content.Load<Model>("Models\\CannonBalls\\cannonball");
                Assert.NotEqual(Vector2.Zero, fixedLevel.DetectCollision(new GameCollisionObject(ball, ball, new Vector3(0.15f, 0.05f, 0), Vector3.Zero, 0.05f)));
                // (2, 0, 3) lies inside the fixed level's weapons area, so DetectWeaponsBoundary
                // gives false; (20, 0, 0) lies outside and gives true.
                Assert.False(fixedLevel.DetectWeaponsBoundary(new Vector3(2, 0, 3)));
                Assert.True(fixedLevel.DetectWeaponsBoundary(new Vector3(20, 0, 0)));

                // Each new map has only its own shark points, none on an island.
                LevelGenerator map = d.Field<LevelGenerator>("TheLevel");
                for (int i = 0; i < 20; i++)
                {
                    // Each of twenty new maps is checked against Level.Islands as it stands after
                    // that map. A shark point's Vector2 is compared with an island's X and Z.
                    map.CreateLevel(6, 9);
                    foreach (Vector2 p in map.SharkSpawnPoints)
                        foreach (GameCollisionObject island in Level.Islands.Values)
                            Assert.True(Vector2.Distance(p, new Vector2(island.position.X, island.position.Z)) > 1f, "shark point " + p + " on island " + island.position);
                }
                return true;
            }, 10);
            // Finished is set only when the step returns true, so this confirms the step reached
            // its end rather than the frame budget running out.
            Assert.True(d.Finished);
        }

        static void PointOnAnIslandFindsThatIsland()
        {
            SortedList<string, GameCollisionObject> islands = new SortedList<string, GameCollisionObject>();
            GameCollisionObject a = new GameCollisionObject(island, island, Vector3.Zero, Vector3.Zero, 0.5f);
            GameCollisionObject b = new GameCollisionObject(island, island, new Vector3(-1.2f, 0, 0), Vector3.Zero, 0.5f);
            islands.Add("A", a);
            islands.Add("B", b);
            LandGrid.LoadContent(300);
            // Island A sits at the origin and B lies 1.2 along negative X; the grid must answer
            // with the nearer island, or null far from both.
            LandGrid grid = new LandGrid(300, 9, islands);
            Assert.Same(a, grid.GetClosestIsland(new Vector3(-0.45f, 0, 0)));
            Assert.Same(a, grid.GetClosestIsland(new Vector3(0, 0, -0.45f)));
            Assert.Same(b, grid.GetClosestIsland(new Vector3(-0.8f, 0, 0)));
            // x -0.61 is 0.61 from A's centre but 0.59 from B's, so B, the nearer one, is
            // expected.
            Assert.Same(b, grid.GetClosestIsland(new Vector3(-0.61f, 0, 0)));
            // z 9.5 is 9.5 from A and about 9.58 from B, far from both, so no island is returned.
            Assert.Null(grid.GetClosestIsland(new Vector3(0, 0, 9.5f)));
        }

        static void ShipsCollideSideBySideButNotOneLengthApart()
        {
            // One Collision is reused, and each assertion reads the fields left by the latest
            // DoCollision call.
            Collision c = new Collision();
            GameCollisionObject a = new GameCollisionObject(ship, ship, Vector3.Zero, Vector3.Zero, 0.5f);
            GameCollisionObject b = new GameCollisionObject(ship, ship, new Vector3(0.25f, 0, 0), Vector3.Zero, 0.5f);
            c.DoCollision(a, b);
            Assert.True(c.overlap);
            Assert.True(c.collision);
            Assert.True(c.Deformation < 0);

            b.position = new Vector3(0, 0, 1.6f);
            c.DoCollision(a, b);
            Assert.False(c.collision);

            // Turned across the first ship's bow, the second one's spheres reach it.
            b.position = new Vector3(0, 0, 0.6f);
            // A yaw of PiOver2 turns the second ship a quarter turn, laying its length across the
            // first ship's bow 0.6 ahead.
            b.yawPitchRoll = new Vector3(MathHelper.PiOver2, 0, 0);
            c.DoCollision(a, b);
            Assert.True(c.collision);
        }

        static void BallHitsAnIslandOnlyWithinItsRadius()
        {
            Collision c = new Collision();
            GameCollisionObject land = new GameCollisionObject(island, island, Vector3.Zero, Vector3.Zero, 0.5f);
            GameCollisionObject shot = new GameCollisionObject(ball, ball, new Vector3(0.4f, 0.05f, 0), Vector3.Zero, 0.05f);
            c.DoCollision(shot, land);
            Assert.True(c.collision);
            shot.position = new Vector3(0.8f, 0.05f, 0);
            c.DoCollision(shot, land);
            Assert.False(c.collision);
        }

        static void ModelWithoutCollisionTagIsRefused()
        {
            GameCollisionObject a = new GameCollisionObject(ship, ship, Vector3.Zero, Vector3.Zero, 0.5f);
            // b takes ship as its first model and island as its second. Only island's Tag is
            // cleared, so DoCollision must refuse this pair with InvalidOperationException.
            GameCollisionObject b = new GameCollisionObject(ship, island, Vector3.Zero, Vector3.Zero, 0.5f);
            // The Tag is saved so that finally restores it even when the assertion fails.
            object islandTag = island.Tag;
            try
            {
                island.Tag = null;
                Assert.Throws<InvalidOperationException>(() => new Collision().DoCollision(a, b));
            }
            finally { island.Tag = islandTag; }
        }
    }
}
