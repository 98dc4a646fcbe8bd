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
    /// frame (after the game's own Update and Draw) until it returns true or the frame budget runs out.
    /// MonoGame cannot start a second Game in one process, so each test runs its scenario (a public
    /// static method) in a process of its own: this test assembly, started again with the
    /// scenario's type and method names.
    /// </summary>
    public class GameDriver : DrawableGameComponent
    {
        public readonly ZennoNor TheGame;
        readonly Func<GameDriver, bool> step;
        readonly int maxFrames;
        public int Frame;
        public bool Finished;
        public string LastState;
        Script script;

        GameDriver(ZennoNor game, Func<GameDriver, bool> step, int maxFrames) : base(game)
        {
            TheGame = game;
            this.step = step;
            this.maxFrames = maxFrames;
            DrawOrder = int.MaxValue;
            UpdateOrder = int.MaxValue;
        }

        /// <summary>Runs the game in this process; only for a scenario's own process.</summary>
        public static GameDriver Run(Func<GameDriver, bool> step, int maxFrames = 3000)
        {
            return Run(0, pads => new Script().Until(step), maxFrames);
        }

        /// <summary>Attaches the virtual pads, then runs the script that is made with them.</summary>
        public static GameDriver Run(int pads, Func<VirtualPad[], Script> script, int maxFrames = 3000)
        {
            using (ZennoNor game = new ZennoNor())
            {
                VirtualPad[] attached = new VirtualPad[pads];
                for (int i = 0; i < pads; i++) attached[i] = new VirtualPad();
                Script made = script(attached);
                GameDriver driver = new GameDriver(game, made.Step, maxFrames);
                driver.script = made;
                game.Components.Add(driver);
                game.Run();
                return driver;
            }
        }

        /// <summary>
        /// Runs T.scenario() in a new process and fails with its output if it fails. The storage
        /// stand-in keeps its files under dataHome (a new folder unless given).
        /// </summary>
        public static void InOwnProcess<T>(string scenario, string dataHome = null)
        {
            ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
            start.ArgumentList.Add(typeof(GameDriver).Assembly.Location);
            start.ArgumentList.Add(typeof(T).FullName);
            start.ArgumentList.Add(scenario);
            start.Environment["XDG_DATA_HOME"] = dataHome ?? NewDataHome();
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                string errors = process.StandardError.ReadToEnd();
                if (!process.WaitForExit(180000)) { process.Kill(true); Assert.Fail(scenario + " did not end"); }
                // The verdict is the scenario's own line; native teardown after it (SDL, GL, OpenAL
                // under Xvfb) has been seen, rarely, to end the process with a signal.
                Assert.True(output.Result.Contains(Passed), scenario + " failed (exit " + process.ExitCode + "):\n" + errors + output.Result);
            }
        }

        const string Passed = "scenario passed";

        public static string NewDataHome()
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zennonor-tests-" + Guid.NewGuid().ToString("N"));
        }

        public static int Main(string[] args)
        {
            try
            {
                Type type = typeof(GameDriver).Assembly.GetType(args[0], true);
                type.GetMethod(args[1], BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
                Console.WriteLine(Passed);
                Console.Out.Flush();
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
            if (script != null) script.Updated(this);
        }

        /// <summary>
        /// Steps once a drawn frame, so that each step follows one pass of SDL's event loop (a
        /// slow frame may run several updates on one pass).
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Frame++;
            LastState = State;
            if (step(this)) { Finished = true; TheGame.Exit(); }
            else if (Frame >= maxFrames) TheGame.Exit();
        }

        /// <summary>Reads one of the game's private fields (its state machine is private).</summary>
        public T Field<T>(string name)
        {
            return (T)typeof(ZennoNor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static)
                .GetValue(TheGame);
        }

        public string State { get { return Field<object>("KrudtState").ToString(); } }

        /// <summary>A step that waits for the game to be in the named state.</summary>
        public static Func<GameDriver, bool> In(string state) { return d => d.State == state; }

        /// <summary>Waits for the title, after the load fade, when menus take input.</summary>
        public static Func<GameDriver, bool> AtTitle { get { return d => d.State == "Main" && d.Field<object>("DisplayGame").ToString() == "go"; } }
    }
}
