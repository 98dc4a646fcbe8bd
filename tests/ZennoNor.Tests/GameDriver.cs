using System;
using System.Diagnostics;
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
    /// MonoGame cannot start a second Game in one process, so each test runs its scenario (a public
    /// static method) in a process of its own: this test assembly, started again with the
    /// scenario's type and method names.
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

        /// <summary>Runs the game in this process; only for a scenario's own process.</summary>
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

        /// <summary>Runs T.scenario() in a new process and fails with its output if it fails.</summary>
        public static void InOwnProcess<T>(string scenario)
        {
            ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
            start.ArgumentList.Add(typeof(GameDriver).Assembly.Location);
            start.ArgumentList.Add(typeof(T).FullName);
            start.ArgumentList.Add(scenario);
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                string errors = process.StandardError.ReadToEnd();
                if (!process.WaitForExit(180000)) { process.Kill(true); Assert.Fail(scenario + " did not end"); }
                Assert.True(process.ExitCode == 0, scenario + " failed:\n" + errors + output.Result);
            }
        }

        public static int Main(string[] args)
        {
            try
            {
                Type type = typeof(GameDriver).Assembly.GetType(args[0], true);
                type.GetMethod(args[1], BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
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
