using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace ZennoNor.Tests
{
    /// <summary>Game-driving tests share one collection: only one Game may run at a time.</summary>
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection { }

    /// <summary>
    /// Runs the real game class through Game.Run with a component that calls a step function every
    /// frame (after the game's own Update) until it returns true or the frame budget runs out.
    /// </summary>
    public class GameDriver : GameComponent
    {
        public readonly ZennoNor TheGame;
        readonly Func<GameDriver, bool> step;
        readonly int maxFrames;
        public int Frame;
        public bool Finished;

        GameDriver(ZennoNor game, Func<GameDriver, bool> step, int maxFrames) : base(game)
        {
            TheGame = game;
            this.step = step;
            this.maxFrames = maxFrames;
            UpdateOrder = int.MaxValue;
        }

        public static GameDriver Run(Func<GameDriver, bool> step, int maxFrames = 3000)
        {
            using (ZennoNor game = new ZennoNor())
            {
                GameDriver driver = new GameDriver(game, step, maxFrames);
                game.Components.Add(driver);
                game.Run();
                return driver;
            }
        }

        public override void Update(GameTime gameTime)
        {
            Frame++;
            if (step(this)) { Finished = true; TheGame.Exit(); }
            else if (Frame >= maxFrames) TheGame.Exit();
        }

        /// <summary>Reads one of the game's private fields (its state machine is private).</summary>
        public T Field<T>(string name)
        {
            return (T)typeof(ZennoNor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                .GetValue(TheGame);
        }

        public string State { get { return Field<object>("KrudtState").ToString(); } }
    }
}
